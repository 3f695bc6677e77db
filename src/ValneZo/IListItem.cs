/*
 * A list entry with a layer, target position, drag and cull flags, and coroutine show and hide
 * steps.
 */
using System.Collections;

using UnityEngine;

namespace ValneZo
{
	public interface IListItem
	{
		int 		layer { get; set; }
		Vector3		desiredPosition { get; set; }

		bool		isDraggable { get; set; }
		bool		isCulled { get; set; }

		IEnumerator	OnShow();
		IEnumerator	OnHide();
	}
}
