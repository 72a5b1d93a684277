/*
 * Holds the per-locale prefabs and text assets that the UI instantiates, and assigns fonts to
 * labels. CBUISetup loads and instantiates one of these per locale; Awake makes the newest one the
 * static instance and destroys the previous one's GameObject. Start reads FontMap into a
 * dictionary from key to font index, which LocalizeTextInGameObject uses to give each label in a
 * new panel its font.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ConstructBotsUI
{
	public class PrefabList : MonoBehaviour
	{
		private static PrefabList _instance = null;
		public static PrefabList instance
		{
			get
			{
				return _instance;
			}
		}

		public string suffixForOneCount = string.Empty;
		public string suffixForNonOneCount = string.Empty;
		

		public GameObject masterUIPrefab;
		public GameObject registerFormPrefab;
		public GameObject registerForm2Prefab;
		public GameObject registerConfirmationPrefab;
		public GameObject loginFormPrefab;
		public GameObject forgotPasswordFormPrefab;
		public GameObject forgotPasswordSecurityPrefab;
		public GameObject forgotPasswordConfirmationPrefab;
		public GameObject optionsFormPrefab;
		public GameObject helpPrefab;
		public GameObject creditsPrefab;
		public GameObject privacyPrefab;
		public GameObject userAgreementPrefab;

		public GameObject partsListPrefab;
		public GameObject partsListItemPrefab;

		public GameObject partPackPrefab;
		public GameObject partPackItemPrefab;
		public GameObject partPackPopup_AreYouSure;
		public GameObject partPackPopup_Congratulations;
		public GameObject partPackPopup_PartsAdded;

		public GameObject shareBotPrefab;

		public GameObject offlineModePrefab;
		public GameObject needFundsPrefab;
		public GameObject needAccountPrefab;

		public GameObject productCodesPrefab;
		public GameObject productCodesItemPrefab;

        public GameObject videoGalleryPrefab;
        public GameObject videoGalleryItemPrefab;

		public GameObject notificationPrefab;

		public GameObject confirmationPrefab;

		public GameObject serverActivityPrefab;

		public GameObject NamePicker;
		public GameObject QuestionPicker;
		public GameObject PickerTextItem;
		public GameObject NameTakenPrefab; // Popup for taking a name

		public TextAsset Questions;
		public TextAsset ErrorCodes;
		public TextAsset FontMap;
		public TextAsset ProductCodeValues;
        public TextAsset VideoData;
		public TextAsset AdData;

		public UIFont[] FontsForLanguage;

		private Dictionary<string, string> _fontDictionary;

		private static bool _isReady = false;

		public static bool IsReady
		{
			get
			{
				return _isReady;
			}
		}

		/// <summary>
		/// A later copy replaces the earlier one instead of being rejected, so switching locale
		/// swaps the whole list; IsReady stays true once any copy has woken.
		/// </summary>
		private void Awake()
		{
			if(_instance == null)
			{
				_instance = this;
			}else
			{
				Destroy(_instance.gameObject);
				_instance = this;
			}

			_isReady = true;
		}


		private void Start()
		{
			if(FontMap != null)
			{
				print("Reading font dictionary...");
				ByteReader reader = new ByteReader(FontMap);
				_fontDictionary = reader.ReadDictionary();
			}
		}

		/// <summary>
		/// Start must have read FontMap first. The method throws if key is not in the map. A mapped
		/// value that is not an integer parses to index 0, so 2 picks FontsForLanguage[2] and abc
		/// picks FontsForLanguage[0].
		/// </summary>
		public UIFont GetFontForLocalizationKey(string key)
		{
			int outputFontIndex = 0;
			
			if(_fontDictionary.ContainsKey(key))
			{
				int.TryParse(_fontDictionary[key], out outputFontIndex);
			}
			else
			{
				throw new System.Exception("Font for localization key not found: " + key);
			}

			return FontsForLanguage[outputFontIndex];
		}

		public bool LocalizeTextInGameObject(GameObject go)
		{
			UILabel[] labels = go.GetComponentsInChildren<UILabel>();
			
			foreach(UILabel label in labels)
			{
				UILocalize localize = label.gameObject.GetComponent<UILocalize>();
				string key; 
				if(localize != null)
				{
					key = localize.key;
				}
				else
				{
					// Labels without UILocalize use the font mapped for Default.Font, so the font
					// map must contain that key.
					key = "Default.Font";
				}
				label.font = GetFontForLocalizationKey(key);

				// Each call moves the label one unit nearer along z, so a panel localized twice
				// has its labels shifted by two.
				Vector3 temp = label.transform.localPosition;
				temp.z -= 1;
				label.transform.localPosition = temp;

				label.MakePixelPerfect();

			}
			
			// Tables are repositioned after the fonts change, so their layout follows the
			// relabelled children.
			UITable[] tables = go.GetComponentsInChildren<UITable>();
			
			foreach(UITable table in tables)
			{
				table.Reposition();
			}
			
			return true;
		}

		/// <summary>
		/// Returns the suffix to append for a count of one or for any other count.
		/// </summary>
		public string LocalizePlural(bool isOne)
		{
			return isOne ? suffixForOneCount : suffixForNonOneCount;
		}
		
	}
}
