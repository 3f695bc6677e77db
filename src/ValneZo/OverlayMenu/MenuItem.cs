/*
 * Menu entry that carries a parameterless Action callback.
 */
using System;

namespace ValneZo.OverlayMenu
{
	public class MenuItem : AnimatableMenuItem
	{
		public Action action;
	}
}
