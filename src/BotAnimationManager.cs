/*
 * Plays a bot's animations through an Animator, switching to a legacy Animation for the transform
 * clip. PlayNext takes either a body-part pose or a general animation type and only stores the
 * category, index and build flag, which Update writes to the Animator parameters every frame.
 * Update also resets the category once a transition starts, hides and then shows all hot spots
 * around a pose, and plays any animation queued to follow the transform clip. A static Instance is
 * set in Awake and cleared in OnDestroy.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// PlayNext(PoseType) indexes the matching array with the random pose index, so each array needs at
/// least as many clips as that part's pose limit (5, 5, 7, 6).
/// </summary>
[System.Serializable]
public class AudioReferences
{
	public AudioClip[] _head;
	public AudioClip[] _arms;
	public AudioClip[] _body;
	public AudioClip[] _legs;
}

public class BotAnimationManager : MonoBehaviour
{	
	public enum AnimationType
	{
		idle,
		pose,
		dance,
		fight,
		transform,
		none = 100
	}
	
	/// <summary>
	/// Starting at 1 lets each value serve directly as the Animator category for build poses.
	/// </summary>
	public enum PoseType
	{
		head = 1,
		arms,
		body,
		legs,
	}
	
	public Animator botAnimator;
	public Animation transformAnimation;
	
	public AudioReferences audioRefs;
	
	private bool _isTransformed;
	
	private bool _animIsBuildAnimation;
	private int _animCategory;
	private int _animIndex;
	
	private AnimationState _transformAnimationState;
	
	/// <summary>
	/// Type to play once the transform clip stops; none means nothing is queued.
	/// </summary>
	private AnimationType _playAfterTransformation;	
	
	
	 private Hashtable _animationLimitsTable;
	 
	private Hashtable _poseLimitsTable;
	
	private static BotAnimationManager _instance;
	
	public static BotAnimationManager Instance
	{
		get
		{	
			return _instance;
		}		
	}
	
	void OnDestroy()
	{
		_instance = null;
	}
	
	// Use this for initialization
	void Start () 
	{		
		_transformAnimationState = transformAnimation["Hips_Transform"];
		_playAfterTransformation = AnimationType.idle;
		
		botAnimator.enabled = true;
		transformAnimation.enabled = false;
		
		// Full state-path hashes; PlayNext(AnimationType) compares the current state with these
		// and ignores a new request while any of them is playing.
		_animationHashes = new int[]
		{	
			// idle
			Animator.StringToHash("Base Layer.Pose_1"),
			// pose
			Animator.StringToHash("Base Layer.Pose_2"),
			// dance
			Animator.StringToHash("Base Layer.Dance_1"),
			Animator.StringToHash("Base Layer.Dance_2"),
			Animator.StringToHash("Base Layer.Dance_3"),
			Animator.StringToHash("Base Layer.Dance_4"),
			Animator.StringToHash("Base Layer.Dance_5"),
			// fight
			Animator.StringToHash("Base Layer.Action_1"),
			Animator.StringToHash("Base Layer.Action_2")			
		};
		
		// Exclusive upper bounds for the random index per category; a pose request picks category
		// 1 to 3 and looks up its bound here.
		_animationLimitsTable = new Hashtable();
		_animationLimitsTable[AnimationType.idle] = 1;
		_animationLimitsTable[AnimationType.pose] = 2;
		_animationLimitsTable[AnimationType.dance] = 5;
		_animationLimitsTable[AnimationType.fight] = 2;
		_animationLimitsTable[AnimationType.transform] = 2;
		
		// Build-pose hashes, used by GetPoseInProgress and PlayNext(PoseType) to detect that a
		// pose is playing.
		_poseHashes = new int[] 
		{
			// head 1 - 5
			Animator.StringToHash("Base Layer.Head 0"),
			Animator.StringToHash("Base Layer.Head 1"),
			Animator.StringToHash("Base Layer.Head 2"),
			Animator.StringToHash("Base Layer.Head 3"),
			Animator.StringToHash("Base Layer.Head 4"),
			// arms 6 - 10
			Animator.StringToHash("Base Layer.Arms 0"),
			Animator.StringToHash("Base Layer.Arms 1"),
			Animator.StringToHash("Base Layer.Arms 2"),
			Animator.StringToHash("Base Layer.Arms 3"),
			Animator.StringToHash("Base Layer.Arms 4"),
			// body 11 - 17
			Animator.StringToHash("Base Layer.Body 0"),
			Animator.StringToHash("Base Layer.Body 1"),
			Animator.StringToHash("Base Layer.Body 2"),
			Animator.StringToHash("Base Layer.Body 3"),
			Animator.StringToHash("Base Layer.Body 4"),
			Animator.StringToHash("Base Layer.Body 5"),
			Animator.StringToHash("Base Layer.Body 6"),
			// legs 18 - 23
			Animator.StringToHash("Base Layer.Legs 0"),
			Animator.StringToHash("Base Layer.Legs 1"),
			Animator.StringToHash("Base Layer.Legs 2"),
			Animator.StringToHash("Base Layer.Legs 3"),
			Animator.StringToHash("Base Layer.Legs 4"),
			Animator.StringToHash("Base Layer.Legs 5"),
		};
		
		_poseLimitsTable = new Hashtable();
		_poseLimitsTable[PoseType.head] = 5;
		_poseLimitsTable[PoseType.arms] = 5;
		_poseLimitsTable[PoseType.body] = 7;
		_poseLimitsTable[PoseType.legs] = 6;
		
	}
	
	private int[] _animationHashes;
	private int[] _poseHashes;
	
	void Awake () 
	{
		_instance = this;
	}
	
	private bool _poseBegan = false;
	private bool _waitingForPose = false;
	
	/// <summary>
	/// Hides hot spots and arms a flag; Update then waits for a pose state to begin and shows them
	/// again once it ends.
	/// </summary>
	public void setWaitingForPose()
	{
		HotSpot.SetAllVisible(false);
		_waitingForPose = true;

	}
	private bool GetPoseInProgress()
	{
		int currentPoseHash = botAnimator.GetCurrentAnimatorStateInfo(0).nameHash;
			
		foreach (int hash in _poseHashes)
		{
			if (hash == currentPoseHash)
			{
				return true;
			}
		}
		return false;
	}
	void Update () 
	{	

		bool poseInProgress = GetPoseInProgress();

		if (_waitingForPose && poseInProgress)
		{
			_poseBegan = true;
			_waitingForPose = false;
		}
		
		if (_poseBegan && !poseInProgress)
		{
			_poseBegan = false;
			HotSpot.SetAllVisible(true);

		}
		
		// Clearing the category once a transition begins means the request reaches the Animator
		// only on the frames before it starts moving to the new state.
		if (botAnimator.IsInTransition(0) && _animCategory != 0)
		{
			_animCategory = 0;
		}
		
		botAnimator.SetBool("isBuildAnimation", _animIsBuildAnimation);
		botAnimator.SetInteger("category", _animCategory);
		botAnimator.SetInteger("index", _animIndex);
				
		
		if (!transformAnimation.isPlaying && _playAfterTransformation != AnimationType.none)
		{
			// The queue is emptied before PlayNext runs, so a request that re-queues is not
			// overwritten.
			AnimationType type = _playAfterTransformation;
			_playAfterTransformation = AnimationType.none;
			PlayNext(type);
		}
	}
	
	public void PlayNext(PoseType type)
	{		
		// A new pose is ignored while any build-pose state is current.
		AnimatorStateInfo info = botAnimator.GetCurrentAnimatorStateInfo(0);
		
		foreach (int hash in _poseHashes)
		{
			if (hash == info.nameHash)
			{
				return;
			}
		}
		
		if (transformAnimation.enabled)
		{
			botAnimator.enabled = true;
			transformAnimation.enabled = false;
		}
		
		_animIsBuildAnimation = true;		
		
		_animCategory = (int)type;
		
		// Integer Random.Range excludes the top, so body (limit 7) yields an index from 0 to 6.
		_animIndex = Random.Range(0, (int)_poseLimitsTable[type]);
				
		AudioClip[] clipArray = null;
		
		switch (type)
		{
			case PoseType.head:
				clipArray = audioRefs._head;
				break;
			case PoseType.arms:
				clipArray = audioRefs._arms;
				break;
			case PoseType.body:
				clipArray = audioRefs._body;
				break;
			case PoseType.legs:
				clipArray = audioRefs._legs;
				break;
		}
				
		// Using the same index as the pose keeps the sound matched to the chosen pose.
		AudioClip clip = clipArray[_animIndex];
		
		AudioMananger.PlayOneShot(clip);
		
	}
	
	public void PlayNext(AnimationType type)
	{
		AnimatorStateInfo info = botAnimator.GetCurrentAnimatorStateInfo(0);
		
		foreach (int hash in _animationHashes)
		{
			if (hash == info.nameHash)
			{
				return;
			}
		}
	
		// Requests are also ignored while the transform clip is still playing.
		if (  transformAnimation.isPlaying  )
		{
			return;
		}
		
		_animIsBuildAnimation = false;
		
		if (type == AnimationType.transform)
		{
			PlayTransform();
		}
		else
		{
			PlayMecanimAnimation(type);
		}
		
		
	}
	
	private void PlayMecanimAnimation(AnimationType type)
	{
		// While transformed, the request is queued and the transform plays backward first; Update
		// plays the queued type after that clip stops.
		if (_isTransformed)
		{
			_playAfterTransformation = type;
			
			PlayTransform();
			return;
			
		}
		
		
		if (transformAnimation.enabled)
		{
			botAnimator.enabled = true;
			transformAnimation.enabled = false;
		}
		
		if (type == AnimationType.pose)
		{
			// choose from 1-3
			_animCategory = Random.Range(1, 4);
			// Random.Range(1, 4) yields 1, 2 or 3 (pose, dance or fight); dance gives a limit of
			// 5, so the index runs from 0 to 4.
			int limit = (int)_animationLimitsTable[(AnimationType)_animCategory];
			
			_animIndex = Random.Range(0, limit);
		}
		else if (	type == AnimationType.idle)
		{
			// Idle uses category 0 with index 0; any other type passed here changes no parameter.
			_animCategory = (int)type;
			_animIndex = 0;
		}
		
		
	}
	
	private void PlayTransform()
	{
		if (botAnimator.enabled)
		{
			botAnimator.enabled = false;
			transformAnimation.enabled = true;
		}
		
		
		// Setting time to the end with speed -1 plays the clip backward to undo the transform, and
		// idle is queued unless something else already is; otherwise the clip plays forward from
		// the start.
		if (_isTransformed)
		{
			_transformAnimationState.normalizedTime = 1;
			_transformAnimationState.speed = -1;
			
			if (_playAfterTransformation == AnimationType.none)
			{
				_playAfterTransformation = AnimationType.idle;
			}
		}
		else
		{
			_transformAnimationState.normalizedTime = 0;
			_transformAnimationState.speed = 1;
		}		
		
		// The flag flips as the clip starts, so it holds the form the bot is moving to.
		_isTransformed = !_isTransformed;
		
		transformAnimation.Play("Hips_Transform");
		
	}
}
