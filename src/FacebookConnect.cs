using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Facebook;

/// <summary>
/// The game's side of Facebook: login state, the player's friends and posting scores. Login
/// changes are announced through loginChanged; the SDK answers later, not from OnLogin.
/// </summary>
public class FacebookConnect : SingletonMonoBehaviour<FacebookConnect>
{
	private const string LOGIN_SCOPE = "public_profile,user_friends,publish_actions";

	public event Action<bool> loginChanged;

	/// <summary>
	/// True while the login dialog is open; the app pauses under it, which must not end the
	/// play-time event (EventManager.OnApplicationPause).
	/// </summary>
	public bool loginDialogOpen;

	private List<string> _friendIds = new List<string>();

	public override void Awake()
	{
		base.Awake();
		DontDestroyOnLoad(gameObject);
	}

	public static bool IsLoggedIn()
	{
		return FB.IsLoggedIn;
	}

	/// <summary>
	/// The friends' ids as "id,id", empty without a login.
	/// </summary>
	public static string GetFriendsUIDs()
	{
		return string.Join(",", Instance._friendIds.ToArray());
	}

	/// <summary>
	/// Posts the score to the player's Facebook scores; the callback may be null.
	/// </summary>
	public static void UpdateScore(int __score, Action<bool> __callback)
	{
		Dictionary<string, string> form = new Dictionary<string, string>();
		form["score"] = __score.ToString();
		FB.API("/me/scores", HttpMethod.POST, delegate(FBResult result) {
			bool success = string.IsNullOrEmpty(result.Error);
			if (!success)
				Instance.DebugOutput("UpdateScore failed: " + result.Error);
			if (__callback != null)
				__callback(success);
		}, form);
	}

	public void OnLogin()
	{
		StartCoroutine(Login());
	}

	/// <summary>
	/// The login dialog stays open for a frame before the SDK answers.
	/// </summary>
	private IEnumerator Login()
	{
		loginDialogOpen = true;
		yield return null;
		FB.Login(LOGIN_SCOPE, OnLoginResult);
	}

	private void OnLoginResult(FBResult __result)
	{
		loginDialogOpen = false;

		if (FB.IsLoggedIn)
		{
			DebugOutput("Logged in as " + FB.UserId);
			RequestFriends();
		}
		else
		{
			DebugOutput("Login failed: " + __result.Error);
		}

		if (loginChanged != null)
		{
			loginChanged(FB.IsLoggedIn);
		}
	}

	private void RequestFriends()
	{
		FB.API("/me/friends?fields=id", HttpMethod.GET, OnFriends);
	}

	private void OnFriends(FBResult __result)
	{
		_friendIds.Clear();
		if (!string.IsNullOrEmpty(__result.Error))
		{
			DebugOutput("Friends failed: " + __result.Error);
			return;
		}

		List<DictionaryReader> friends = DictionaryReader.GetReader(__result.Text).GetObjectArray("data");
		for (int i = 0; i < friends.Count; i++)
		{
			_friendIds.Add(friends[i].GetString("id", string.Empty));
		}
	}

	public void DebugOutput(string __text)
	{
		Debug.Log("FacebookConnect: " + __text);
	}
}
