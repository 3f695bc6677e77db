/*
 * Marker attribute that can be placed only on classes and carries no data.
 */
using System;

[AttributeUsage(AttributeTargets.Class)]
public class ExcludeFromHandlerListAttribute : Attribute
{

}
