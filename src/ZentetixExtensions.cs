/*
 * Returns true only when the value lies strictly between min and max.
 */
using UnityEngine;

public static class ZentetixExtensions
{
	public static bool IsInRange(this float incomingFloat, float min, float max)
	{
		if(incomingFloat>min && incomingFloat<max)
		{
			return true;
		}
		return false;
	}
}
