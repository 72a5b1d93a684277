/*
 * Shows a camera texture on this object's material, activating the object first if it is inactive.
 */
using UnityEngine;
public class ScanDisplay : MonoBehaviour {
    
	void Start () {
	
	}
	
	void Update () {
	
	}
    
    public void UpdateTexture(Texture2D camTexture){
        if(!gameObject.activeSelf){
            gameObject.SetActive(true);
        }
        
        gameObject.renderer.material.mainTexture = camTexture;
        
    }
}
