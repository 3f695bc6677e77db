/*
 * Checks three engine parts on their own: dialog window depths, event handlers registered per
 * event name, and the typed "frames" command.
 */
using UnityEngine;
using Xunit;

public class EngineTests : HostTest
{
	[Fact]
	public void DialogWindowsStackTwentyUnitsCloserAndResetWhenAllClosed()
	{
		var window = new GameObject("window").transform;
		// Each window opened comes 20 units closer (-20, then -40). Closing both brings the depth
		// back to 0, so the next window starts at -20 again.
		Assert.Equal(-20f, DialogManager.GetWindowDepth(window).z);
		Assert.Equal(-40f, DialogManager.GetWindowDepth(window).z);
		DialogManager.WindowClosed();
		DialogManager.WindowClosed();
		Assert.Equal(0f, DialogManager.currentDepth);
		Assert.Equal(-20f, DialogManager.GetWindowDepth(window).z);
	}

	[Fact]
	public void EventDispatcherDeliversToHandlersOfTheEventUntilRemoved()
	{
		var got = new System.Collections.Generic.List<string>();
		EventDispatcher.EventHandler handler = (name, param) => got.Add(name + ":" + param);
		EventDispatcher.AddHandler("SND_JUMP", handler);
		EventDispatcher.SendEvent("SND_JUMP", 1);
		EventDispatcher.SendEvent("SND_LAND", 2);
		EventDispatcher.RemoveHandler("SND_JUMP", handler);
		EventDispatcher.SendEvent("SND_JUMP", 3);
		// Only the handled event's first send is delivered; the other event and the send after
		// removal are not.
		Assert.Equal(new[] { "SND_JUMP:1" }, got);
	}

	[Fact]
	public void TheStartRunsFramesAndQuitsOnTypedInput()
	{
		Program.Start();
		Assert.Equal("frame 11", Program.Execute("frames 10"));
		Program.Quit();
	}
}
