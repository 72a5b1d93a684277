/*
 * Sends player account, bot, battle, code and image requests to a game server and reports each
 * outcome through the onSuccess or onError event. Each public request method refuses to start
 * while a call is pending, sets the busy flag and the endpoint path, packs its fields into one or
 * more Hashtables, and starts the CallServer coroutine. CallServer checks connectivity first. When
 * offline, it either reports an error or answers locally and flags offline data. When online, it
 * posts every table as JSON that is encrypted and then Base64-encoded, and decodes the reply the
 * same way in reverse. Register and Login chain into an UpdateUser call.
 */
using UnityEngine;
using System.Collections;
using ConstructBots;

public class ServerHandler : MonoBehaviour
{
#region Declarations

	/// <summary>
	/// Handlers get one table: the decoded server reply, or a table built here with "code" and
	/// "message" entries.
	/// </summary>
	public delegate void ServerEventHandler( Hashtable response );
		
	/// <summary>
	/// Register and Login never raise this directly; their success shows up through the UpdateUser
	/// call they chain into.
	/// </summary>
	public event ServerEventHandler onSuccess;
	/// <summary>
	/// Raised with code -1 when offline, code 501 on a transport error, or with the server's own
	/// reply when its result is not "success".
	/// </summary>
	public event ServerEventHandler onError;
	
	/// <summary>
	/// Public field names shared with callers that read reply tables or build the table passed to
	/// SubmitBotToHall.
	/// </summary>
	public const string KEY_USER_ID = "user_id";
	public const string KEY_QUESTION_ID = "question_id";
	public const string KEY_USERNAME = "username";
	public const string KEY_PASSWORD = "password";
	public const string KEY_ERROR_CODE = "code";
	public const string KEY_ERROR_MESSAGE = "message";
	public const string KEY_UPDATE_USER = "update_user";	
	public const string KEY_COST = "cost";
	public const string KEY_BOT_DATA = "bot_data";
	public const string KEY_MISSION_DATA = "mission_data";
	public const string KEY_INVENTORY_DATA = "inventory_data";
	public const string KEY_BOT_ID = "bot_id";
	public const string KEY_COINS = "coins";	
	public const string KEY_UNUSED_PARTS = "unused_parts";
	public const string KEY_CHALLENGE_QUESTION = "challenge_question";
	public const string KEY_IMAGE_ID = "image_id";	
	public const string KEY_USERNAMES = "usernames";	
	public const string KEY_IMAGE = "image";
	public const string KEY_THUMB = "thumb";
	public const string KEY_LINK = "link";	
		
	/// <summary>
	/// A reply counts as successful only when its "result" entry equals "success"; any other value,
	/// including a missing one, goes to onError.
	/// </summary>
	private const string RESULT = "result";
	private const string RESULT_SUCCESS = "success";
	private const string RESULT_ERROR = "error";

	private const string LOGIN = "login";
	private const string REGISTER = "register";
	private const string UPLOAD = "upload";
	private const string DOWNLOAD = "download";
	
	private const string USER = "user";
	private const string ACTION = "action";
	
	private const string BOT_COUNT = "bot_count";

	private const string AGE = "age";
	private const string ANSWER = "answer";
	private const string COUNTRY = "country";
	private const string LANGUAGE = "language";
	private const string LOCALE = "locale";
	
	private const string CODE = "code";
	private const string STEP = "step";
	private const string DATA = "data";
	private const string USER_DATA = "user_data";
	private const string RESULTS = "results";
	private const string REPAIR = "repair";
	
	private const string WIN = "win";
	private const string REWARD = "reward";
	private const string MISSION = "mission";
	private const string LEVEL = "level";
	private const string BOT_IMAGE = "bot_image";
	private const string IMAGE_DATA = "image_data";	
	
	private const string APP_VERSION = "version";
	
	private const float PING_TIME_OUT = 4f;
	
	/// <summary>
	/// Decides which extra form fields are posted and how an offline attempt or a successful reply
	/// is handled.
	/// </summary>
	private enum CallType { Register, Login, ForgotPassword, UpdateUser, PurchaseBot, UpdateBot, BattleUpdate1, BattleUpdate2, CodeCheck1, CodeCheck2, SubmitToHall, GetUserNames, SaveImage, GetAds, CheckUserName, CASE_AddBotImageData };	
	
