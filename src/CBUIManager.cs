/*
 * Keeps a static reference to the most recently awakened instance, which exposes the CBUI object
 * set in the inspector.
 */
using UnityEngine;

public class CBUIManager : MonoBehaviour {

	private static CBUIManager _instance;
	
	public GameObject CBUI;
	
	void Awake()
	{
		_instance = this;
	}
	
	public static CBUIManager Instance
	{
		get
		{
			return _instance;
		}
	}
	
	void Start () {
		
	}
	
	void Update () {
	
	}
	
}
