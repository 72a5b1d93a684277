/*
 * Picks the UI locale at startup and loads that locale's assets. Start runs this only for the
 * first instance: it combines the device language and locale codes with optional inspector
 * overrides, maps them through LanguageSorter to a supported locale, and calls SetLocale.
 * SetLocale loads and instantiates that locale's prefab list from Resources, points Localization
 * at the matching strings set, and passes the list's question and error text assets to Questions
 * and Errors. Setting UpdateLanguageFromOverride repeats the whole lookup on the next LateUpdate.
 */
using UnityEngine;

namespace ConstructBotsUI
{
	public class CBUISetup : MonoBehaviour
	{
		public const string DEFAULT_LOCALE = "en_US";
		
		public GameObject _localizedPrefabList; 
		public string CurrentLocale = DEFAULT_LOCALE;
		public string LocaleCodeOverride = string.Empty;
		public string LanguageCodeOverride = string.Empty;
		public bool UpdateLanguageFromOverride;
		public string AttemptedPath = string.Empty;
		
		private static CBUISetup _instance = null;
		public static CBUISetup instance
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

				LocalePlugin.LocaleWrapper.initPlugin();

				CurrentLocale = LocalePlugin.LocaleWrapper.GetLocaleCode();
				string finalLocale = LocalePlugin.LocaleWrapper.GetLocaleCode();
				string finalLanguage = LocalePlugin.LocaleWrapper.GetLanguageCode();

				if(LanguageCodeOverride.Length > 0)
				{
					finalLanguage = LanguageCodeOverride;
				}
				
				if(LocaleCodeOverride.Length > 0)
				{
					finalLocale = LocaleCodeOverride;
				}
				

				// Needs LanguageSorter.instance to be set already, so LanguageSorter's Start must
				// have run before this one.
				CurrentLocale = LanguageSorter.instance.GetVirtualLocale(finalLanguage, finalLocale);

				SetLocale(CurrentLocale);
			}
			else 
			{
				throw new System.Exception("CBUISetup can only have one instance");
			}
		}

		public void SetLocale(string locale)
		{
			// For locale fr_FR the path is fr_FR/fr_FR_PrefabList; it is kept in AttemptedPath so
			// the last path tried can be inspected.
			AttemptedPath = locale + "/" + locale + "_PrefabList";
			_localizedPrefabList = Resources.Load(AttemptedPath) as GameObject;
			print ("attempted path: " + AttemptedPath);
			Instantiate(_localizedPrefabList);
			Localization.instance.currentLanguage = "strings_" + locale;


			Questions.instance.ReadQuestionsFromFile(_localizedPrefabList.GetComponent<PrefabList>().Questions);
			Errors.instance.ReadErrorsFromFile(_localizedPrefabList.GetComponent<PrefabList>().ErrorCodes);

		}
		
		
		private void LateUpdate ()
		{
			if (UpdateLanguageFromOverride)
			{
				// The flag is cleared first, so one request causes one reload. As in Start, an empty
				// override keeps the device code.
				UpdateLanguageFromOverride = false;
				string language = (LanguageCodeOverride.Length > 0) ? LanguageCodeOverride : LocalePlugin.LocaleWrapper.GetLanguageCode();
				string locale = (LocaleCodeOverride.Length > 0) ? LocaleCodeOverride : LocalePlugin.LocaleWrapper.GetLocaleCode();
				CurrentLocale = LanguageSorter.instance.GetVirtualLocale(language, locale);
				SetLocale(CurrentLocale);
			}
		}
	}
}
