/*
 * Builds a bot's visible parts on named sockets and keeps the record of what it wears. Awake
 * indexes the serialized sockets by id. Start waits in a coroutine until the data manager is ready
 * and InitWithBot has supplied a bot, then InitBot fills the inventory from the user's unused
 * parts and attaches each part of the bot. Every worn part is stored per socket id as a pair of
 * its data and game object, and adds and clears push the flattened list back into the bot data.
 * Destroyed parts leave missing-part icons whose sockets are later refilled with random junk
 * parts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// This data holder contains references to the sockets that bot can have.
// It is used by BotPartManager to define the bot and its sockets.
[System.Serializable]
public class Sockets
{
	public Socket back;
	public Socket chest;
	public Socket foot_l;
	public Socket foot_r;
	public Socket forearm_L1;
	public Socket forearm_L2;
	public Socket forearm_R1;
	public Socket forearm_R2;
	public Socket head;
	public Socket hand_L;
	public Socket lowerleg_L1;
	public Socket lowerleg_L2;
	public Socket lowerleg_R1;
	public Socket lowerleg_R2;
	public Socket hand_R;
	public Socket shoulder_L;
	public Socket shoulder_R;
	public Socket upperarm_L1;
	public Socket upperarm_L2;
	public Socket upperarm_R1;
	public Socket upperarm_R2;
	public Socket upperleg_L1;
	public Socket upperleg_L2;
	public Socket upperleg_R1;
	public Socket upperleg_R2;
}

// This class is responsible for the organizing bot parts.
// It works in tandem with the BotData xml and the sockets defined in Bot.prefab.
public class BotPartManager : MonoBehaviour
{

	// Events
	
	public enum BotPartManagerEvents
	{
		BotBuildComplete
	}
	
	/// <summary>
	/// Listeners get the bot data together with the event; BotBuildComplete is raised at the end of
	/// each InitBot.
	/// </summary>
	public delegate void BotPartManagerHandler( BotData data, BotPartManagerEvents bpmEvent );
	public event BotPartManagerHandler BotPartManagerEvent;
	
	// End Events
	
	List<Socket> _requiredSockets;
	
	// _requiredSockets must always exist in _partsWornTable as an ArrayList or the bot is not ready for battle.
	Hashtable _partsWornTable = new Hashtable();
	
	// The hashtable of sockets defining this bot.
	Hashtable _socketTable = new Hashtable();
	
	/// <summary>
	/// Assigned in the inspector; Awake reads every field, so each socket must be set before Awake
	/// runs.
	/// </summary>
	public Sockets sockets;
	
	/// <summary>
	/// Prefabs that ShowFaction places into every LogoSocket-tagged object, one per faction.
	/// </summary>
	public GameObject decepticonLogo;
	public GameObject autobotLogo;
	
	// Bot data
	private BotData _bot;
	
	/// <summary>
	/// False until the first InitBot finishes; InitWithBot uses it to tell a first build from a
	/// rebuild that must clear the old parts.
	/// </summary>
	private bool _isInitialized;
	
	/// <summary>
	/// Set false when a rebuild starts and true again by ClearAllParts; CheckIfPartsCleared waits
	/// on it.
	/// </summary>
	private bool _partsCleared;
	
	/// <summary>
	/// Parts the player owns but does not wear; replaced in InitBot, then edited through
	/// MoveToInventory and RemoveFromInventory.
	/// </summary>
	private List<PartData> _partInventory;
	/// <summary>
	/// Sockets currently showing a missing-part icon, in the order they were marked; AddJunkParts
	/// refills them and empties the list.
	/// </summary>
	private List<Socket> _socketsFromDestroyedParts = new List<Socket>();
	
	void Awake()
	{		
		// Each StoreSocket call below indexes one socket by id and also lists it here when it is
		// required.
		_requiredSockets = new List<Socket>();
		
		// store off the sockets that this bot can have.
		StoreSocket(sockets.back);
		StoreSocket(sockets.chest);
		StoreSocket(sockets.foot_l);
		StoreSocket(sockets.foot_r);
		StoreSocket(sockets.forearm_L1);
		StoreSocket(sockets.forearm_L2);
		StoreSocket(sockets.forearm_R1);
		StoreSocket(sockets.forearm_R2);
		StoreSocket(sockets.head);
		StoreSocket(sockets.hand_L);
		StoreSocket(sockets.lowerleg_L1);
		StoreSocket(sockets.lowerleg_L2);
		StoreSocket(sockets.lowerleg_R1);
		StoreSocket(sockets.lowerleg_R2);
		StoreSocket(sockets.hand_R);
		StoreSocket(sockets.shoulder_L);
		StoreSocket(sockets.shoulder_R);
		StoreSocket(sockets.upperarm_L1);
		StoreSocket(sockets.upperarm_L2);
		StoreSocket(sockets.upperarm_R1);
		StoreSocket(sockets.upperarm_R2);
		StoreSocket(sockets.upperleg_L1);
		StoreSocket(sockets.upperleg_L2);
		StoreSocket(sockets.upperleg_R1);
		StoreSocket(sockets.upperleg_R2);
	}
	
	void Start()
	{
		// CheckIsReady polls once per frame until DataManager is ready and a bot exists, so
		// InitWithBot may be called before or after Start.
		_isInitialized = false;
		_partsCleared = true;
		StartCoroutine("CheckIsReady");
	}
	
	/// <summary>
	/// On the first call this only stores the bot and the waiting CheckIsReady builds it; on later
	/// calls the current parts are torn down without writing to the bot data, then the bot is
	/// rebuilt.
	/// </summary>
	public void InitWithBot( BotData bot)
	{
		_bot = bot;	
		
		// Need to clear all parts before running initBot
		if( _isInitialized )
		{
			_partsCleared = false;
			ClearAllParts(false);
			// ClearAllParts has already set _partsCleared to true, so the coroutine's loop ends on
			// its first check and InitBot runs within this call.
			StartCoroutine("CheckIfPartsCleared");
		}
	}

	IEnumerator CheckIfPartsCleared()
	{
		while(!_partsCleared)
		{
			yield return null;
		}
		
		InitBot();
	}
	
	IEnumerator CheckIsReady() 
	{		
		while( !DataManager.GetIsReady() ||
			   null == _bot )
		{
			yield return null;
		}
			
		InitBot();
	}

	public List<PartData> partInventory
	{
		get { return _partInventory; }
	}
	
	/// <summary>
	/// Needs _bot set and user data loaded. The inventory is rebuilt from scratch on each run, and
	/// parts are attached in the order GetParts returns them.
	/// </summary>
	void InitBot()
	{
		PartData[] parts = _bot.GetParts();
		PartData[] unusedParts = DataManager.User.GetUnusedParts();
		
		_partInventory = new List<PartData>();
		
		foreach ( PartData u in unusedParts )
		{
			_partInventory.Add(u);
		}
		
		foreach( PartData p in parts )
		{
			AddPart( p );
		}
		
		_isInitialized = true;
		
		// Raised only after _isInitialized is set, so a handler that calls InitWithBot takes the
		// rebuild path.
		if(BotPartManagerEvent != null)
		{
			BotPartManagerEvent( _bot, BotPartManager.BotPartManagerEvents.BotBuildComplete );
		}
	}
	
	void StoreSocket(Socket socket)
	{
		_socketTable[socket.id] = socket;
		if(socket.isRequired)
		{
			_requiredSockets.Add(socket);
		}
	}

	/// <summary>
	/// Sockets that are not required are ignored; with no required sockets the result is true.
	/// </summary>
	public bool GetAllRequiredSocketsFull()
	{
		foreach(Socket socket in _requiredSockets)
		{
			if(!socket.SocketFilled)
			{
				return false;
			}
		}
		
		return true;
	}
	
	/// <summary>
	/// An unknown id gives null, since the cast turns a missing entry into null.
	/// </summary>
	public Socket GetSocket( string socket_id )
	{
		return _socketTable[socket_id] as Socket;
	}
	
	/// <summary>
	/// Adds the same instance with no duplicate check, so moving a part twice lists it twice.
	/// </summary>
	public void MoveToInventory( PartData part )
	{
		// don't move back to inv if part is starting part
		// do move to inventory if you buy starting part back
		if(part.price > 0)
		{
			_partInventory.Add(part);
		}
	}
	
	/// <summary>
	/// Matches by id rather than by reference and removes only the first match; an id not in the
	/// inventory changes nothing.
	/// </summary>
	public void RemoveFromInventory( PartData part )
	{
		PartData runningPart = null;	
		foreach( PartData p in _partInventory )
		{
			if( p.id == part.id )
			{
				runningPart = p;
				break;
			}
		}
		
		if( runningPart != null )
		{
			_partInventory.Remove( runningPart );
		}
	}
	
	/// <summary>
	/// Returns a fresh BotData whose part list is newly built from the worn table, with the stored
	/// bot's name, faction, wins, losses and id copied over.
	/// </summary>
	public BotData GetBotData()
	{
		BotData botData = new BotData();
		botData.InitParts( GetAttachedParts() );
		botData.SetName( _bot.Name );
		botData.SetFaction( _bot.Faction );
		botData.Wins = _bot.Wins;
		botData.Losses = _bot.Losses;
		botData.BotId = _bot.BotId;
		
		
		return botData;
	}
	
	/// <summary>
	/// Reports the flag of the first inventory entry with the same id; a part missing from the
	/// inventory counts as not new.
	/// </summary>
	public bool GetPartIsNew( PartData part )
	{
		foreach( PartData p in _partInventory )
		{
			if( p.id == part.id )
			{
				return p.isNew;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Only inventory entries count, so a worn part with no inventory copy is reported as
	/// unavailable.
	/// </summary>
	public bool GetPartAvailable( PartData part )
	{
		foreach( PartData p in _partInventory )
		{
			if( p.id == part.id )
			{
				return true;
			}
		}
		return false;
	}

	public void ClearParts( string socketID, bool updateBotData = true )
	{
		// So the null check, is because the ClearParts while Initializing,
		// will go through all of the sockets, even if they haven't had any
		// AddPartToWorn() happen yet.  it made more sense to structure it
		// this way, as opposed to initilizing _partsWornTable with all the
		// socket id's in there from the beginnning.
		if( null == _partsWornTable[socketID] )
		{
			// A socket with no worn part is still emptied of its child objects.
			Socket socket = _socketTable[socketID] as Socket;
			socket.DestroyChildren();
			return;
		}
		
		System.Collections.ArrayList aT = (System.Collections.ArrayList)_partsWornTable[socketID];
		
		// Each entry holds the part data at index 0 and its game object at index 1; all parts on
		// the socket are destroyed together, with one tracking call per part.
		foreach(System.Collections.ArrayList partArray in aT)
		{
			GameObject.DestroyImmediate((GameObject)partArray[1]);
			// Removing the key inside the loop is harmless because the loop walks the socket's own
			// list, not the table; repeats after the first change nothing.
			_partsWornTable.Remove(socketID);
			
			PartData pD = (PartData)partArray[0];
			
			TrackingUtilWrapper.trackInteraction(
				TrackingUtilWrapper.LINKID_PART_REMOVE,
				TrackingUtilWrapper.SECTION_BOT_GALLERY,
				pD.id,
				string.Empty);
		}
			
		if( updateBotData )
		{
			UpdateBotData();
		}
	}
	
	/// <summary>
	/// With updateBotData false, as in a rebuild, the bot data keeps its old part list; with true
	/// it is rewritten once per socket.
	/// </summary>
	public void ClearAllParts( bool updateBotData = true )
	{
		// Deleting all of the objects from the table and removing them from the socket
		foreach( DictionaryEntry dE in _socketTable )
		{
			Socket socket = dE.Value as Socket;
			ClearParts( socket.id, updateBotData );
		}
		
		_partsCleared = true;
	}
	
	/// <summary>
	/// True only when both the id and the socket id match a worn part, so the same part on a
	/// different socket gives false.
	/// </summary>
	public bool GetIsPartAttached( PartData part )
	{
		List<PartData> attachedParts = GetAttachedParts();
		
		foreach( PartData p in attachedParts )
		{
			if( p.socketId == part.socketId &&
			    p.id == part.id )
			{
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Flattens the worn table into a new list; the order follows the hash table, not the order in
	/// which parts were added.
	/// </summary>
	public List<PartData> GetAttachedParts()
	{
		List<PartData> attachedParts = new List<PartData>();
		
		foreach( DictionaryEntry socket in _partsWornTable )
		{
			System.Collections.ArrayList array = (System.Collections.ArrayList)socket.Value;
			
			foreach(System.Collections.ArrayList partArray in array)
			{
				PartData part = (PartData)partArray[0];
				attachedParts.Add( part );
			}
		}
		
		return attachedParts;
	}
	
	/// <summary>
	/// Filters on each part's own socket id, so a part stored with a null socket id matches no id.
	/// </summary>
	public List<PartData> GetAttachedParts( string socketID )
	{
		List<PartData> allAttachedParts = GetAttachedParts();
		List<PartData> socketParts = new List<PartData>();
		
		foreach( PartData part in allAttachedParts )
		{
			if( part.socketId == socketID )
			{
				socketParts.Add( part );
			}
		}
		
		return socketParts;
	}
	
	/// <summary>
	/// Does nothing for an Unknown faction, so existing logos are neither cleared nor replaced.
	/// </summary>
	public void ShowFaction()
	{
		if( _bot.Faction != BotData.Factions.Unknown )
		{
			ShowFaction( _bot.Faction );
		}
	}
	
	public void ShowFaction( BotData.Factions faction )
	{
		// Searches the whole scene by tag, so every object with that tag gets a logo, and nothing
		// changes when none exist.
		GameObject[] factionSockets = GameObject.FindGameObjectsWithTag("LogoSocket");
		
		if( null == factionSockets ||
		    factionSockets.Length == 0 )
		{
			return;
		}
		GameObject logoPrefab = null;
		switch( faction )
		{
		case BotData.Factions.Autobot:
			logoPrefab = autobotLogo;
			break;
		case BotData.Factions.Decepticon:
			logoPrefab = decepticonLogo;
			break;
		default:
			Debug.Log("ShowFaction: no useful faction data stored for this bot.  data: "+ _bot.Faction);
			return; //error
		}
		
		foreach(GameObject factionSocket in factionSockets)
		{
			Transform socket = factionSocket.transform;
			ClearChildren(socket);
			AddLogo(logoPrefab, socket);
		}
	}
	
	void ClearChildren(Transform parent)
	{
		// Each child is unparented before Destroy because Destroy takes effect only at the end of
		// the frame; without the detach childCount would never drop and the loop would not end.
		while( parent.transform.childCount > 0 )
		{
			Transform child = parent.transform.GetChild(0);
			child.parent = null;
			GameObject.Destroy(child.gameObject);
		}
	}
	
	void AddLogo(GameObject logo, Transform socket)
	{
		// The prefab's local position, rotation and scale are read before parenting and written
		// back after, because assigning a parent keeps the world transform and would change the
		// local values; the logo thus sits relative to the socket exactly as in the prefab.
		GameObject logoObj = (GameObject)GameObject.Instantiate( logo );
		Vector3 originalLoc = logoObj.transform.localPosition;
		Vector3 originalScale = logoObj.transform.localScale;
		Quaternion originalRot = logoObj.transform.localRotation;
		logoObj.transform.parent = socket;
		logoObj.transform.localRotation = originalRot;
		logoObj.transform.localPosition = originalLoc;
		logoObj.transform.localScale = originalScale;
	}
	
	/// <summary>
	/// Builds a part under the given parent without touching any socket or the worn table. A part
	/// with a prefab path becomes one instance; one without becomes an empty object holding its
	/// child parts. Stored location and rotation override the defaults, and the result is placed on
	/// layer 8.
	/// </summary>
	public static GameObject BuildPart( PartData part, Transform parent )
	{
		Color partColor;
		if( part.prefabPath != string.Empty )
		{
			partColor = part.GetColor();
			GameObject partObj = AddPart( partColor, part );
			
			// With no stored loc the object's own local position is kept; otherwise, for example,
			// loc (0, 1.5, 0) places the part 1.5 units along the parent's local y axis.
			Vector3 partLoc = (null == part || part.loc == null)? 
				partObj.transform.localPosition: 
				new Vector3( part.GetLocX(), part.GetLocY(), part.GetLocZ() );
			
			Quaternion partRot = (null == part || part.rot == null)? 
				partObj.transform.localRotation: 
				Quaternion.Euler( part.GetRotX(), part.GetRotY(), part.GetRotZ() );
			
			// Scale is captured before parenting and restored after, because parenting would
			// change the local scale to keep the world scale.
			Vector3 partScale = partObj.transform.localScale;
			
			partObj.transform.parent = parent;
			partObj.transform.localPosition = partLoc;
			partObj.transform.localRotation = partRot;
			partObj.transform.localScale = partScale;
			partObj.layer = 8;
			return partObj;
		}
		
		GameObject emptyObj = new GameObject();
		PartData[] partsOnPart = part.GetChildren();
		foreach( PartData child in partsOnPart )
		{
			// A colorable child takes the parent part's color into its own data; the color used
			// below is then read back from the child in either case.
			if( child.IsColorable() )
			{
				partColor = part.GetColor();
				child.SetColor( partColor );
			}
			else
			{
				partColor = child.GetColor();
			}

			partColor = child.GetColor();
			AddPart( emptyObj.transform, partColor, child );
		}
		
		Vector3 emptLoc = (null == part || part.loc == null)? 
				emptyObj.transform.localPosition: 
				new Vector3( part.GetLocX(), part.GetLocY(), part.GetLocZ() );
			
		Quaternion emptRot = (null == part || part.rot == null)? 
				emptyObj.transform.localRotation: 
				Quaternion.Euler( part.GetRotX(), part.GetRotY(), part.GetRotZ() );
		
		emptyObj.transform.parent = parent;
		emptyObj.transform.localPosition = emptLoc;
		emptyObj.transform.localRotation = emptRot;
		emptyObj.layer = 8;
		// Only direct children of the container are set to layer 8; the loop does not reach deeper
		// objects.
		for(int i = 0; i < emptyObj.transform.childCount; i++)
		{
			emptyObj.transform.GetChild(i).gameObject.layer = 8;
		}	
		return emptyObj;
	}

	/// <summary>
	/// Attaches one part to its socket and records it as worn, which also rewrites the bot data. A
	/// part with a prefab is a single instance; otherwise an empty object on the socket holds each
	/// child part.
	/// </summary>
	public void AddPart( PartData part )
	{
		Color partColor;
		// A part with a null socketId is instantiated without being attached to any socket, and is
		// worn under the empty socket id, as it is saved.
		bool hasSocketID = (null == part.socketId)? false : true;
		
		// An id with no matching socket also yields null, and the part is then built unattached
		// yet recorded under that id.
		Socket partSocket = hasSocketID ? GetSocket( part.socketId ) : null;
		
		if( part.prefabPath != string.Empty )
		{
			partColor = part.GetColor();
			
			GameObject partObj = AddPart( partSocket, partColor, part );
			
			// This branch returns before the chest check below, so a chest part with its own
			// prefab does not refresh the faction logo.
			AddPartToWorn( hasSocketID ? part.socketId : string.Empty, part, partObj );
			
			return;
		}

		// GENERATING PARTS ON PARTS
		// building a part on a part on a part
		GameObject emptyObj = AddEmptyPart( partSocket, part );

		PartData[] partsOnPart = part.GetChildren();
		foreach( PartData child in partsOnPart )
		{
			if( child.IsColorable() )
			{
				partColor = part.GetColor();
				child.SetColor( partColor );
			}
			else
			{
				partColor = child.GetColor();
			}

			partColor = child.GetColor();
			AddPart( emptyObj.transform, partColor, child );
		}
		
		// The container is what gets recorded, so clearing the socket destroys it together with
		// all child parts.
		AddPartToWorn( hasSocketID ? part.socketId : string.Empty, part, emptyObj );
		
		if( part.socketType == Socket.GetSocketName(Socket.SocketTypes.Chest) )
		{
			ShowFaction();
		}
	}
	
	/*
	 * Goal is to start randomly generating appropriate junk from broken parts.
	 */
	public void AddJunkParts()
	{		
		foreach( Socket socketPart in _socketsFromDestroyedParts )
		{
			XMLNodeList junkParts  = DataManager.Instance.GetJunkPartsForSocket( socketPart );
			
			if( 0 == junkParts.Count )
			{
				// Security Check
				continue;
			}
			
			// Random.Range with int bounds excludes the maximum, so with 3 junk nodes the index is
			// 0, 1 or 2.
			XMLNode junkPart = (XMLNode)junkParts[ Random.Range(0, junkParts.Count) ];
			
			// Clear out the old part indicator.
			socketPart.DestroyChildren();
						
			PartData actualPart = new PartData(junkPart, socketPart.id);
			
			// Add the fully functional junk part
			AddPart( actualPart );
		}
		_socketsFromDestroyedParts.Clear();
		// AddPart already rewrote the bot data for each junk part; this call also covers the case
		// where no socket received one.
		UpdateBotData();
	}
	
	/// <summary>
	/// True while missing-part icons are waiting to be replaced with junk.
	/// </summary>
	public bool ReadyForJunkParts()
	{
		return ( null != _socketsFromDestroyedParts &&
		        _socketsFromDestroyedParts.Count > 0 );
	}
	
	/// <summary>
	/// Each worn part with health at or below 0 is removed from the bot data, its socket cleared
	/// and an icon shown; the returned array lists those sockets and can later be passed to the
	/// overload below to show the same icons again.
	/// </summary>
	public Socket[] ShowMissingPartIcons( Transform missingPartPrefab )
	{	
		_socketsFromDestroyedParts.Clear();
		// GetAttachedParts returns a separate list, which lets ClearParts edit the worn table
		// during this loop.
		List<PartData>attachedParts = GetAttachedParts();
		Socket socket;
		foreach( PartData part in attachedParts )
		{
			if( part.Health <= 0 )
			{
				// So its currently being removed from the bot when the bots armor
				// falls below zero.  The PartData still is useful if they want
				// to save it to the rack/garage, or CBUI, but its non functional
				// and should be regarded as Junk.
				_bot.RemovePart( part );
				// ClearParts removes every part on that socket, so two broken parts sharing a
				// socket mark it twice.
				ClearParts( part.socketId );
				
				socket = GetSocket( part.socketId );
				
				ShowMissingPartIcons( missingPartPrefab, socket );
			}
		}
		
		Socket[] damagedPartSockets = new Socket[_socketsFromDestroyedParts.Count];
		_socketsFromDestroyedParts.CopyTo( damagedPartSockets );
		
		return damagedPartSockets;
	}
	
	public void ShowMissingPartIcons( Transform missingPartPrefab, Socket[] sockets )
	{
		// Replaces the current list with exactly the given sockets, such as those returned earlier
		// by the overload above.
		_socketsFromDestroyedParts.Clear();
		foreach( Socket socket in sockets )
		{
			ShowMissingPartIcons( missingPartPrefab, socket );
		}
	}
	
	void ShowMissingPartIcons( Transform missingPartPrefab, Socket socket )
	{	
		socket.AddMissingPartInidicator( missingPartPrefab );
		_socketsFromDestroyedParts.Add( socket );
	}
	
	//add an unparented part
	private static GameObject AddPart( Color partColor, PartData partData )
	{
		// The instance is tinted only when its root has a renderer and the part data allows color.
		GameObject part = AssetManager.Instance.Instantiate( partData.prefabPath );
		
		if( null != part.transform.renderer &&
		    partData.IsColorable()	)
		{
			part.transform.renderer.material.color = partColor;
		}
		
		return part;
	}

	//add and instantiate of a part...some properties can be overrided
	//example, say we have stored "Part A", but the player selects a gold version, or
	//selects shiny red.
	private static GameObject AddPart( Socket socket, Color partColor, PartData partData )
	{
		GameObject part = AssetManager.Instance.Instantiate( partData.prefabPath );
		
		if( null != part.transform.renderer &&
		    partData.IsColorable()	)
		{
			part.transform.renderer.material.color = partColor;
		}
		
		// With a null socket the instance is left unattached.
		if( null != socket )
		{
			socket.AddPart( part.transform, Socket.GetSocketType(partData.socketType), partData );
		}
		
		return part;
	}
	
	private static GameObject AddPart( Transform partParent, Color partColor, PartData partData )
	{
		GameObject part = AssetManager.Instance.Instantiate( partData.prefabPath );
		
		if( null != part.transform.renderer &&
		    partData.IsColorable()	)
		{
			part.transform.renderer.material.color = partColor;
		}
		
		// Stored loc and rot are read as three-element arrays in x, y, z order; when absent, the
		// prefab's local values are kept.
		Vector3 partLoc = (partData.loc == null)? 
			part.transform.localPosition: 
			new Vector3(partData.loc[0],partData.loc[1],partData.loc[2]);
		
		Quaternion partRot = (partData.rot == null)? 
			part.transform.localRotation: 
			Quaternion.Euler(partData.rot[0],partData.rot[1],partData.rot[2]);
		
		Vector3 partScale = part.transform.localScale;
		
		part.transform.parent = partParent;
		part.transform.localPosition = partLoc;
		part.transform.localRotation = partRot;
		part.transform.localScale = partScale;
		
		return part;
	}
	
	private static GameObject AddEmptyPart( Socket socket, PartData partData )
	{
		GameObject part = new GameObject();
		if( null != socket )
		{
			socket.AddPart( part.transform, Socket.GetSocketType(partData.socketType), partData );
		}
		// Set after the socket has placed the object, so any scale the socket applied is replaced
		// by 1.
		part.transform.localScale = Vector3.one; // never want anything but scale of 1
		return part;
	}

	private void AddPartToWorn( string socketID, PartData part, GameObject go )
	{
		// Each record is a two-element list, part data at 0 and game object at 1, the layout that
		// ClearParts, GetAttachedParts and UpdateBotData read back.
		System.Collections.ArrayList partArray = new System.Collections.ArrayList();
		
		partArray.Add(part);
		partArray.Add(go);
		
		if(null == _partsWornTable[socketID])
		{
			_partsWornTable[socketID] = new System.Collections.ArrayList();
		}
		
		System.Collections.ArrayList aT = (System.Collections.ArrayList)_partsWornTable[socketID];
		aT.Add(partArray);
		
		// Runs on every add, so building a bot of n parts rewrites the bot data n times.
		UpdateBotData();
	}
	
	private void UpdateBotData()
	{
		List<PartData> attachedParts = new List<PartData>();
	
		foreach( DictionaryEntry socket in _partsWornTable )
		{
			System.Collections.ArrayList array = (System.Collections.ArrayList)socket.Value;
			
			foreach(System.Collections.ArrayList partArray in array)
			{
				PartData part = (PartData)partArray[0];
				attachedParts.Add( part );
			}
		}
		
		// Replaces the bot's part list with what is worn now; inventory parts are not included.
		_bot.InitParts( attachedParts );
	}
	
	private void OnDestroy()
	{
	}
}