	// Localized Resource Ids
	private const string SERVERURL_REGISTER = "ServerURL.Register";
	private const string SERVERURL_LOGIN = "ServerURL.Login";
	private const string SERVERURL_FORGOTPASSWORD = "ServerURL.ForgotPassword";
	private const string SERVERURL_UPDATE_USER = "ServerURL.UpdateUser";
	private const string SERVERURL_PURCHASEBOT = "ServerURL.PurchaseBot";
	private const string SERVERURL_UPDATEBOT = "ServerURL.UpdateBot";
	private const string SERVERURL_BATTLEUPDATE = "ServerURL.BattleUpdate";
	private const string SERVERURL_CHECKCODE = "ServerURL.CheckCode";
	private const string SERVERURL_SUBMITBOT = "ServerURL.SubmitBot";	
	private const string SERVERURL_GETUSERNAMES = "ServerURL.GetUserNames";	
	private const string SERVERURL_STOREBOTIMAGE = "ServerURL.StoreBotImage";	
	/// <summary>
	/// Looked up on every request and prefixed to the endpoint path held in _url.
	/// </summary>
	private const string SERVERURL_BASEURL = "ServerURL.BaseURL";	
	private const string SERVERURL_SAVEBOTIMAGE = "ServerURL.SaveBotImage";	
	private const string SERVERURL_GETADS = "ServerURL.GetAd";	
	private const string SERVERURL_CHECKUSERNAME = "ServerURL.CheckUserName";

	/// <summary>
	/// Set by Cancel and reset when a request starts and when a reply has been handled; while set,
	/// a successful reply is not decoded.
	/// </summary>
	private bool _canceled;
	/// <summary>
	/// Holds the most recent request, so a reply that finishes after a newer request has started
	/// can be recognized and dropped.
	/// </summary>
	private WWW _www;

	/// <summary>
	/// Replaced on every EncryptHash call; the reply is decrypted with the instance created while
	/// the request was being packed.
	/// </summary>
	private EncryptionUtil crypto;
	
	/// <summary>
	/// Serves as a single-request lock: each public request method returns without doing anything
	/// while it is set.
	/// </summary>
	private bool _isBusy;
	public static ServerHandler instance
	{
		get
		{
			return _instance;
		}
	}
	
	/// <summary>
	/// Reads through the stored instance, so at least one ServerHandler must have woken first.
	/// </summary>
	public static bool IsBusy
	{
		get
		{
			return _instance._isBusy;
		}
	}	
	
	private static ServerHandler _instance;
	
	/// <summary>
	/// Written by each public method just before it starts CallServer, which reads it before its
	/// first yield, so a later request cannot change the URL of one already sent.
	/// </summary>
	public string _url = string.Empty;
#endregion	
#region Application Event Handlers
	
	/// <summary>
	/// The first instance to wake becomes the shared one; later copies only log a warning and never
	/// become the shared one.
	/// </summary>
	public void Awake()
	{
		if (_instance == null)
		{
			_instance = this;
		}
		else
		{
			Debug.LogWarning("A copy of ServerHandler already exists.  This instance is not being stored.");
		}
	}
	
	/// <summary>
	/// Waits until DataManager reports ready, then refreshes the connection status only when the
	/// app resumes (pauseState false).
	/// </summary>
	private IEnumerator OnApplicationPause(bool pauseState)
	{
		while( !DataManager.GetIsReady() )
		{
			yield return null;
		}
		if( !pauseState )
		{
			DataManager.UpdateConnectionStatus();
		}	
	}
#endregion
#region Network Operations	

