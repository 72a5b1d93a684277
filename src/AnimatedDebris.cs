/*
 * Controls one piece of flying debris. On wake it stops its own Animation and gives every entry in
 * debrisItems a random sprite from a fixed list. On start a coroutine leaves one randomly chosen
 * entry active and plays the animation from the beginning. AnimationEnded destroys the object, so
 * each instance plays once.
 */
using UnityEngine;
using System.Collections;

//Debris thrown in from sides of screen
public class AnimatedDebris : MonoBehaviour
{
	public GameObject[] debrisItems;
	
	
	private bool _initialized;
	
	void Awake()
	{
		Animation ani = gameObject.GetComponent<Animation>();
		// Autoplay is turned off and the clip is stopped and rewound, so nothing moves until
		// PlayWhenReady has picked which item to show.
		ani.playAutomatically = false;
		ani.Stop();
		ani.Rewind();
		
		string[] spriteNames = new string[]{
			"Chainsaw",
			"arm0020",
			"barrel",
			"cannon0020",
			"chair",
			"engine0020",
			"fireHydrant",
			"foot0020",
			"foot2_0020",
			"forearm0020",
			"guitar",
			"gun0020",
			"hand0020",
			"hand_2_0020",
			"kettle",
			"leg0020",
			"leg_2_0020",
			"leg_3_0020",
			"leg_4_0020",
			"lowerLeg0020",
			"oildrum",
			"plunger",
			"pot",
			"pot_NoLid",
			"shin0020",
			"shinBone0020",
			"shoulder0020",
			"shoulder_red0020",
			"sink_1",
			"sink_2",
			"skateboard",
			"thigh0020",
			"toaster",
			"toilet",
			"washingMachine",
			"wheel",
			"wing0020",
			"wingSmall0020",
			"wingSmall_2_0020"
		};
		
		//Set random sprite names for each animation
		for(int i =0; i< debrisItems.Length; i++)
		{
			GameObject item = debrisItems[i];
			UISprite itemSprite = item.GetComponent<UISprite>();
			// The int overload of Random.Range excludes its max, so the index runs from 0 to
			// spriteNames.Length - 1; two items can get the same sprite.
			itemSprite.spriteName = spriteNames[Random.Range(0, spriteNames.Length)];
		}
	}
	
	// Use this for initialization
	void Start () 
	{
		_initialized = true;
		StartCoroutine("PlayWhenReady");
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
	
	IEnumerator PlayWhenReady()
	{
		while(!_initialized)
			yield return null;
		
		
		if(debrisItems.Length > 0)
		{
			int debrisItemCount = debrisItems.Length;
			// Example: with 4 items, rndDebrisId is 0 to 3, and only the item at that index stays
			// active.
			int rndDebrisId = Random.Range(0, debrisItemCount);
		
			for(int i=0; i<debrisItemCount; i++)
				debrisItems[i].SetActive(i == rndDebrisId);
				
			
			Animation ani = gameObject.GetComponent<Animation>();
			ani.Rewind();
			ani.Play();
		}
	}
	
	void AnimationEnded()
	{
		// Destroys the whole debris object, children included.
		Destroy(gameObject);
	}
	
}
