/*
 * An asynchronous load: progress, start, done and outcome flags, a text response or raw bytes, and
 * typed asset retrieval.
 */
using UnityEngine;

namespace ValneZo
{
	public interface IAsyncLoader
	{
		string	response { get; }
		float	progress { get; }

		bool	isDone { get; }
		bool	isStarted { get; }
		bool	isError { get; }
		bool	isTimedOut { get; }
		
		bool	isSuccess { get; }
		bool	isWarning { get; }

		T GetAsset<T>() where T : class;

		byte[] bytes { get; set; }
		
		void DebugLog();
	}
}
