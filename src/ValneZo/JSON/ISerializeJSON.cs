/*
 * JSON round trip: Serialize builds a string-keyed dictionary, and Deserialize reads from a
 * DictionaryReader.
 */
using System.Collections.Generic;

using UnityEngine;

namespace ValneZo.JSON
{
	public interface ISerializeJSON
	{
		Dictionary<string, object> Serialize();
		
		void Deserialize(DictionaryReader reader);
	}
}
