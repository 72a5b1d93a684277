/*
 * Drives the bot's animator from three buttons. Releasing a button sets a category (1–3) and
 * advances a clip index, and Update writes both values to the animator every frame. The category
 * falls back to 0 once layer 0 starts a transition, so each press fires one transition.
 */
using UnityEngine;
using TransformerCraftLib;

public class BotCompletePanel : PanelAbstract 
{
	public Animator botAnimator = null;
	
	public GameObject animationBtn1 = null;
	public GameObject animationBtn2 = null;
	public GameObject animationBtn3 = null;

	private int _animCategory = 0;
	private int _animIndex = 0;

	void Start ()
	{
		UIEventListener.Get(animationBtn1).onPress += OnButtonPress;
		UIEventListener.Get(animationBtn2).onPress += OnButtonPress;
		UIEventListener.Get(animationBtn3).onPress += OnButtonPress;

		Init();
	}

	void Update ()
	{
		// Clearing the category once the transition begins keeps the animator from re-triggering
		// the same move each frame.
		if (botAnimator != null && botAnimator.IsInTransition(0) && _animCategory > 0)
		{
			_animCategory = 0;
		}

		if (botAnimator != null)
		{
			botAnimator.SetInteger("category", _animCategory);
			botAnimator.SetInteger("index", _animIndex);
		}
	}

	void OnButtonPress (GameObject go, bool isDown)
	{
		if (!isDown)
		{
			if (go == animationBtn1)
			{
				Animate(1);
			}
			else if (go == animationBtn2)
			{
				Animate(2);
			}
			else if (go == animationBtn3)
			{
				Animate(3);
			}
		}
	}

	private void Animate (int category)
	{
		_animCategory = category;
		// One index is shared by all categories and is incremented before wrapping. For example,
		// from index 2, button 1 gives 3 % 3 = 0, while button 2 gives 3 % 2 = 1.
		_animIndex++;
		if (category == 0)
		{
			_animIndex = 0;
		}
		else if (category == 1)
		{
			_animIndex %= 3;
		}
		else
		{
			_animIndex %= 2;
		}
	}

	void OnDestroy ()
	{
		UIEventListener.Get(animationBtn1).onPress -= OnButtonPress;
		UIEventListener.Get(animationBtn2).onPress -= OnButtonPress;
		UIEventListener.Get(animationBtn3).onPress -= OnButtonPress;
	}

	public override void Show ()
	{
		if (GetIsShowing())
			return;

		base.Show ();
	}
}
