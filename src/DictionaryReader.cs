using UnityEngine;
using System;
using System.Collections.Generic;
using ValneZo;
using ValneZo.JSON;

/// <summary>
/// Typed read access over a parsed JSON object. Missing keys give defaults or empty results rather
/// than exceptions.
/// </summary>
public class DictionaryReader
{
	private Dictionary<string, object> _dictionary;

	public DictionaryReader(Dictionary<string, object> __dictionary)
	{
		if (__dictionary == null)
		{
			// A null dictionary becomes an empty one, so every getter can run without null checks.
			Debug.LogWarning("DictionaryReader created with null as underlying dictionary. Creating empty dictionary instead");
			_dictionary = new Dictionary<string, object>();
		}
		else
		{
			_dictionary = __dictionary;
		}
	}

	public Dictionary<string, object> dictionary
	{
		get
		{
			return _dictionary;
		}
	}

	public static DictionaryReader GetReader(string __json)
	{
		return new DictionaryReader(JSONSerializer.DeserializeObject(__json) as Dictionary<string, object>);
	}

	/// <summary>
	/// Returns true if the dictionary contains the given key.
	/// </summary>
	public bool HasKey(string __key)
	{
		return _dictionary.ContainsKey(__key);
	}

	/// <summary>
	/// Returns the value with the given key. Also performs error checking in case the value doesn't exist. Reports error if value doesn't exist.
	/// </summary>
	public object GetValue(string __key)
	{
		object value;
		// A missing key is logged as an error but returns null, so callers fall back to their
		// defaults.
		if (_dictionary.TryGetValue(__key, out value))
		{
			return value;
		}

		//report errors
		Debug.LogError("The given key '" + __key + "' was not present in the dictionary.");

		return null;
	}

	/// <summary>
	/// Returns the value with the give key.
	/// Doesn't report errors if the value doesn't exist.
	/// </summary>
	private object GetValueNoError(string __key)
	{
		object value;
		if (_dictionary.TryGetValue(__key, out value))
		{
			return value;
		}

		//no error report
		return null;
	}

	//dictionaries

	/// <summary>
	/// Returns the reader for the dictionary for the given key.
	/// Returns empty dictionary for bad values.
	/// </summary>
	public DictionaryReader GetObject(string __key, bool __isNonNull = false)
	{
		Dictionary<string, object> obj = GetValue(__key) as Dictionary<string, object>;
		
		if (obj == null)
		{
			// Chooses between an empty reader and null when the key is missing or is not an
			// object.
			if (__isNonNull)
			{
				//return a reader with empty dictionary
				return new DictionaryReader(null);
			}
			else
			{
				//returning null in "safe mode"
				return null;
			}
		}

		return new DictionaryReader(obj);
	}

	/// <summary>
	/// Returns the string value or __default if the value isn't of type string.
	/// </summary>
	public string GetString(string __key, string __default)
	{
		// Uses the silent lookup, because a default was given and absence is expected.
		string str = GetValueNoError(__key) as string;

		if (str == null)
		{
			return __default;
		}

		return str;
	}

	/// <summary>
	/// Null for invalid values.
	/// Returns the string value or null if the value isn't of type string.
	/// </summary>
	public string GetString(string __key)
	{
		// Unlike the overload with a default, this logs an error when the key is missing.
		return GetValue(__key) as string;
	}

	/// <summary>
	/// Returns the DateTime value for the given key.
	/// Returns the default if the value isn't valid.
	/// </summary>
	public DateTime GetDateTime(string __key, DateTime __default = default(DateTime))
	{
		// The structured getters below all read string-encoded values. A missing or empty string
		// gives the default.
		string date = GetString(__key, string.Empty);

		if (string.IsNullOrEmpty(date))
			return __default;

		return Support.StringToDateTime(date);
	}

	/// <summary>
	/// Returns the Quaternion value for the given key.
	/// Returns the default if the value isn't valid.
	/// </summary>
	public Quaternion GetQuaternion(string __key, Quaternion __default = default(Quaternion))
	{
		string value = GetString(__key, string.Empty);

		if (string.IsNullOrEmpty(value))
			return __default;

		return Support.StringToQuaternion(value);
	}

	/// <summary>
	/// Returns the Vector3 value for the given key.
	/// Returns the default if the value isn't valid.
	/// </summary>
	public Vector3 GetVector3(string __key, Vector3 __default = default(Vector3))
	{
		string value = GetString(__key, string.Empty);

		if (string.IsNullOrEmpty(value))
			return __default;

		return Support.StringToVector3(value);
	}

