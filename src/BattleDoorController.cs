/*
 * Drives the battle door's Animation through three named clips: an intro countdown, a close and an
 * open. It reports each one finishing through DoorStateChangeEvent. Each On...Complete method
 * raises the event with the matching DoorState. With no subscriber it logs an error and returns
 * instead of invoking a null delegate. Start plays the intro clip at once.
 */
using UnityEngine;

public class BattleDoorController : MonoBehaviour
{
    private const string INTRO = "3,2,1,Go";
    private const string DOOR_CLOSE = "DoorClosed";
    private const string DOOR_OPEN = "DoorOpen";
   
    private Animation doorAnimation;
   
	// Use this for initialization
	void Start ()
    {
        doorAnimation = gameObject.GetComponent<Animation>();
        playIntro();
	}

    void Awake()
    {
    }

	// Update is called once per frame
	void Update ()
    {
	
	}

    void OnDestroy()
    {
    }

    public void playIntro()
    {
        doorAnimation.Play(INTRO);
    }

    public void playDoorClose()
    {
        doorAnimation.Play(DOOR_CLOSE);
    }
    
    /// <summary>
    /// A positive delay schedules openDoor through Invoke by method name, so renaming openDoor
    /// breaks only the delayed path. A delay of zero or less opens the door at once.
    /// </summary>
    public void playDoorOpen(float delay = 0.0f)
    {
        if (delay > 0.0f)
            Invoke("openDoor", delay);
        else
            openDoor();
    }

    private void openDoor()
    {
        doorAnimation.Play(DOOR_OPEN);
    }
    
    public void PlayWinLoseAudio()
    {
    }
    
    public void OnIntroComplete()
    {
        if(DoorStateChangeEvent == null)
        {
            Debug.LogError("Door State Change Event is null at Intro Complete");
            return;
        }
        
        DoorStateChangeEvent(this, DoorState.IntroComplete);
    }

    public void OnDoorCloseComplete()
    {
        if (DoorStateChangeEvent == null)
        {
            Debug.LogError("Door State Change Event is null at Door Close Complete");
            return;
        }

        DoorStateChangeEvent(this, DoorState.DoorCloseComplete);
    }
    
    public void OnDoorOpenComplete()
    {
        if (DoorStateChangeEvent == null)
        {
            Debug.LogError("Door State Change Event is null at Door Open Complete");
            return;
        }

        DoorStateChangeEvent(this, DoorState.DoorOpenComplete);
    }

    public enum DoorState
    {
        IntroComplete,
        DoorOpenComplete,
        DoorCloseComplete
    }
    
    public delegate void DoorHandler(object source, DoorState state);
    public event DoorHandler DoorStateChangeEvent;
}