	/// <summary>
	/// On success CallServer stores the name and the returned user id, then chains UpdateUser with
	/// the register action.
	/// </summary>
	public void Register(string username, string password, int age, int question_id, string secret_answer)
	{
		if( _isBusy )
		{
			return;
		}		
		
		_isBusy = true;
		_url = Localization.instance.Get(SERVERURL_REGISTER);

		Hashtable actionHash = new Hashtable();
		actionHash.Add( KEY_USERNAME, username );
		actionHash.Add( KEY_PASSWORD, password );
		actionHash.Add( AGE, age );
		actionHash.Add( KEY_QUESTION_ID, question_id );
		actionHash.Add( ANSWER, secret_answer );
		// Country, language and locale codes come from the device through the locale plugin.
		actionHash.Add( COUNTRY, LocalePlugin.LocaleWrapper.GetCountryCode() );
		actionHash.Add( LANGUAGE, LocalePlugin.LocaleWrapper.GetLanguageCode() );
		actionHash.Add( LOCALE, LocalePlugin.LocaleWrapper.GetLocaleCode() );		
		
		Hashtable[] data = new Hashtable[]{actionHash};
		StartCoroutine(CallServer(data, CallType.Register));
	}
	
	/// <summary>
	/// On success the stored user is updated and UpdateUser is chained with the login action and
	/// the current bot count.
	/// </summary>
	public void Login(string username, string password)
	{
		if( _isBusy )
		{
			return;
		}		

		_isBusy = true;
		_url = Localization.instance.Get(SERVERURL_LOGIN);

		Hashtable actionHash = new Hashtable();
		actionHash.Add( KEY_USERNAME, username );
		actionHash.Add( KEY_PASSWORD, password );
		actionHash.Add( COUNTRY, LocalePlugin.LocaleWrapper.GetCountryCode() );
		actionHash.Add( LANGUAGE, LocalePlugin.LocaleWrapper.GetLanguageCode() );
		actionHash.Add( LOCALE, LocalePlugin.LocaleWrapper.GetLocaleCode() );

		Hashtable[] data = new Hashtable[]{actionHash};
		StartCoroutine(CallServer(data, CallType.Login));
	}
		
	/// <summary>
	/// Both password-recovery steps share one endpoint and CallType; only the STEP value of 1 or 2
	/// tells them apart.
	/// </summary>
	public void ForgotPasswordStep1(string username)
	{
		if( _isBusy )
		{
			return;
		}		
		
		_isBusy = true;
		_url = Localization.instance.Get(SERVERURL_FORGOTPASSWORD);

		Hashtable actionHash = new Hashtable();
		actionHash.Add( STEP, 1 );
		actionHash.Add( KEY_USERNAME, username );

		Hashtable[] data = new Hashtable[]{actionHash};
		StartCoroutine(CallServer(data, CallType.ForgotPassword));
	}
	
	public void ForgotPasswordStep2(int user_id, string username, int question_id, string answer)
	{
		if( _isBusy )
		{
			return;
		}		
		
		_isBusy = true;
		_url = Localization.instance.Get(SERVERURL_FORGOTPASSWORD);

		Hashtable actionHash = new Hashtable();
		actionHash.Add( STEP, 2 );
		actionHash.Add( KEY_USER_ID, user_id );
		actionHash.Add( KEY_USERNAME, username );			
		actionHash.Add( KEY_QUESTION_ID, question_id );
		actionHash.Add( ANSWER, answer );

		Hashtable[] data = new Hashtable[]{actionHash};
		StartCoroutine(CallServer(data, CallType.ForgotPassword));
	}	

	public void GetAds()
	{
		if( _isBusy )
		{
			return;
		}		
		
		_isBusy = true;
		_url = Localization.instance.Get(SERVERURL_GETADS);

		Hashtable actionHash = new Hashtable();		
		actionHash.Add( LOCALE, LocalePlugin.LocaleWrapper.GetLocaleCode() );
		actionHash.Add( COUNTRY, LocalePlugin.LocaleWrapper.GetCountryCode() );
		actionHash.Add( LANGUAGE, LocalePlugin.LocaleWrapper.GetLanguageCode() );

		Hashtable[] data = new Hashtable[]{actionHash};
		StartCoroutine(CallServer(data, CallType.GetAds));
	}

	public void CheckUserName(string username)
	{
		if( _isBusy )
		{
			return;
		}		
		
		_isBusy = true;
		_url = Localization.instance.Get(SERVERURL_CHECKUSERNAME);

		Hashtable actionHash = new Hashtable();
		actionHash.Add( KEY_USERNAME, username );

		Hashtable[] data = new Hashtable[]{actionHash};
		StartCoroutine(CallServer(data, CallType.CheckUserName));
	}
	
