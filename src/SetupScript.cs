/*
 * Builds the persistent game managers once and keeps one shared UI error handler. Awake creates
 * the GameManagers object, along with its managers and the UI prefab, only when no root object
 * with that name exists. Start then attaches the stored error handler to the panel of whichever
 * scene is loaded.
 */
using UnityEngine;
using ConstructBots;

public class SetupScript : MonoBehaviour 
{
	public GameObject CBUISetupPrefab;

	public GameObject localizedPrefabListPrefab;
		
	/// <summary>
	/// Static so scenes loaded later, which skip the creation block, still reach the handler
	/// created by the first scene.
	/// </summary>
	private static ConstructBotsUI.ErrorHandler _errorHandler;
	
	private void Start () 
	{
		GameObject panelGo = GameObject.Find("/UI Root (2D)/Camera/Anchor/Panel");
		// Depends on Awake having run in the first scene; the handler is moved to this scene's
		// panel found by its full path.
		_errorHandler.TargetTransform = panelGo.transform;

	}
	
	private void Awake ()
	{
	
		GameObject managersGo = GameObject.Find("/GameManagers");
		
		// The created object is named GameManagers at the root and kept across loads, so this
		// block runs only once.
		if( managersGo == null)
		{
		
			ConnectionDetector.Initialize();
		
			GameObject go = new GameObject("GameManagers");
			go.AddComponent<SceneManager>();
			go.AddComponent<DataManager>();
			go.AddComponent<AssetManager>();
			go.AddComponent<ServerHandler>();
			go.AddComponent<AudioMananger>();
			
			DontDestroyOnLoad(go);
			
			
			GameObject cbuiGo = Instantiate(CBUISetupPrefab) as GameObject;
	
			cbuiGo.transform.parent = this.transform.parent;
			_errorHandler = cbuiGo.GetComponent<ConstructBotsUI.ErrorHandler>();
			
			DontDestroyOnLoad(cbuiGo);
		}
		
	}

}
