/*
 * Base for the EventManager and ScoreManager records: fills the identity and device fields from
 * the current session and device, including the stored server identifier.
 */
using UnityEngine;

public class SourceInfo
{
	public string id_facebook;
	public string id_twitter;
	public string id_gamecenter;
	public string id_ios;
	public string id_android;
	public string id_supplied;
	
	public string devicetype;	// "Windows, OSX, IPhone, IPad, Android..."
	public string deviceinfo;
	
	public SourceInfo()
	{
		// Stays "-1" unless FacebookConnect reports a login.
		id_facebook = "-1";

		if (FacebookConnect.IsLoggedIn())
			id_facebook = FB.UserId;
		
		id_twitter = string.Empty;
		id_gamecenter = string.Empty;
		id_ios = string.Empty;
		id_android = SystemInfo.deviceUniqueIdentifier;
		
		id_supplied = uniqueServerIdentifier;
		devicetype = Application.platform.ToString();
		deviceinfo = iPhoneSettings.model;
	}

	public string uniqueServerIdentifier
	{
		get
		{
			return PlayerPrefs.GetString ("gameservice_usid",string.Empty);
		}
		
		private set
		{
			PlayerPrefs.SetString ("gameservice_usid",value);
		}
	}
}