	/// <summary>
	/// The second table is the current user from DataManager and is posted as a separate user_data
	/// field.
	/// </summary>
	public void UpdateUser(int user_id, string action)
	{
		if( _isBusy )
		{
			return;
		}		
		
		_isBusy = true;
		_url = Localization.instance.Get(SERVERURL_UPDATE_USER);
		
		Hashtable actionHash = new Hashtable();
		actionHash.Add( KEY_USER_ID, user_id );			
		actionHash.Add( ACTION, action );	
			
		Hashtable userHash = DataManager.User.GetSimpleHashTable();

		Hashtable[] data = new Hashtable[]{actionHash, userHash, };
		StartCoroutine(CallServer(data, CallType.UpdateUser));
	}

	/// <summary>
	/// Same as the two-argument overload but also sends bot_count; the Login chain uses this form.
	/// </summary>
	public void UpdateUser(int user_id, string action, int bot_count )
	{
		if( _isBusy )
		{
			return;
		}		
		
		_isBusy = true;
		_url = Localization.instance.Get(SERVERURL_UPDATE_USER);
		
		Hashtable actionHash = new Hashtable();
		actionHash.Add( KEY_USER_ID, user_id );			
		actionHash.Add( ACTION, action );	
		actionHash.Add( BOT_COUNT, bot_count );
			
		Hashtable userHash = DataManager.User.GetSimpleHashTable();

		Hashtable[] data = new Hashtable[]{actionHash, userHash, };
		StartCoroutine(CallServer(data, CallType.UpdateUser));
	}
	
	/// <summary>
	/// Sends three tables (action, bot, part inventory); when offline, cost and bot_id from the
	/// first table are used to answer locally.
	/// </summary>
	public void PurchaseBot(int user_id, int cost, BotData bot )
	{
		if( _isBusy )
		{
			return;
		}		
		
		_isBusy = true;
		_url = Localization.instance.Get(SERVERURL_PURCHASEBOT);
		
		Hashtable actionHash = new Hashtable();
		actionHash.Add( KEY_USER_ID, user_id );	
		actionHash.Add( KEY_COST, cost );
		actionHash.Add( KEY_BOT_ID, bot.BotId );
				
		Hashtable unitHash = bot.GetSimpleHashTable();
		
		Hashtable inventoryHash = DataManager.User.GetPartInventory();
		
		Hashtable[] data = new Hashtable[]{actionHash, unitHash, inventoryHash };
		StartCoroutine(CallServer(data, CallType.PurchaseBot));		
	}

	/// <summary>
	/// Same packing as PurchaseBot but uses another endpoint and CallType; offline, PurchaseBot
	/// jumps into this case.
	/// </summary>
	public void UpdateBot(int user_id, int cost, BotData bot )
	{
		if( _isBusy )
		{
			return;
		}		
		
		_isBusy = true;
		_url = Localization.instance.Get(SERVERURL_UPDATEBOT);
		
		Hashtable actionHash = new Hashtable();
		actionHash.Add( KEY_USER_ID, user_id );	
		actionHash.Add( KEY_COST, cost );
		actionHash.Add( KEY_BOT_ID, bot.BotId );
				
		Hashtable unitHash = bot.GetSimpleHashTable();
		
		Hashtable inventoryHash = DataManager.User.GetPartInventory();
		
		Hashtable[] data = new Hashtable[]{actionHash, unitHash, inventoryHash };
		StartCoroutine(CallServer(data, CallType.UpdateBot));		
	}
		
