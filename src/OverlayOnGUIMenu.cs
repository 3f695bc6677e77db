/*
 * Draws the top menu of the stack with Unity's immediate-mode GUI and turns hover and clicks into
 * active-item changes. Awake disables the component and builds a 1x1 white texture. OnGUI tints
 * that texture through GUI.color for the backdrop and for each item bar. OnDestroy frees the
 * texture before the base cleanup.
 */
using System;
using UnityEngine;
using ValneZo.OverlayMenu;

public class OverlayOnGUIMenu : BaseOverlayMenu<OverlayOnGUIMenu>
{
	private const int HIRES_DPI = 200;

	private Texture2D _white;

	public void Awake()
	{
		base.Awake();
		useGUILayout = false;
		enabled = false;
		_white = new Texture2D(1, 1);
		_white.SetPixel(0, 0, Color.white);
		_white.Apply();
	}

	public void OnGUI()
	{
		// Above 200 dpi everything is drawn at double size, so a bar at y = 100 + i*35 lands at
		// 200 + i*70 pixels.
		if (Screen.dpi > HIRES_DPI)
		{
			GUI.matrix = Matrix4x4.Scale(Vector3.one * 2f);
		}

		GUI.color = new Color(0f, 0f, 0f, BackgroundAlpha);
		// The rect extends one pixel past each edge so the backdrop leaves no uncovered border.
		GUI.DrawTexture(new Rect(-1, -1, Screen.width + 2, Screen.height + 2), _white);

		if (MenuStack.Count > 0)
		{
			Menu __currentMenu = MenuStack.Peek();
			if (__currentMenu == null)
				return;

			for (int i = 0; i < __currentMenu.entries.Count; ++i)
			{
				AnimatableMenuItem m = __currentMenu.entries[i];
				GUI.color = m.currentColor;

				Rect pos = new Rect(100, 100 + i * 35, m.currentWidth, 30f);

				if (pos.Contains(Event.current.mousePosition))
				{
					if (Event.current.type == EventType.MouseDown)
					{
						__currentMenu.SetActiveItem(i, false);
						// A click only selects the item and sets the timer to 0.2; the click does
						// not run the action itself.
						PerformActiveMenuItemActionTimer = 0.2f;
					}
					else
					{
						__currentMenu.SetActiveItem(i, true);
					}
				}

				GUI.DrawTexture(pos, _white);

				GUI.color = Color.black;
				EditableMenuItem editableMenuItem = (m as EditableMenuItem);
				string menuItemName = m.name;

				if (editableMenuItem != null)
				{
					menuItemName += ": '" + editableMenuItem.text + "'";

					if (editableMenuItem == keyboardReceiver)
					{
						// Appends the caret during the second half of each real-time second, so it
						// blinks once per second.
						if (Time.realtimeSinceStartup % 1f > 0.5f)
						{
							menuItemName += "_";
						}
					}
				}

				GUI.Label(new Rect(110, 102 + i * 35, 200f, 30f), menuItemName);
			}
		}
		else
		{
			Debug.LogWarning(this + " trying to show an empty menu", this);
		}
	}

	public override void OnDestroy()
	{
		Destroy(_white);

		base.OnDestroy();
	}
}
