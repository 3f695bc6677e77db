/*
 * Renders the overlay menu as instantiated prefab buttons, keeping one GameObject per menu item in
 * a dictionary. Buttons are created lazily, whenever an item is added, found, closed or shown
 * without one, and they start inactive. OnResetMenu and OnCloseMenu switch the current menu's
 * buttons on or off, and ToggleMenu(false) hides them all. OnUpdateItems lays out the top menu's
 * buttons in a vertical column centred on the parent. It also turns one-shot button presses into
 * active-item selections.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ValneZo;
using ValneZo.OverlayMenu;

public class OverlayPrefabMenu : BaseOverlayMenu<OverlayPrefabMenu> {
	[SerializeField]
	private GameObject _menuItemPrefab;
	[SerializeField]
	private Vector2 _menuItemSize;
	[SerializeField]
	private Transform _menuParent;

	/// <summary>
	/// Maps each menu item to its button; OnClear destroys every button and empties the map.
	/// </summary>
	private Dictionary<AnimatableMenuItem, GameObject> _menuItemButtons = new Dictionary<AnimatableMenuItem, GameObject>();

	protected override void OnClear()
	{
		foreach (var item in _menuItemButtons)
		{
			Destroy(item.Value);
		}

		_menuItemButtons.Clear();

		base.OnClear();
	}

	protected override void OnToggleItemAdded(AnimatableMenuItem menuItem, bool currentValue)
	{
		CreateButton(menuItem, true, currentValue);
	}

	protected override void OnItemAdded(AnimatableMenuItem menuItem)
	{
		CreateButton(menuItem);
	}

	/// <summary>
	/// Skips items that already have a button, so repeated calls are harmless. New buttons are
	/// parented under _menuParent with the prefab's scale and left inactive until a menu reset
	/// shows them.
	/// </summary>
	private void CreateButton(AnimatableMenuItem menuItem, bool isToggle = false, bool currentValue = false)
	{
		if (!_menuItemButtons.ContainsKey(menuItem))
		{
			GameObject menuItemButton = Instantiate(_menuItemPrefab, _menuParent.position, _menuParent.rotation) as GameObject;

			if (menuItemButton != null)
			{
				menuItemButton.name = menuItem.name;
				menuItemButton.transform.parent = _menuParent;
				menuItemButton.transform.localScale = _menuItemPrefab.transform.localScale;

				menuItemButton.GetComponentInChildren<BitmapText>().text = menuItem.name;

				menuItemButton.GetComponentInChildren<InputButton>().type = (isToggle ? InputButton.ButtonType.Toggle : InputButton.ButtonType.OneShot);

				if (isToggle)
				{
					menuItemButton.GetComponentInChildren<InputButton>().down = currentValue;
					// The toggle's Action<bool> rides on the button's data field so that the
					// shared OnToggleButton handler can find it.
					menuItemButton.GetComponentInChildren<InputButton>().data = (menuItem as ToggleMenuItem).action;
					menuItemButton.GetComponentInChildren<InputButton>().SetHandler(OnToggleButton);
				}

				_menuItemButtons.Add(menuItem, menuItemButton);

				GameObjectUtility.SetActive(menuItemButton, false);
			}
			else
			{
				Debug.LogError(name + " could not create button " + menuItem.name, this);
			}
		}
	}

	private void OnToggleButton()
	{
		// Reads whichever button fired through InputButton.current and passes it its new down
		// state.
		System.Action<bool> action = (InputButton.current.data as System.Action<bool>);

		action(InputButton.current.down);
	}

	protected override Menu FindOrAddSubMenu(Menu __currentMenu, string path)
	{
		Menu newSubMenu = base.FindOrAddSubMenu(__currentMenu, path);

		if (!_menuItemButtons.ContainsKey(newSubMenu))
		{
			CreateButton(newSubMenu);

			// A freshly built Menu holds only its CloseMenuItem. That lone entry gets a button
			// too, so the submenu can be shown right away.
			if (newSubMenu.entries.Count == 1 && !_menuItemButtons.ContainsKey(newSubMenu.entries[0]))
			{
				CreateButton(newSubMenu.entries[0]);
			}
		}

		return newSubMenu;
	}

	protected override void OnUpdateItems()
	{
		if (MenuStack.Count > 0)
		{
			Menu __currentMenu = MenuStack.Peek();
			if (__currentMenu == null)
				return;

			// Starts half a column above centre. For example, 4 entries of height 30 give 4/2*30 -
			// 15 = 45, then 15, -15 and -45.
			float yPosition = __currentMenu.entries.Count / 2f * _menuItemSize.y - _menuItemSize.y / 2f;
			float xPosition = 0f;

			for (int i = 0; i < __currentMenu.entries.Count; ++i)
			{
				AnimatableMenuItem menuItem = __currentMenu.entries[i];

				if (_menuItemButtons.ContainsKey(menuItem))
				{
					yPosition = PositionButton(i, __currentMenu, xPosition, yPosition, menuItem);
				}
				else
				{
					// An item without a button gets one here but is not positioned, and yPosition
					// does not advance for it, so it is laid out on a later update.
					CreateButton(menuItem);
				}
			}
		}
		else
		{
			Debug.LogWarning(name + " trying to show an empty menu", this);
		}
	}

	private float PositionButton(int i, Menu __menu, float xPosition, float yPosition, AnimatableMenuItem __entry)
	{
		GameObject menuItemButton = _menuItemButtons[__entry];

		if (menuItemButton != null)
		{
			menuItemButton.transform.localPosition = new Vector3(xPosition, yPosition);

			yPosition -= _menuItemSize.y;

			SplitImage image = menuItemButton.GetComponentInChildren<SplitImage>();
			if (image != null)
			{
				image.color = __entry.currentColor;
			}

			InputButton inputButton = menuItemButton.GetComponentInChildren<InputButton>();
			// A pressed one-shot button selects its item and sets the action timer. Its down flag
			// is then cleared so the press counts once.
			if (inputButton.type == InputButton.ButtonType.OneShot && inputButton.down)
			{
				__menu.SetActiveItem(i, false);
				PerformActiveMenuItemActionTimer = 0.2f;
				inputButton.down = false;
			}
		}
		else
		{
			Debug.LogError(name + " could not find item for " + __entry.name, this);
		}

		return yPosition;
	}

	protected override void ToggleMenu(bool isShowing)
	{
		if (!isShowing)
		{
			//turn off all the current menus
			foreach (KeyValuePair<AnimatableMenuItem, GameObject> item in _menuItemButtons)
			{
				GameObjectUtility.SetActive(item.Value, false);
			}
		}

		base.ToggleMenu(isShowing);
	}

	protected override void OnCloseMenu(Menu menu)
	{
		foreach (AnimatableMenuItem menuItem in menu.entries)
		{
			if (_menuItemButtons.ContainsKey(menuItem))
			{
				GameObjectUtility.SetActive(_menuItemButtons[menuItem], false);
			}
			else
			{
				CreateButton(menuItem);
				// The button is created first so the dictionary indexer cannot throw for an item
				// added after the menu was built.
				GameObjectUtility.SetActive(_menuItemButtons[menuItem], false);
			}
		}
	}

	protected override void OnResetMenu(Menu menu)
	{
		foreach (AnimatableMenuItem menuItem in menu.entries)
		{
			if (_menuItemButtons.ContainsKey(menuItem))
			{
				GameObjectUtility.SetActive(_menuItemButtons[menuItem], true);
			}
			else
			{
				CreateButton(menuItem);
				GameObjectUtility.SetActive(_menuItemButtons[menuItem], true);
			}
		}
	}

	public void OnDrawGizmos()
	{
		// Scales the item size by the parent's x scale only, since the preview boxes are drawn in
		// world space.
		Vector2 local_MenuItemSize = _menuItemSize * _menuParent.localScale.x;
		//the 4 is just a preview value when no menu is currently open
		float numberOfEntries = (MenuStack.Count > 0 && MenuStack.Peek().entries.Count > 0 ? MenuStack.Peek().entries.Count : 4);
		// Uses the same centring formula as OnUpdateItems, so the wire boxes match where buttons
		// will be placed.
		float yPosition = numberOfEntries / 2f * local_MenuItemSize.y - local_MenuItemSize.y / 2f;
		float xPosition = 0f;

		Gizmos.color = Color.yellow;

		for (int i = 0; i < numberOfEntries; ++i)
		{
			Vector3 position = new Vector3(xPosition, yPosition);

			Gizmos.DrawWireCube(_menuParent.position + position, local_MenuItemSize);
			
			yPosition -= local_MenuItemSize.y;
		}
	}
}