	/// <summary>
	/// Reports a finished battle with the mission's bots, the win flag, the reward and the mission
	/// wins, which are posted as mission_data.
	/// </summary>
	public void BattleResultStep1(int user_id, CurrentMission mission, bool win, Hashtable missionWins, int reward )
	{
		if( _isBusy )
		{
			return;
		}		
		
		_isBusy = true;
		_url = Localization.instance.Get(SERVERURL_BATTLEUPDATE);
		
		// The bots are copied to an array so ids and JSON payloads can be filled by index;
		// botIds[i] and botData[i] describe the same bot.
		BotData[] botArray = new BotData[mission.bots.Count];
		mission.bots.CopyTo(botArray);
				
		int length = botArray.Length;
		int[] botIds = new int[length];
		string[] botData = new string[length];
		for( int i=0; i<length; i++ )
		{
			BotData bot = botArray[i];
			botIds[i] = bot.BotId;
			
			botData[i] = bot.EncodeAsJson();			
		}
		
		Hashtable actionHash = new Hashtable();
		actionHash.Add( KEY_USER_ID, user_id );	
		actionHash.Add( KEY_BOT_ID, botIds );		
		actionHash.Add( ACTION, RESULTS );
		// The flag is sent as an integer, 1 for a win and 0 for a loss.
		actionHash.Add( WIN, (win) ? 1 : 0 );
		actionHash.Add( REWARD, reward );
		actionHash.Add( MISSION, mission.missionData.MissionIndex );
		actionHash.Add( LEVEL, mission.battleData.BattleIndex );
		// Sends the coin total the user holds at this moment, not a difference.
		actionHash.Add( KEY_COINS, DataManager.User.GetAvailableCoins() );
		
		Hashtable dataHash = new Hashtable();
		dataHash.Add( KEY_BOT_DATA, botData );
		
		Hashtable[] data = new Hashtable[]{actionHash, missionWins, dataHash };
		StartCoroutine(CallServer(data, CallType.BattleUpdate1));	
	}
	
	/// <summary>
	/// Sends the bots again with the repair action; unlike step 1 there is no mission table.
	/// </summary>
	public void BattleResultStep2(int user_id, CurrentMission mission )
	{
		if( _isBusy )
		{
			return;
		}		
		
		_isBusy = true;
		_url = Localization.instance.Get(SERVERURL_BATTLEUPDATE);
		
		BotData[] botArray = new BotData[mission.bots.Count];
		mission.bots.CopyTo(botArray);
				
		int length = botArray.Length;
		int[] botIds = new int[length];
		string[] botData = new string[length];
		for( int i=0; i<length; i++ )
		{
			BotData bot = botArray[i];
			botIds[i] = bot.BotId;
			
			botData[i] = bot.EncodeAsJson();			
		}
		
		Hashtable actionHash = new Hashtable();
		actionHash.Add( KEY_USER_ID, user_id );	
		actionHash.Add( KEY_BOT_ID, botIds );		
		actionHash.Add( ACTION, REPAIR );
		
		Hashtable dataHash = new Hashtable();
		dataHash.Add( KEY_BOT_DATA, botData );
		
		Hashtable[] data = new Hashtable[]{actionHash, dataHash };
		StartCoroutine(CallServer(data, CallType.BattleUpdate2));	
	}
	
	
	/// <summary>
	/// Code checks use one endpoint for both steps; CodeCheck2 also posts the list of unused parts
	/// as inventory_data.
	/// </summary>
	public void CheckCodeStep1(int user_id, string username, string code )
	{
		if( _isBusy )
		{
			return;
		}		
		
		_isBusy = true;
		_url = Localization.instance.Get(SERVERURL_CHECKCODE);
		
		Hashtable actionHash = new Hashtable();
		actionHash.Add( KEY_USER_ID, user_id );
		actionHash.Add( KEY_USERNAME, username );			
		actionHash.Add( CODE, code );
		actionHash.Add( STEP, 1 );		

		Hashtable[] data = new Hashtable[]{actionHash};
		StartCoroutine(CallServer(data, CallType.CodeCheck1));	
	}
	
	public void CheckCodeStep2(int user_id, string username, string code, ArrayList unusedPartList )
	{
		if( _isBusy )
		{
			return;
		}		
		
		_isBusy = true;
		_url = Localization.instance.Get(SERVERURL_CHECKCODE);
		
		Hashtable actionHash = new Hashtable();
		actionHash.Add( KEY_USER_ID, user_id );
		actionHash.Add( KEY_USERNAME, username );			
		actionHash.Add( CODE, code );
		actionHash.Add( STEP, 2 );		

		Hashtable inventoryHash = new Hashtable();
		inventoryHash.Add( KEY_UNUSED_PARTS, unusedPartList );
		
		Hashtable[] data = new Hashtable[]{actionHash, inventoryHash };
		StartCoroutine(CallServer(data, CallType.CodeCheck2));	
	}
	
