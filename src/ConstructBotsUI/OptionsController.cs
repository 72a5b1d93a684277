/*
 * Drives the options screen. It loads the music and sound volumes from PlayerPrefs into the two
 * sliders, then keeps PlayerPrefs and the AudioMananger in step as the sliders move. The credits,
 * help, privacy policy and user agreement buttons each open a panel prefab as a child of this
 * screen and record a page view. The home button raises onHome so the code that owns this screen
 * can react. All click and slider listeners are attached in Start.
 */
using System.Collections;
using UnityEngine;

namespace ConstructBotsUI
{
	public class OptionsController : MonoBehaviour {
		public UISlider _soundVolumeSlider;
		public UISlider _musicVolumeSlider;
		public UIImageButton _buttonCredits;		
		public UIImageButton _buttonUserAgreement;
		public UIImageButton _buttonPrivacyPolicy;
		public UIImageButton _buttonHelp;
		public UIImageButton _buttonBack;		
		public UIButton _buttonHome;

		public const string CREDITS = "CREDITS";
		public const string USER_AGREEMENT = "USER_AGREEMENT";
		public const string HELP = "HELP";
		public const string PRIVACY_POLICY = "PRIVACY_POLICY";
		
		/// <summary>
		/// PlayerPrefs keys under which the music (BG) and sound effect volumes persist between
		/// sessions.
		/// </summary>
		private const string BG_VOLUME = "BG_VOLUME";
		private const string SFX_VOLUME = "SFX_VOLUME";
		
		/// <summary>
		/// Cached slider values, where 1.0 is full volume; they are overwritten from PlayerPrefs in
		/// Start.
		/// </summary>
		private float _musicVolume = 1.0f;
		private float _soundVolume = 1.0f;		
		
		public float soundVolume
		{
			get {return _soundVolume;}
			set {_soundVolume = value;}
		}
		
		public float musicVolume
		{
			get {return _musicVolume;}
			set {_musicVolume = value;}
		}
		
		/// <summary>
		/// Handlers receive this screen's GameObject, not the button that was clicked.
		/// </summary>
		public delegate void WindowEventHandler(GameObject gObj);
		public event WindowEventHandler onVolumeChange;
		public event WindowEventHandler onHome;
		public event WindowEventHandler onClose;
		
		private void Start()
		{
			// options behaviours
			_musicVolume = PlayerPrefs.GetFloat(BG_VOLUME, 1.0f);
			_soundVolume = PlayerPrefs.GetFloat(SFX_VOLUME, 1.0f);
			
			// The sliders are set before musicVolumeChanged and soundVolumeChanged are attached at
			// the end of Start, so this first assignment does not reach those handlers.
			_soundVolumeSlider.sliderValue = _soundVolume;
			_musicVolumeSlider.sliderValue = _musicVolume;
			
			//// if it doesn't exist in cookie, make it 100%
			if(!PlayerPrefs.HasKey(BG_VOLUME))
				PlayerPrefs.SetFloat(BG_VOLUME, _musicVolume);
			if(!PlayerPrefs.HasKey(SFX_VOLUME))
				PlayerPrefs.SetFloat(SFX_VOLUME, _soundVolume);
			
			// add events to options
			EventDelegateHelper helper = _buttonCredits.gameObject.AddComponent<EventDelegateHelper>();
			helper.onClick += creditsClicked;
			
			helper = _buttonHelp.gameObject.AddComponent<EventDelegateHelper>();
			helper.onClick += helpClicked;
			
			helper = _buttonHome.gameObject.AddComponent<EventDelegateHelper>();
			helper.onClick += homeClicked;

			helper = _buttonPrivacyPolicy.gameObject.AddComponent<EventDelegateHelper>();
			helper.onClick += privacyPolicyClicked;
			
			helper = _buttonUserAgreement.gameObject.AddComponent<EventDelegateHelper>();
			helper.onClick += userAgreementClicked;
			
			_musicVolumeSlider.onValueChange += musicVolumeChanged;
			_soundVolumeSlider.onValueChange += soundVolumeChanged;
		}

		
		private void creditsClicked()
		{
			PanelUtil.instance.instantiateAndScalePanel(PrefabList.instance.creditsPrefab, transform);
			#region WSA/WP8TRACK
			TrackingUtilWrapper.trackPage(TrackingUtilWrapper.SECTION_HOME, TrackingUtilWrapper.PAGE_CREDITS, string.Empty);
			#endregion
		}

		private void helpClicked()
		{
			PanelUtil.instance.instantiateAndScalePanel(PrefabList.instance.helpPrefab, transform);
			#region WSA/WP8TRACK
			TrackingUtilWrapper.trackPage(TrackingUtilWrapper.SECTION_HOME, TrackingUtilWrapper.PAGE_HELP, string.Empty);
			#endregion
		}
		
		private void privacyPolicyClicked()
		{
			GameObject go = PanelUtil.instance.instantiateAndScalePanel(PrefabList.instance.privacyPrefab, transform);
			#region WSA/WP8TRACK
			TrackingUtilWrapper.trackPage(TrackingUtilWrapper.SECTION_HOME, TrackingUtilWrapper.PAGE_PRIVACY_POLICY, string.Empty);
			#endregion
			// The privacy panel's tables are re-laid out after this frame ends, once the new
			// panel's children exist.
			StartCoroutine(repositionTablesAfterFrame(go));
		}
		
		private void userAgreementClicked()
		{
			GameObject go = PanelUtil.instance.instantiateAndScalePanel(PrefabList.instance.userAgreementPrefab, transform);
			#region WSA/WP8TRACK
			TrackingUtilWrapper.trackPage(TrackingUtilWrapper.SECTION_HOME, TrackingUtilWrapper.PAGE_PRIVACY_POLICY, TrackingUtilWrapper.INFO_USER_AGREEMENT);
			#endregion
		}
		
		private void homeClicked()
		{
			// onHome is invoked directly, so a handler must be subscribed before the home button
			// can be clicked.
			onHome(this.gameObject);
		}
		
		private void homeFromScreen(GameObject obj)
		{
			homeClicked();
		}
		
		/// <summary>
		/// Each slider move stores the value at once and pushes it to the looping music channel.
		/// </summary>
		private void musicVolumeChanged(float val)
		{
			_musicVolume = val;
			PlayerPrefs.SetFloat(BG_VOLUME, _musicVolume);
			AudioMananger.SetLoopVolume(val);
		}
		
		private void soundVolumeChanged(float val)
		{
			_soundVolume = val;
			PlayerPrefs.SetFloat(SFX_VOLUME, _soundVolume);
			AudioMananger.SetSFXVolume(val);
		}
		
		private void OnDestroy()
		{
			print("destroying options screen");
		}
		
		/// <summary>
		/// Waits until the end of the current frame so the newly instantiated panel has set up its
		/// children. It then calls Reposition on every UITable found under it.
		/// </summary>
		private IEnumerator repositionTablesAfterFrame(GameObject go)
		{
			yield return new WaitForEndOfFrame();
			UITable[] tables = go.GetComponentsInChildren<UITable>();
			foreach(UITable table in tables)
			{
				table.Reposition();
			}
		}
	}
}
