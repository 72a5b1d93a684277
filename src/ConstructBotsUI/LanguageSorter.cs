/*
 * Maps a device language and locale to a locale the app supports. It uses a dictionary read at
 * Start from a text asset that maps language codes to comma-joined locale lists. Only one instance
 * is allowed; a second one throws.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ConstructBotsUI
{
	public class LanguageSorter : MonoBehaviour
	{
		public TextAsset LanguagesToLocales;
		public string DefaultLocaleCodeWhenLanguageCodeNotSupported = "en_US";
		
		
		private Dictionary<string, string> _languageDictionary;
		
		private static LanguageSorter _instance;

		public static LanguageSorter instance
		{
			get
			{
				return _instance;
			}
		}
		
		private void Start ()
		{
			if (_instance == null)
			{
				_instance = this;
				Initialize();
			}
			else 
			{
				throw new System.Exception("Only one instance of LanguageSorter is needed.");
			}
		}
		
		private void Initialize()
		{
			if(LanguagesToLocales != null)
			{
				ByteReader reader = new ByteReader(LanguagesToLocales);
				_languageDictionary = reader.ReadDictionary();
			}
		}
		
		/// <summary>
		/// Returns localeCode if it appears in the language's list, otherwise the list's first
		/// entry, otherwise the default. With fr mapped to fr_FR,fr_CA, fr_CA gives fr_CA, fr_BE
		/// gives fr_FR, and an unlisted language gives en_US by default.
		/// </summary>
		public string GetVirtualLocale(string languageCode, string localeCode)
		{
			string outputLocale = DefaultLocaleCodeWhenLanguageCodeNotSupported;
			
			string joinedLocaleCodes = string.Empty;
			if(_languageDictionary != null && _languageDictionary.TryGetValue(languageCode, out joinedLocaleCodes))
			{
				List<string> localeCodes = new List<string>(joinedLocaleCodes.Split(','));

				string found = localeCodes.Find(delegate(string s)
					{
						return s == localeCode;
					});

				if(found != null)
				{
					outputLocale = localeCode;
				}
				else if(localeCodes.Count > 0)
				{
					outputLocale = localeCodes[0];
				}
				else
				{
					print("no default language exists for " + languageCode + "; using " + outputLocale);
				}

			}
			
			return outputLocale;
		}
	}
}