	/// <summary>
	/// The caller's table is sent as-is and changed in place by CallServer; the image bytes are
	/// attached as a PNG file.
	/// </summary>
	public void SubmitBotToHall(Hashtable hash, byte[] imageData )
	{
		if( _isBusy )
		{
			return;
		}		
		
		_isBusy = true;
		_url = Localization.instance.Get(SERVERURL_SUBMITBOT);
						
		Hashtable[] data = new Hashtable[]{ hash };
		StartCoroutine(CallServer(data, CallType.SubmitToHall, imageData));		
	}
	
	public void GetUserNameLists( )
	{
		if( _isBusy )
		{
			return;
		}		
		
		_isBusy = true;
		_url = Localization.instance.Get(SERVERURL_GETUSERNAMES);
						
		// An empty table is still needed because CallServer adds the version entry to the first
		// table.
		Hashtable[] data = new Hashtable[]{ new Hashtable() };
		StartCoroutine(CallServer(data, CallType.GetUserNames ));			
	}
	
	/// <summary>
	/// Clears the shared reference only when the shared instance itself is destroyed.
	/// </summary>
	private void OnDestroy()
	{
		if( _instance == this )
		{
			_instance = null;
		}
	}
	
	/// <summary>
	/// On success no event is raised; CallServer opens the stored image's page in a new browser
	/// window instead.
	/// </summary>
	public void SaveImage( int user_id, byte[] imageData )
	{
		if( _isBusy )
		{
			return;
		}		
		
		_isBusy = true;
		_url = Localization.instance.Get(SERVERURL_STOREBOTIMAGE);
		
		Hashtable actionHash = new Hashtable();
		actionHash.Add( KEY_USER_ID, user_id );		
		
		Hashtable[] data = new Hashtable[]{ actionHash };
		StartCoroutine(CallServer(data, CallType.SaveImage, imageData ));			
	}
#endregion
#region Utilities	

	/// <summary>
	/// Clears busy at once so new calls can start, and a reply already in flight is then dropped,
	/// also when a new request has started meanwhile. The next request clears the flag, so a cancel
	/// with nothing pending drops nothing.
	/// </summary>
	public void Cancel()
	{
		_canceled = true;
		_isBusy = false;
	}

	/// <summary>
	/// Turns the table into JSON with MiniJSON and encrypts that text, keeping the new
	/// EncryptionUtil in crypto for decrypting the reply.
	/// </summary>
	private string EncryptHash(Hashtable hash)
	{
		crypto = new EncryptionUtil();
		
		string textToEncrypt = MiniJSON.JsonEncode(hash);
		return crypto.Encrypt(textToEncrypt);
	}

	/// <summary>
	/// UTF-8 bytes to Base64, so the encrypted text can go into a form field.
	/// </summary>
	private string Base64Encode(string source)
	{
		byte[] encbuff = System.Text.Encoding.UTF8.GetBytes(source);
		return System.Convert.ToBase64String(encbuff);
	}

	/// <summary>
	/// Reverses Base64Encode; input that is not valid Base64 makes FromBase64String throw.
	/// </summary>
	private string Base64Decode(string encoded)
	{
		byte[] decbuff = System.Convert.FromBase64String(encoded);
		return System.Text.Encoding.UTF8.GetString(decbuff);
	}

