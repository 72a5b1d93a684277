/*
 * Holds security-question records and loads them from a text asset, one JSON line per question,
 * into a list exposed by a single shared Questions instance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace ConstructBotsUI
{
	public class QuestionData 
	{
		public int id;
		public string text;

		public QuestionData(int id_value, string text_value)
		{
			id = id_value;
			text = text_value;
		}
	}
	
	public class Questions : MonoBehaviour
	{
		private static Questions _instance = null;
		public  static Questions instance{ get { return _instance; } }

		private const string ID = "id";
		private const string TEXT = "text";
		private List<QuestionData> _questions;

        /// <summary>
        /// Returns null until ReadQuestionsFromFile has run; each later read replaces the list
        /// rather than appending to it.
        /// </summary>
        public List<QuestionData> GetQuestions()
        {
            return _questions;
        }
		
		/// <summary>
		/// Keeps the first instance; any later instance leaves the static reference unchanged.
		/// </summary>
		void Awake()
		{
			if(_instance == null)
			{
				_instance = this;
			}
		}
		
        public void ReadQuestionsFromFile(TextAsset content)
		{
			_questions = new List<QuestionData>();
			
			// One JSON object per line, e.g. {"id":3,"text":"..."}. Blank lines are skipped; a bad
			// line makes the decode null and the parse throws.
			string[] lines = content.text.Split("\n"[0]);
			foreach (string json in lines) 
			{
				if (json.Trim().Length == 0)
				{
					continue;
				}
				Hashtable jsonDict = MiniJSON.JsonDecode (json) as Hashtable;
				// The id goes through ToString before int.Parse, so a number decoded as any
				// numeric type, or a numeric string, is accepted.
				QuestionData data = new QuestionData(int.Parse(jsonDict [ID].ToString()), jsonDict [TEXT] as string); 
				_questions.Add(data);
			}		
		}

	}
}
