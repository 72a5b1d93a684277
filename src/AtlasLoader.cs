/*
 * Points the UIAtlas on this GameObject at a replacement atlas loaded from Resources, chosen by
 * Definition and AtlasName.
 */
using UnityEngine;

public class AtlasLoader : MonoBehaviour {


	public enum Def
	{
		SD,
		HD
	}

	private const string _SDBasePath = "Atlases/SD/";
	private const string _HDBasePath = "Atlases/HD/";
	
	private UIAtlas _atlasRef;

	public string AtlasName;
	public AtlasLoader.Def Definition;



	// Use this for initialization
	void Start () {
		_atlasRef = gameObject.GetComponent<UIAtlas>();
		if(AtlasName != null)
		{
			UpdateAtlas();
		}
	}
	
	public void UpdateAtlas(){
		// Definition HD with AtlasName Menu gives Atlases/HD/Menu; any Definition other than SD
		// picks the HD folder.
		string path = string.Format("{0}{1}",
			                            (Definition == Def.SD) ? _SDBasePath : _HDBasePath,
		                            		AtlasName);
		_atlasRef.replacement = (UIAtlas)Resources.Load(path, typeof(UIAtlas));
	}

}