	public void CheckNetworkStatus()
	{
		DataManager.UpdateConnectionStatus();
	}
#endregion	
	/// <summary>
	/// data[0] is always the action table; any other tables and the image are sent only for the
	/// call types listed in the switch below.
	/// </summary>
	private IEnumerator CallServer(Hashtable[] data, CallType callType, byte[] imageData = null )
	{	
		Hashtable hash = data[0];
		// Adds the app version to the caller's table; Hashtable.Add throws if the table already
		// holds that key.
		hash.Add( APP_VERSION, "1.3" );
		
		DataManager.UpdateConnectionStatus();		
		DataManager.ConnectionStatus networkStatus = DataManager.Instance.GetConnectionStatus();
		
		Hashtable resultHash = new Hashtable();
		
		int coins = 0;
		
		// Offline, account, code, listing, ad and hall calls fail with code -1, and data-changing
		// calls succeed locally; SaveImage and CASE_AddBotImageData match no case and raise no
		// event.
		if( networkStatus == DataManager.ConnectionStatus.OFFLINE )
		{
			
		   switch( callType )
		   {
				case CallType.Register:
				case CallType.Login:
				case CallType.ForgotPassword:
				case CallType.CodeCheck1:
				case CallType.CodeCheck2:
				case CallType.GetUserNames:
				case CallType.SubmitToHall:
				case CallType.GetAds:
				case CallType.CheckUserName:
				
					resultHash.Add( KEY_ERROR_CODE, -1 );
					resultHash.Add( KEY_ERROR_MESSAGE, "Action cannot be completed. No longer connected to the server." );
					if( onError != null )
					{
						onError( resultHash );
					}
					
					break;
				// Logs and then runs the UpdateBot case, so both purchases and updates are handled
				// the same way offline.
				case CallType.PurchaseBot:
					print("purchase bot");
					goto case CallType.UpdateBot;
				case CallType.UpdateBot:
					
					print("update bot");
					
					// Marks that local changes were not sent to the server.
					DataManager.Instance.offlineDataExists = true;
					
					if( onSuccess != null )
					{
						// Coins left after paying, e.g. 500 available minus a cost of 120 gives
						// 380.
						coins = DataManager.User.GetAvailableCoins() - (int)data[0][KEY_COST];

						resultHash.Add( KEY_BOT_ID, data[0][KEY_BOT_ID] );
						resultHash.Add( KEY_COINS, coins  );
		
						onSuccess( resultHash );							
					}
					
					break;
				case CallType.UpdateUser:
					
					DataManager.Instance.offlineDataExists = true;
					
					if( onSuccess != null )
					{
		
						// Tells listeners that no fresh user data came from the server.
						resultHash.Add( KEY_UPDATE_USER, false );
		
						onSuccess( resultHash );							
					}
					
					break;				
				case CallType.BattleUpdate1:
				
					DataManager.Instance.offlineDataExists = true;
					
					if( onSuccess != null )
					{
						// The reward is already in the available coins (BattlePageController adds it first).
						coins = DataManager.User.GetAvailableCoins();
					
						resultHash.Add( KEY_COINS, coins );
		
						onSuccess( resultHash );							
					}
					
					break;
				case CallType.BattleUpdate2:

					DataManager.Instance.offlineDataExists = true;
					
					if( onSuccess != null )
					{	
						onSuccess( resultHash );							
					}
				
					break;
		   }
		   
		   // Clears busy and ends the coroutine without sending anything.
		   _isBusy = false;
		   yield break;
		}
		
		WWWForm form = new WWWForm();
	
		// Every table goes through the same chain: JSON, then encryption, then Base64.
		string encryptedOutgoingHash = EncryptHash( data[0] );
		string encodedOutgoingData = Base64Encode(encryptedOutgoingHash);
		
		form.AddField( DATA, encodedOutgoingData );
		
		// Extra tables are placed by index: UpdateUser [1] as user_data; purchase/update [1] bot,
		// [2] inventory; BattleUpdate1 [1] mission, [2] bot; BattleUpdate2 and CodeCheck2 [1].
		switch( callType )
		{
			case CallType.UpdateUser:
				form.AddField( USER_DATA, Base64Encode(EncryptHash(data[1])) );
				break;
			case CallType.PurchaseBot:
			case CallType.UpdateBot:
				form.AddField( KEY_BOT_DATA, Base64Encode(EncryptHash(data[1])) );
				form.AddField( KEY_INVENTORY_DATA, Base64Encode(EncryptHash(data[2])) );
				break;
			case CallType.BattleUpdate1:
				form.AddField( KEY_MISSION_DATA, Base64Encode(EncryptHash(data[1])) );
				form.AddField( KEY_BOT_DATA, Base64Encode(EncryptHash(data[2])) );
				break;
			case CallType.BattleUpdate2:
				form.AddField( KEY_BOT_DATA, Base64Encode(EncryptHash(data[1])) );
				break;
			case CallType.CodeCheck2:
				form.AddField( KEY_INVENTORY_DATA, Base64Encode(EncryptHash( data[1] )) );
				break;
			case CallType.SubmitToHall:
			case CallType.SaveImage:
			case CallType.CASE_AddBotImageData:
				form.AddBinaryData( BOT_IMAGE, imageData, "bot.png", "image/png" );
				break;
		}
		
		
		// Full address is the localized base URL followed by the endpoint path, e.g. base plus the
		// login path.
		string fullUrl = string.Format( "{0}{1}", Localization.instance.Get(SERVERURL_BASEURL), _url );
		WWW www = new WWW(fullUrl, form);
		_www = www;
		// Starting a request clears any earlier cancel, so Cancel only affects a reply that is
		// still pending.
		_canceled = false;
		
		yield return www;
		
		// The reply to a request that a newer one replaced after Cancel is dropped here, so busy
		// and the reply belong to the newer one.
		if( www != _www )
		{
			yield break;
		}
		
		// Busy is cleared before any callback or chained request runs, so Register and Login can
		// start UpdateUser below.
		_isBusy = false;
					
		// Transport failures are reported with code 501 and the WWW error text, and the reply body
		// is not read.
		if( www.error != null )
		{
			Hashtable genericHash = new Hashtable();
			genericHash.Add( KEY_ERROR_CODE, 501 );
			print("error: " + www.error);
			genericHash.Add( KEY_ERROR_MESSAGE, www.error );
			
			if( onError != null )
			{
				onError( genericHash );
			}
			
			yield break;
		}

		if( _canceled == false )
		{
			
			string decodedText = Base64Decode(www.text);
			
			// crypto still holds the instance created while this request was being packed, which
			// has not yielded since.
			string decrypted = crypto.Decrypt(decodedText);
			
			Hashtable outHash = MiniJSON.JsonDecode(decrypted) as Hashtable;	

			if( object.Equals( outHash[RESULT], RESULT_SUCCESS ) )
			{
				int user_id;
				
				switch( callType )
				{
					case CallType.Register:
	
						DataManager.User.UserName = (string)data[0][KEY_USERNAME];
						// The id is formatted to a string and then parsed, so a JSON number or a
						// numeric string both work.
						user_id = int.Parse(string.Format("{0}",outHash[KEY_USER_ID]));
						
						DataManager.User.UserID = user_id;
						
						// Chaining starts a new request whose onSuccess carries the final outcome
						// of registration.
						UpdateUser(user_id, REGISTER);

						break;
					case CallType.Login:

						DataManager.User.UserName = data[0][KEY_USERNAME] as string;
						user_id = int.Parse(string.Format("{0}",outHash[KEY_USER_ID]));
						
						DataManager.User.UserID = user_id;

						UpdateUser(user_id, LOGIN, DataManager.User.GetBotCount() );

						break;
					case CallType.UpdateUser:
						
						// User data is reloaded from the "user" string only when update_user
						// equals the string "true"; onSuccess is raised either way.
						if( outHash[KEY_UPDATE_USER].Equals( "true" ) )
						{
							string user_data = outHash[USER] as string;
							DataManager.User.Init(user_data);
							
							DataManager.User.GetSimpleHashTable();
						}
						
						if( onSuccess != null )
						{						
							onSuccess( outHash );
						}
					
						break;
					case CallType.SaveImage:
					
						string image_id = string.Format("{0}", outHash[KEY_IMAGE_ID]);

						// Builds base URL + save-image path + "?d=" + id, e.g. id 42 gives
						// "...?d=42".
						string url = string.Format( "{2}{0}?d={1}", Localization.instance.Get(SERVERURL_SAVEBOTIMAGE), image_id, Localization.instance.Get(SERVERURL_BASEURL) );
						// Backslashes and single quotes are escaped so the URL stays inside the
						// single-quoted JavaScript string passed to ExternalEval.
						string escapedUrl = url.Replace("\\", "\\\\").Replace("'", "\\'");
						
						Application.ExternalEval(string.Format("window.open('{0}','_blank');", escapedUrl));		
						
						break;
					// Any other call type passes the decoded reply straight to onSuccess.
					default:
						
						if( onSuccess != null )
						{
							onSuccess( outHash );
						}						

						break;
				}
			}
			else
			{
				// The server's reply table, with its own fields, is passed on unchanged.
				if( onError != null )
				{
					onError( outHash );
				}		
			}
		}
		
		// Reset so that a later Cancel applies only to the next pending request.
		_canceled = false;

	}	
}
