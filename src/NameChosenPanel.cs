using UnityEngine;
using System.Collections;

public class NameChosenPanel : PanelAbstract
{
    public UILabel	nameLabel;
    
    
    // Use this for initialization
    void Start ()
    {
        // Pull name from the cart
        StartCoroutine(SetName());
    }

    // pull name from bot parts, wait for them to be built into bot first
    IEnumerator SetName()
    {
        float timeOut = 3f;
        float startTime = Time.realtimeSinceStartup;
        while (DataManager.User.GetCurrentBot().Name == null && Time.realtimeSinceStartup - startTime < timeOut)
        {
            yield return null;
        }

        nameLabel.text = DataManager.User.GetCurrentBot().Name;
    }

    // Update is called once per frame
    void Update ()
    {
	
	}
}
