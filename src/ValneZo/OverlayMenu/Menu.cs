using System;
using System.Collections.Generic;
using UnityEngine;

namespace ValneZo.OverlayMenu
{
	/// <summary>
	/// A menu is itself an item, so it can sit in its parent's entries and be shown and animated
	/// like any other item.
	/// </summary>
	public class Menu : AnimatableMenuItem
	{
		public List<Menu> submenus = new List<Menu>();
		public List<AnimatableMenuItem> items = new List<AnimatableMenuItem>();
		/// <summary>
		/// Every visible row in display order. Submenus and items are also kept in their own lists,
		/// which are used for lookups by name.
		/// </summary>
		public List<AnimatableMenuItem> entries = new List<AnimatableMenuItem>();
		private int active;

		public Menu(string name = "root")
		{
			this.name = name;
			// The close item is added in the constructor, so it is always entry 0 and an empty
			// menu still has one row.
			entries.Add(new CloseMenuItem());
		}

		private static Color toggledColor = new Color(0f, 1f, 0f, 0.5f);
		private static Color selectedColor = new Color(1f, 1f, 1f, 0.5f);
		private static Color defaultColor = new Color(1f, 1f, 1f, 0.2f);
		private static float newSelectionWidth = 250f;
		private static float selectedWidth = 220f;
		private static float defaultWidth = 200f;

		public void MoveUp()
		{
			// Clamped at the first entry, so moving up from the top leaves the selection where it
			// is.
			int changeActive = Mathf.Max(active - 1, 0);
			ChangeActive(changeActive);
		}

		public void MoveDown()
		{
			// Clamped at the last entry, so moving down from the bottom leaves the selection where
			// it is.
			int changeActive = Mathf.Min(active + 1, entries.Count - 1);
			ChangeActive(changeActive);
		}

		/// <summary>
		/// Gets the currently active item.
		/// Returns null if the currently index isn't valied
		/// </summary>
		/// <returns>The active item. NULL if the current index isn't valid</returns>
		public AnimatableMenuItem GetActiveItem()
		{
			if (active < 0 || active >= entries.Count)
			{
				return null;
			}

			return entries [active];
		}

		/// <summary>
		/// Sets the active item.
		/// </summary>
		/// <param name="__index">Index of the new active item.</param>
		public void SetActiveItem(int __index, bool __flashOnlyOnChange)
		{
			if (__index < 0 || __index > entries.Count)
			{
				return;
			}

			// Lets hover events re-select the current row without restarting its highlight
			// animation.
			if (__flashOnlyOnChange && __index == active)
			{
				return;
			}

			ChangeActive(__index);
		}

		/// <summary>
		/// Finds the with name __name in the sub menu. If there's currently no sub menu with the name __name one will be added.
		/// </summary>
		/// <param name="__name">Name of the sub menu.</param>
		public Menu FindOrAddSubMenu(string __name)
		{
			for (int i = 0; i < submenus.Count; ++i)
			{
				if (submenus[i].name == __name)
				{
					return submenus[i];
				}
			}

			// A new submenu goes into both lists, so it is found by name and also drawn as a row.
			Menu m = new Menu(__name);
			submenus.Add(m);
			entries.Add(m);

			return m;
		}

		/// <summary>
		/// Finds the menu item with the name __name in the current sub menu.
		/// </summary>
		/// <param name="__name">Name.</param>
		public AnimatableMenuItem FindItem(string __name)
		{
			for (int i = 0; i < items.Count; ++i)
			{
				if (items[i].name == __name)
				{
					return items[i];
				}
			}

			return null;
		}

		/// <summary>
		/// Finds or adds a MenuItem to the current sub menu of the type T.
		/// </summary>
		/// <param name="__name">The name of the menu item</param>
		public T FindOrAddItem<T>(string __name) where T : AnimatableMenuItem
		{
			// An item with this name but of another type is not returned, so a second item with
			// the same name is added.
			T item = (FindItem (__name) as T);

			if (item != null)
			{
				return item;
			}

			return AddItem<T>(__name);
		}

		/// <summary>
		/// Adds a MenuItem to the current sub menu of the type T.
		/// </summary>
		/// <param name="__name">The name of the menu item</param>
		public T AddItem<T>(string __name) where T : AnimatableMenuItem
		{
			// T needs a public parameterless constructor.
			T item = (Activator.CreateInstance(typeof(T)) as T);
			item.name = __name;
			items.Add(item);
			entries.Add(item);

			return item;
		}

		public void Reset()
		{
			for (int i = 0; i < entries.Count; ++i)
			{
				int dist = Mathf.Abs(i - active);
				// Staggers start times by distance from the active row. With active at 2, entry 5
				// gets -1.5 and entry 1 gets -0.5.
				entries[i].time = -dist * 0.5f;
				entries[i].currentColor = new Color(1f, 1f, 1f, 0.5f);
				entries[i].targetColor = defaultColor;
				entries[i].currentWidth = defaultWidth;
				entries[i].targetWidth = defaultWidth;
			}

			ChangeActive(active);
		}

		private void ChangeActive(int __index)
		{
			if (entries.Count == 0)
				return;

			if (__index < 0 || __index >= entries.Count)
				return;

			// Falls back to row 0 so the previous item passed on below is always a valid entry.
			if (active < 0 || active >= entries.Count)
			{
				active = 0;
			}

			// Must run before active is reassigned, so the old entry is the one returned to its
			// resting look.
			ActiveChanged(entries[active], entries[__index]);
			active = __index;
		}

		private void ActiveChanged(AnimatableMenuItem __prevActive, AnimatableMenuItem __item)
		{
			ToggleMenuItem toggleItem = (__prevActive as ToggleMenuItem);

			if (toggleItem != null)
			{
				// A toggled item keeps its green tint after losing focus.
				__prevActive.targetColor = toggleItem.IsToggled ? toggledColor : defaultColor;
			}
			else
			{
				__prevActive.targetColor = defaultColor;
			}

			__prevActive.targetWidth = defaultWidth;
			__prevActive.time = 0f;

			UpdateItemCurrent(__item);
		}

		public void UpdateActiveItem()
		{
			UpdateItemCurrent(GetActiveItem());
		}

		private static void UpdateItemCurrent(AnimatableMenuItem __item)
		{
			ToggleMenuItem toggleItem = (__item as ToggleMenuItem);

			if (toggleItem != null)
			{
				__item.currentColor = toggleItem.IsToggled ? toggledColor : Color.white;
				__item.targetColor = toggleItem.IsToggled ? toggledColor : Color.white;
			}
			else
			{
				__item.currentColor = Color.white;
				__item.targetColor = selectedColor;
			}

			// Starts wider than the resting selected width, so a newly selected row eases from 250
			// down to 220.
			__item.currentWidth = newSelectionWidth;
			__item.targetWidth = selectedWidth;
			__item.time = 0f;
		}

		public void UpdateItems()
		{
			for (int i = 0; i < entries.Count; ++i)
			{
				entries[i].Update();
			}
		}
	}
}
