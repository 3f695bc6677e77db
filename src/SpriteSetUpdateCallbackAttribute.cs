using System;
using UnityEngine;

/// <summary>
/// Use to mark methods that support being invoked when unity_SpriteSet's SpriteEditor
/// updates its in-memory copy of the [stored] SpriteSets
/// </summary>
[AttributeUsage(AttributeTargets.Method)]
public class SpriteSetUpdateCallbackAttribute : Attribute
{

}
