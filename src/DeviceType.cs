/*
 * Device categories, listed with Default first so that a new, unset value reads as Default.
 */
using UnityEngine;

public enum DeviceType
{
	Default,

	HiRes,
	iPhoneRetina,
	iPhone,
	iPad,
	Android,
    iPad3,
}
