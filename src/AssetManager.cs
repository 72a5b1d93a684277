/*
 * Thin wrapper over Unity's Resources folder, reached through a static instance, that clones
 * prefabs and loads text and textures by resource path.
 */
using UnityEngine;

public class AssetManager : MonoBehaviour {
	
	private static AssetManager _instance = null;
	
	public static AssetManager Instance { get { return _instance; } }
	
	void Awake()
	{
		// Only the first instance to wake becomes Instance; later ones are never returned.
		if(_instance == null) {
			_instance = this;	
		}
	}

	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	public GameObject Instantiate(string prefabName)
	{		
		return (GameObject) Instantiate(Resources.Load(prefabName));
	}
	
	public TextAsset LoadText(string textPath)
	{
		return (TextAsset)Resources.Load(textPath);
	}
	
	public Texture2D LoadTexture(string texturePath)
	{
		return Resources.Load(texturePath) as Texture2D;
	}
}
