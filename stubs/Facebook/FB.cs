// Stand-in for the Facebook SDK (FB): a plain sign-in, no real service. The account that signs in is a
// setting: FB.Account (tests) or the environment variables FB_USER_ID and FB_FRIEND_IDS ("id,id").
// Logged out by default; Login signs in when an account is set, and fails when none is.
using System;
using System.Collections.Generic;
using System.Linq;
using Facebook;

namespace Facebook
{
	public enum HttpMethod { GET, POST }
}

/// What a call to the SDK answers: the JSON text, or an error.
public class FBResult
{
	public FBResult(string text, string error = null) { Text = text; Error = error; }
	public string Text { get; private set; }
	public string Error { get; private set; }
}

public delegate void FacebookDelegate(FBResult result);

public static class FB
{
	static string _account;
	static string _friends;

	/// The user id that signs in (null: FB_USER_ID; empty: no account, so a login fails).
	public static string Account { get { return _account ?? Environment.GetEnvironmentVariable("FB_USER_ID") ?? ""; } set { _account = value; } }
	/// The account's friends as "id,id" (null: FB_FRIEND_IDS).
	public static string Friends { get { return _friends ?? Environment.GetEnvironmentVariable("FB_FRIEND_IDS") ?? ""; } set { _friends = value; } }

	/// Every score posted to "/me/scores" by the signed-in user, oldest first.
	public static readonly List<KeyValuePair<string, int>> PostedScores = new List<KeyValuePair<string, int>>();

	public static bool IsLoggedIn { get { return UserId != ""; } }
	public static string UserId { get; private set; } = "";

	public static void Login(string scope, FacebookDelegate callback)
	{
		string account = Account;
		UserId = account;
		callback(account != "" ? new FBResult("{\"user_id\":\"" + account + "\"}") : new FBResult("", "Login cancelled: no account"));
	}

	/// Back to the start: logged out, settings from the environment, no posted scores.
	public static void Reset()
	{
		UserId = "";
		_account = null;
		_friends = null;
		PostedScores.Clear();
	}

	/// The graph calls the game makes: "/me/friends" (GET) and "/me/scores" (POST with "score").
	public static void API(string query, HttpMethod method, FacebookDelegate callback, Dictionary<string, string> formData = null)
	{
		FBResult result;
		string path = query.Split('?')[0];
		if (!IsLoggedIn) result = new FBResult("", "Not logged in");
		else if (path == "/me/friends" && method == HttpMethod.GET)
		{
			var ids = Friends.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(id => "{\"id\":\"" + id.Trim() + "\"}");
			result = new FBResult("{\"data\":[" + string.Join(",", ids) + "]}");
		}
		else
		{
			PostedScores.Add(new KeyValuePair<string, int>(UserId, int.Parse(formData["score"])));
			result = new FBResult("{\"success\":true}");
		}
		callback(result);
	}
}
