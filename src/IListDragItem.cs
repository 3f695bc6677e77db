/*
 * A drag item whose docking and undocking run as coroutine enumerators.
 */
using System.Collections;

using UnityEngine;

public interface IListDragItem
{
	IEnumerator Dock();
	IEnumerator Undock();
}
