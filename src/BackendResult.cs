using UnityEngine;
using System.Collections.Generic;
using ValneZo.JSON;

/// <summary>
/// The answer of one backend request: success, a code saying why not ("TIMEOUT", "NETWORK",
/// "INVALID_RESPONSE" or the server's own, e.g. "NO_FACEBOOK_ID", "HASH") and the result the
/// server sent. The server answers JSON: {"success":true,"code":"OK","result":...}.
/// </summary>
public class BackendResult
{
	public bool success;
	public string code = string.Empty;
	private string message = string.Empty;

	private object _result;

	/// <summary>
	/// A request that is not done hit the caller's timeout; a request with an error never reached
	/// the server's answer.
	/// </summary>
	public static BackendResult CreateFromRequest(WWW __request)
	{
		if (!__request.isDone)
		{
			return CreateError("TIMEOUT", "The request timed out");
		}

		if (!string.IsNullOrEmpty(__request.error))
		{
			return CreateError("NETWORK", __request.error);
		}

		Dictionary<string, object> answer = JSONSerializer.DeserializeObject(__request.text);
		if (answer == null)
		{
			return CreateError("INVALID_RESPONSE", "The answer is not a JSON object");
		}

		DictionaryReader reader = new DictionaryReader(answer);
		BackendResult result = new BackendResult();
		result.success = reader.GetBool("success");
		result.code = reader.GetString("code", string.Empty);
		result.message = reader.GetString("message", string.Empty);
		answer.TryGetValue("result", out result._result);
		return result;
	}

	private static BackendResult CreateError(string __code, string __message)
	{
		BackendResult result = new BackendResult();
		result.success = false;
		result.code = __code;
		result.message = __message;
		return result;
	}

	/// <summary>
	/// The result as a list of objects (a highscore list).
	/// </summary>
	public List<DictionaryReader> GetResultAsReaderList()
	{
		List<DictionaryReader> readers = new List<DictionaryReader>();
		List<object> list = (List<object>)_result;
		for (int i = 0; i < list.Count; ++i)
		{
			readers.Add(new DictionaryReader(list[i] as Dictionary<string, object>));
		}
		return readers;
	}

	public override string ToString()
	{
		return "BackendResult success: " + success + " code: " + code + (string.IsNullOrEmpty(message) ? string.Empty : " message: " + message);
	}
}
