/*
 * Dialog data model: questions with answer options, each of which can name follow-up question ids
 * and an event id. Both classes convert themselves to and from JSON through ISerializeJSON and
 * DictionaryReader. QuestionUtility.Load wraps each top-level object in a reader, and
 * Question.Deserialize rebuilds its options with GetSerializedArray. Neither Option.Parent nor
 * Question.fileName is written or read, so after Load they keep their initial values.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using ValneZo;
using ValneZo.JSON;

namespace ValneZo.Dialog
{
	[Serializable]
	public class Option : ISerializeJSON
	{
		public Question Parent;
		public int id = -1;
		public string text = string.Empty;
		public List<int> nextQuestions = new List<int>();
		public string eventId = string.Empty;
		
		public Dictionary<string, object> Serialize()
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>
			{
				{"id", id},
				{"text", text},
				{"nextQuestions", nextQuestions},
				{"eventId", eventId}
			};

			return dictionary;
		}

		public void Deserialize(DictionaryReader reader)
		{
			// A missing id logs an error and yields 0, not -1. A missing string logs an error and
			// yields null, replacing the empty-string initializer.
			id = reader.GetInt("id");
			text = reader.GetString("text");
			nextQuestions = reader.GetIntArray("nextQuestions");
			eventId = reader.GetString("eventId");
		}
	}

	[Serializable]
	public class Question : ISerializeJSON
	{
		public QuestionType type;
		public string fileName = string.Empty;
		public int id = -1;
		public string title = string.Empty;
		public string text = string.Empty;
		public List<Option> options = new List<Option>();
		public string eventId = string.Empty;
		public Vector3 position = Vector3.zero;

		public string internalId
		{
			get
			{
				// For example, fileName "intro" and id 3 give "intro_3".
				return fileName + "_" + id;
			}
		}

		public Texture2D LoadImage()
		{
			// Looks for Resources/Dialogs/intro_3/3 for that example, then falls back to a shared
			// placeholder, and returns null if neither exists.
			UnityEngine.Object obj = Resources.Load("Dialogs/" + internalId + "/" + id, typeof(Texture2D));
			if (obj != null)
				return obj as Texture2D;

			obj = Resources.Load("Dialogs/PlaceholderImage", typeof(Texture2D));
			if (obj != null)
				return obj as Texture2D;

			return null;
		}

		public Dictionary<string, object> Serialize()
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>
			{
				{"id", id},
				{"title", title},
				{"text", text},
				{"type", type},
				{"options", options},
				{"eventId", eventId},
				{"position", position}
			};

			return dictionary;
		}

		public void Deserialize(DictionaryReader reader)
		{
			id = reader.GetInt("id");
			title = reader.GetString("title");
			text = reader.GetString("text");
			// Parsing ignores case. A missing, non-string or unknown value yields
			// QuestionType.Oliver, and the last two also log an error.
			type = reader.GetEnum<QuestionType>("type", QuestionType.Oliver);
			options = reader.GetSerializedArray<Option>("options");
			eventId = reader.GetString("eventId");
			// A missing position falls back to Vector3.zero.
			position = reader.GetVector3("position");
		}
	}

	public static class QuestionUtility
	{
		public static string Save(List<Question> questions)
		{
			return JSONSerializer.Serialize(questions, true);
		}

		public static List<Question> Load(string json)
		{
			List<Dictionary<string, object>> objects = JSONSerializer.DeserializeObjectArray(json);
			// The list is pre-sized to the number of parsed objects; each becomes one Question, in
			// order.
			List<Question> questions = new List<Question>(objects.Count);

			for (int i = 0; i < objects.Count; ++i)
			{
				DictionaryReader reader = new DictionaryReader(objects[i]);
				Question q = new Question();
				q.Deserialize(reader);
				questions.Add(q);
			}

			return questions;
		}
	}
}