	/// <summary>
	/// Returns the Vector2I value for the given key.
	/// Returns the default if the value isn't valid.
	/// </summary>
	public Vector2I GetVector2I(string __key, Vector2I __default = default(Vector2I))
	{
		string value = GetString(__key, string.Empty);

		if (string.IsNullOrEmpty(value))
			return __default;

		return Support.StringToVector2I(value);
	}

	/// <summary>
	/// Returns the Vector2 value for the given key.
	/// Returns the default if the value isn't valid.
	/// </summary>
	public Vector2 GetVector2(string __key, Vector2 __default = default(Vector2))
	{
		string value = GetString(__key, string.Empty);

		if (string.IsNullOrEmpty(value))
			return __default;

		return Support.StringToVector2(value);
	}

	/// <summary>
	/// Returns the int value for the given key.
	/// Returns the default if the value isn't valid.
	/// </summary>
	public int GetInt(string __key, int __default = 0)
	{
		object o = GetValue(__key);

		if (o == null)
		{
			return __default;
		}

		// Accepts any convertible value, such as a long or double from the parser. Values that
		// cannot be converted throw.
		return Convert.ToInt32(o);
	}

	/// <summary>
	/// Returns the float value for the given key.
	/// Returns the default if the value isn't valid.
	/// </summary>
	public float GetFloat(string __key, float __default = 0)
	{
		object o = GetValue(__key);

		if (o == null)
		{
			return __default;
		}

		return Convert.ToSingle(o);
	}

	/// <summary>
	/// Returns the bool value for the given key.
	/// Returns the default if the value isn't valid.
	/// </summary>
	public bool GetBool(string __key, bool __default = false)
	{
		object o = GetValue(__key);

		if (o == null)
		{
			return __default;
		}

		return Convert.ToBoolean(o);
	}

	/// <summary>
	/// Returns the Color value for the given key.
	/// Returns the default if the value isn't valid.
	/// </summary>
	public Color GetColor(string __key, Color __default = default(Color))
	{
		string value = GetString(__key, string.Empty);

		if (string.IsNullOrEmpty(value))
			return __default;

		return Support.StringToColor(value);
	}

	/// <summary>
	/// Returns the Enum value for the given key.
	/// Returns the default if the value isn't valid.
	/// </summary>
	public T GetEnum<T>(string __key, T __default = default(T)) where T : struct, IConvertible
	{
		Type enumType = typeof(T);

		// The generic constraint cannot require an enum, so it is checked at runtime.
		if (!enumType.IsEnum)
		{
			Debug.LogError("Type is not enum: " + typeof(T));
			return default(T);
		}

		object o = GetValue(__key);

		if (o == null)
		{
			return __default;
		}

		string valueString = o as string;

		if (valueString == null)
		{
			Debug.LogError("Value for key (" + __key + ") is not a string");
			return __default;
		}

		try
		{
			// Parsing ignores case, so "oliver" matches Oliver. An unknown name is logged and
			// gives the default.
			T result = (T)Enum.Parse(enumType, valueString, true);
			return result;
		}
		catch (Exception e)
		{
			Debug.LogError(enumType + " " + e);

			return __default;
		}
	}

	/// <summary>
	/// Dictionaries in list are user as initializers for ISerializeJSON's
	/// Use GetSerializedArray if you need neater code
	/// </summary>
	public List<DictionaryReader> GetObjectArray(string __key)
	{
		// A value that is not a list gives an empty result. A non-object element gives a reader
		// over an empty dictionary.
		List<object> objs = GetValue(__key) as List<object>;
		List<DictionaryReader> results = new List<DictionaryReader>();

		if (objs == null)
			return results;

		for (int i = 0; i < objs.Count; ++i)
		{
			results.Add(new DictionaryReader(objs[i] as Dictionary<string, object>));
		}

		return results;
	}

	/// <summary>
	/// Returns the array of strings for given key.
	/// Never returns null.
	/// </summary>
	public List<string> GetStringArray(string __key)
	{
		List<object> objs = GetValue(__key) as List<object>;
		List<string> results = new List<string>();
		
		if (objs == null)
			return results;
		
		for (int i = 0; i < objs.Count; ++i)
		{
			string str = objs[i] as string;
			// Elements that are not strings are dropped, so the result can be shorter than the
			// source.
			if (str != null)
			{
				results.Add(str);
			}
		}
		
		return results;
	}

	/// <summary>
	/// Returns the array of ints for given key.
	/// Never returns null.
	/// </summary>
	public List<int> GetIntArray(string __key)
	{
		List<object> objs = GetValue(__key) as List<object>;
		List<int> results = new List<int>();
		
		if (objs == null)
			return results;

		for (int i = 0; i < objs.Count; ++i)
		{
			// Unlike the string version, a bad element throws instead of being skipped.
			int val = Convert.ToInt32(objs[i]);
			results.Add(val);
		}
		
		return results;
	}

