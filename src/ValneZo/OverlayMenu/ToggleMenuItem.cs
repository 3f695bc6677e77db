/*
 * On/off menu entry; Menu tints it green while IsToggled is true.
 */
using System;

namespace ValneZo.OverlayMenu
{
	public class ToggleMenuItem : AnimatableMenuItem
	{
		public Action<bool> action;
		public bool IsToggled
		{
			get;
			set;
		}
	}
}
