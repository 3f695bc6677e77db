/*
 * Registers three commands that read, write or wipe Unity PlayerPrefs, with the caller naming the
 * value type (int, float or string) as the first argument of get and set.
 */
using UnityEngine;
using System;


public class PlayerPrefsCommands
{
	public PlayerPrefsCommands()
	{
		CommandInterface.RegisterCommand("playerprefsget", 
										CmdGet,
										"playerprefsget {int,float,string} key (Prints value for player prefs key)");
		
		CommandInterface.RegisterCommand("playerprefsset", 
										CmdSet,
										"playerprefsset {int,float,string} key value (Sets value for player prefs key)");
		
		CommandInterface.RegisterCommand("playerprefsclear", 
										CmdClear,
										"playerprefsclear (Clears all player preferences)");
	}
	
	void CmdGet(CommandParameters __parameters)
	{
		string type = __parameters.ReadString();
		string key = __parameters.ReadString();
		
		// Missing keys are reported up front, so the default values passed to the getters below
		// are never sent as if they had been stored.
		if(!PlayerPrefs.HasKey(key))
		{
			CommandInterface.Send("No value set for key: " + key);
			return;
		}
		
		if(type == "int")
		{
			CommandInterface.Send(PlayerPrefs.GetInt(key, 0).ToString());
		}
		else if(type == "float")
		{
			CommandInterface.Send(PlayerPrefs.GetFloat(key, 0.0f).ToString());
		}
		else if(type == "string")
		{
			CommandInterface.Send(PlayerPrefs.GetString(key, string.Empty).ToString());
		}
		else
		{
			CommandInterface.Send("Invalid type: " + type);
		}
	}
	
	void CmdSet(CommandParameters __parameters)
	{
		string type = __parameters.ReadString();
		string key = __parameters.ReadString();
		string value = __parameters.ReadString();
		
		if(type == "int")
		{
			// Int32.Parse and Single.Parse throw on text they cannot read, e.g. 'abc', while an
			// unknown type word only sends an error.
			int v = System.Int32.Parse(value);
			PlayerPrefs.SetInt(key, v);
		}
		else if(type == "float")
		{
			float v = System.Single.Parse(value);
			PlayerPrefs.SetFloat(key, v);
		}
		else if(type == "string")
		{
			PlayerPrefs.SetString(key, value);
		}
		else
		{
			CommandInterface.Send("Invalid type: " + type);
		}
	}
	
	void CmdClear(CommandParameters __parameters)
	{
		// Deletes every stored key, not only the keys set through these commands.
		PlayerPrefs.DeleteAll();
	}
};