	/// <summary>
	/// Returns the array of bools for given key.
	/// Never returns null.
	/// </summary>
	public List<bool> GetBoolArray(string __key)
	{
		List<object> objs = GetValue(__key) as List<object>;
		List<bool> results = new List<bool>();
		
		if (objs == null)
			return results;
		
		for (int i = 0; i < objs.Count; ++i)
		{
			bool val = Convert.ToBoolean(objs[i]);
			results.Add(val);
		}
		
		return results;
	}

	/// <summary>
	/// Returns the array of floats for given key.
	/// Never returns null.
	/// </summary>
	public List<float> GetFloatArray(string __key)
	{
		List<object> objs = GetValue(__key) as List<object>;
		List<float> results = new List<float>();
		
		if (objs == null)
			return results;
		
		for (int i = 0; i < objs.Count; ++i)
		{
			float val = Convert.ToSingle(objs[i]);
			results.Add(val);
		}
		
		return results;
	}

	/// <summary>
	/// Returns the array of enums for given key.
	/// Never returns null.
	/// </summary>
	public List<T> GetEnumArray<T>(string __key)
	{
		List<string> strings = GetStringArray(__key);
		List<T> results = new List<T>();

		if (strings == null)
			return results;

		for (int i = 0; i < strings.Count; ++i)
		{
			// Ignores case. An unknown name throws, because there is no fallback here.
			T enumValue = (T)Enum.Parse(typeof(T), strings[i], true);
			results.Add(enumValue);
		}

		return results;
	}

	/// <summary>
	/// Returns the array of Vector3s for given key.
	/// Never returns null.
	/// </summary>
	public List<Vector3> GetVector3Array(string __key)
	{
		List<object> objs = GetValue(__key) as List<object>;
		List<Vector3> results = new List<Vector3>();
		
		if (objs == null)
			return results;

		for (int i = 0; i < objs.Count; ++i)
		{
			// Each element is parsed from its text form, so numbers or objects go through ToString
			// first.
			Vector3 color = Support.StringToVector3(objs[i].ToString());
			results.Add(color);
		}
		
		return results;
	}

	/// <summary>
	/// Returns the array of Vector2s for given key.
	/// Never returns null.
	/// </summary>
	public List<Vector2> GetVector2Array(string __key)
	{
		List<object> objs = GetValue(__key) as List<object>;
		List<Vector2> results = new List<Vector2>();
		
		if (objs == null)
			return results;

		for (int i = 0; i < objs.Count; ++i)
		{
			Vector2 color = Support.StringToVector2(objs[i].ToString());
			results.Add(color);
		}
		
		return results;
	}

	/// <summary>
	/// Returns the array of ISerializeJSON values for given key.
	/// Assumes the given type has 0 arguments in constructor
	/// Never returns null.
	/// </summary>
	public List<T> GetSerializedArray<T>(string __key) where T : ISerializeJSON
	{
		List<object> objs = GetValue(__key) as List<object>;
		List<T> results = new List<T>();

		if (objs == null)
			return results;

		for (int i = 0; i < objs.Count; ++i)
		{
			// T needs a public parameterless constructor. Non-object elements are deserialized
			// from an empty dictionary.
			T obj = (T)Activator.CreateInstance(typeof(T));

			DictionaryReader reader = new DictionaryReader(objs[i] as Dictionary<string, object>);
			obj.Deserialize(reader);

			results.Add(obj);
		}
	
		return results;
	}

	/// <summary>
	/// Returns the array of Component values for given key.
	/// Assumes the given type has 0 arguments in constructor unless __typeKeyWord is set
	/// __typeKeyWord is on the json level so if given then the raw json file must contain __typeKeyWord entries for all the items in the array
	/// Never returns null.
	/// </summary>
	public List<T> GetSerializedComponentArray<T>(string __key, string __typeKeyWord = null) where T : Component, ISerializeJSON
	{
		List<object> objs = GetValue(__key) as List<object>;
		List<T> results = new List<T>();

		if (objs == null)
			return results;

		for (int i = 0; i < objs.Count; ++i)
		{
			T obj = null;
			

			DictionaryReader reader = new DictionaryReader(objs[i] as Dictionary<string, object>);
			
			if (!string.IsNullOrEmpty(__typeKeyWord))
			{
				// Reads a type name from each element and adds that component to a new GameObject,
				// so every element must carry the key.
				string t = reader.GetString(__typeKeyWord);
				GameObject go = new GameObject();
				obj = go.AddComponent(System.Type.GetType(t)) as T;
			}
			else
			{
				//assumes object has constructor with zero arguments and uses Support function to do this
				obj = Support.CreateObject<T>();
			}

			obj.Deserialize(reader);

			results.Add(obj);
		}
	
		return results;
	}
}
