/*
 * Static front end for analytics calls: the label constants below name sections, link ids, pages
 * and extra info, and both tracking methods pass them straight to TrackingUtil after
 * standardInits. Measurement setup runs once per process, guarded by a static flag, while
 * TrackingUtil.initialize is called again before every event with the current locale code and the
 * user's registration state, so a registration between two events is reflected in the second one.
 */
using UnityEngine;

public class TrackingUtilWrapper : MonoBehaviour {

	/// <summary>
	/// Section names; some values repeat across groups, e.g. "battle" is also LINKID_BATTLE and
	/// PAGE_BATTLE, so the strings alone don't tell them apart.
	/// </summary>
	public static string SECTION_VIDEO_GALLERY = "video gallery";
	public static string SECTION_INTRO_VIDEO = "intro video";
	public static string SECTION_BOT_GALLERY = "bot gallery";
    public static string SECTION_BUILD = "build";
	public static string SECTION_MENU = "menu";
	public static string SECTION_BATTLE = "battle";
	public static string SECTION_HOME = "home";
	
	/// <summary>
	/// Link ids passed as the first argument of trackInteraction.
	/// </summary>
	public static string LINKID_VIDEO_START = "video_start";
	public static string LINKID_VIDEO_STOP = "video_stop";
	public static string LINKID_VIEW_TOYS = "view_toys";
	
	public static string LINKID_FACTION = "faction";
	public static string LINKID_NAME = "name";
	
	public static string LINKID_HELP = "help";
	public static string LINKID_SHARE = "share";
	public static string LINKID_ERASE = "erase";
	
	public static string LINKID_PART_ADD = "part_add";
	public static string LINKID_COLOR = "color";
	
	public static string LINKID_PART_REMOVE = "part_remove";
	
	public static string LINKID_BOT = "bot";
	public static string LINKID_BATTLE = "battle";
	public static string LINKID_MISSION = "mission";
	
	public static string LINKID_PARTS_PURCHASE = "parts_purchase";
	public static string LINKID_CODE = "code";
	
	/// <summary>
	/// Page names passed as the page argument of trackPage.
	/// </summary>
	public static string PAGE_HELP = "help";
	public static string PAGE_NAME_SELECT = "name selection";
	public static string PAGE_PRODUCT_LIST = "product build list";
	public static string PAGE_REGISTRATION = "registration";
	public static string PAGE_REGISTRATION_SUCCESS = "registration success";
	public static string PAGE_LOGIN = "login";
	public static string PAGE_FORGOT_PASSWORD = "forgot password";
	public static string PAGE_CREDITS = "credits";
	public static string PAGE_PRIVACY_POLICY = "privacy policy";
	public static string PAGE_BATTLE = "battle";
	public static string PAGE_MISSION_COMPLETE = "mission complete";	
	public static string PAGE_BATTLE_COMPLETE = "battle complete";	
	public static string PAGE_GALLERY = "gallery";
	public static string PAGE_BUILD = "build";	
	public static string PAGE_HOME_MENU = "home menu";
	public static string PAGE_VIDEOS = "videos";
	public static string PAGE_SELECT_MISSION = "select a mission";
	public static string PAGE_SELECT_BATTLE = "select a battle";	
	public static string PAGE_SELECT_BOT = "select a bot";
	
	/// <summary>
	/// Extra labels for the info arguments; INFO_NAME_SELECTION has the same text as
	/// PAGE_NAME_SELECT.
	/// </summary>
	public static string INFO_USER_AGREEMENT = "user agreement";
	public static string INFO_FACTION_SELECTION = "faction selection";
	public static string INFO_NAME_SELECTION = "name selection";
	public static string INFO_POST_BUILD = "post build";
	public static string INFO_SAVE_IMAGE = "save image to device";
	public static string INFO_BEAT_THAT_BOT = "beat that bot";
	
	//----------------------------------------------------------------------
	//------------------------------------------------------------INIT
	//----------------------------------------------------------------------
	private static bool _initMeasurementAlreadySet = false;
	
	/// <summary>
	/// Used only by the one-time initMeasurement call in standardInits.
	/// </summary>
	private static string SERVER_URL = "tracking.example";
	private static string TRANSACTION_ID = "YOUR_TRANSACTION_ID";
	
	//----------------------------------------------------------------------
	//------------------------------------------------------------INIT
	//----------------------------------------------------------------------
	
	//----------------------------------------------------------------------
	//------------------------------------------------------------METHODS
	//----------------------------------------------------------------------
	
	public static void trackInteraction(string linkid, string section, string info1, string info2 = "") {
		// info2 defaults to an empty string, so callers can leave it out.
		standardInits();
		TrackingUtil.trackInteraction(linkid, section, info1, info2);
	}
	
	public static void trackPage(string section, string page, string info = "") {
		standardInits();
		TrackingUtil.trackPage(section,page,info);
	}
	
	/// <summary>
	/// The flag is set only after initMeasurement returns, so if that call throws, the next
	/// tracking call tries it again.
	/// </summary>
	private static void standardInits() {
		if(!_initMeasurementAlreadySet) {
			TrackingUtil.initMeasurement(SERVER_URL, TRANSACTION_ID);
			_initMeasurementAlreadySet = true;
		}
		
		// Reads DataManager.User on every call, so tracking needs a user object to exist before
		// the first event.
		TrackingUtil.initialize(LocalePlugin.LocaleWrapper.GetLocaleCode(), DataManager.User.IsRegistered);
	}
	//----------------------------------------------------------------------
	//------------------------------------------------------------METHODS
	//----------------------------------------------------------------------
}
