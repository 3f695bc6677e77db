/*
 * Holds one set's item transforms and the scroll position saved for it; every IList member
 * delegates to the public items list.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

namespace ValneZo
{
    public class ScrollingContainerInstance : IEnumerable, IList<Transform>
    {
        /// <summary>
        /// Local position of the SpriteList's scroll container for this set; it is clamped to the
        /// container limits on both save and load.
        /// </summary>
        public Vector3 position = Vector3.zero;
        /// <summary>
        /// Public, and returned directly by MultiList.currentListItems, so changes made through it
        /// raise none of MultiList's events.
        /// </summary>
        public List<Transform> items = new List<Transform>();

        /// <summary>
        /// The non-generic enumerator forwards to the generic one, which walks items.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void SavePosition(SpriteList list)
        {
            position = list.scrollingContainer.container.localPosition.Clamp(list.scrollingContainer.containerMinPos, list.scrollingContainer.containerMaxPos);
        }

        public void LoadPosition(SpriteList list)
        {
            // Writes to the live container, so the shared SpriteList scrolls to this set's saved
            // position.
            list.scrollingContainer.container.localPosition = position.Clamp(list.scrollingContainer.containerMinPos, list.scrollingContainer.containerMaxPos);
        }


        public IEnumerator<Transform> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        public void Add(Transform item)
        {
            items.Add(item);
        }

        public void Clear()
        {
            items.Clear();
        }

        public bool Contains(Transform item)
        {
            return items.Contains(item);
        }

        public void CopyTo(Transform[] array, int arrayIndex)
        {
            items.CopyTo(array, arrayIndex);
        }

        public bool Remove(Transform item)
        {
            return items.Remove(item);
        }

        public int Count
        {
            get { return items.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public int IndexOf(Transform item)
        {
            return items.IndexOf(item);
        }

        public void Insert(int index, Transform item)
        {
            items.Insert(index, item);
        }

        public void RemoveAt(int index)
        {
            items.RemoveAt(index);
        }

        public Transform this[int index]
        {
            get
            {
                return items[index];
            }
            set
            {
                items[index] = value;
            }
        }
    }
}
