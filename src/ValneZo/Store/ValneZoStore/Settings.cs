/*
 * Serializable settings group holding one identifier string field.
 */
using System;

namespace ValneZo.Store.ValneZoStore
{
	[Serializable]
	public class Settings
	{
		public string identifier;
	}
}
