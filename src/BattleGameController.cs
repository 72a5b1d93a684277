/*
 * Plays the battle screen and settles the battle's result. Start schedules random visual effects,
 * then DetermineWinner simulates every mission bot against its opponent over 81 skirmishes. It
 * then applies damage, updates win and loss counts, raises BattleGameEvent and schedules EndMatch
 * after MATCH_LENGTH seconds. Each skirmish score goes into _fightResults, and AnimateProgressBar
 * steps through these as a chain of short position tweens. Update destroys finished sprite
 * animations together with the scaled parents that AddAnimation wrapped them in.
 */
using UnityEngine;
using System.Collections.Generic;

public class BattleGameController : PanelAbstract
{
    public delegate void BattleGameHandler(bool userWins);
    public event BattleGameHandler BattleGameEvent;
    
    public Transform battleProgressIndicator;
    public Transform smokeSplode;
    public Transform star;
    public Transform weldSpark;
    public Transform sparkCould;
    public Transform animatedDebris;
    /// <summary>
    /// Holds the running effect animations; RemoveCompleteAnimations drops and destroys those that
    /// have stopped playing.
    /// </summary>
    private List<UISpriteAnimation> _spriteAnimations;
    private int _progressLocCount;
    /// <summary>
    /// Index into _fightResults of the score the progress indicator is moving to.
    /// </summary>
    private int _progressCurrentLocIndex;
    /// <summary>
    /// Holds one entry per skirmish of every bot's fight, in bot order; each entry is 0, 1/3, 2/3
    /// or 1.
    /// </summary>
    private List<float> _fightResults = new List<float>();
    

	private static float MATCH_LENGTH = 5;
    
	// Use this for initialization
	void Start ()
    {
        _spriteAnimations = new List<UISpriteAnimation>();
        
        // Each call is an independent chance, so up to two of each effect appear, starting 0.3 to
        // 4.5 seconds in.
        AddFightFX("AddSmoke", 0.3f, 4.5f);
        AddFightFX("AddSmoke", 0.3f, 4.5f);
        AddFightFX("AddStar", 0.3f, 4.5f);
        AddFightFX("AddStar", 0.3f, 4.5f);
        AddFightFX("AddSpark", 0.3f, 4.5f);
        AddFightFX("AddSpark", 0.3f, 4.5f);
        AddFightFX("AddWeldSpark", 0.3f, 4.5f);
        AddFightFX("AddWeldSpark", 0.3f, 4.5f);
        
        // Up to 20 debris pieces, each starting 0.2 to 3 seconds in.
        for (int i = 0; i < 20; i++)
            AddFightFX("AddDebris", 0.2f, 3);

        // Must run before AnimateProgressBar, which reads the _fightResults this call fills.
        DetermineWinner(81);
        
        _progressCurrentLocIndex = 0;
		AnimateProgressBar(null);
	}
    
    private void AddFightFX(string methodName, float minTime, float maxTime)
    {
        // Random.value above 0.3 gives about a 70% chance. Invoke finds the method by name, so the
        // Add... methods must keep their names.
        if(Random.value > 0.3f)
            Invoke(methodName, Random.Range(minTime, maxTime));
    }
	
	private void AnimateProgressBar(UITweener tween)
	{
		// Called with null to start the chain, then as each tween's onFinished callback. Removing
		// the handler first keeps it from being added twice if Begin returns the same tween
		// component.
		if(tween != null)
		{
			tween.onFinished -= AnimateProgressBar;
			_progressCurrentLocIndex++;
		}
		
		//Check if all locations have been reached
		if(_progressCurrentLocIndex == _fightResults.Count)
			return;
		
		
		Vector3 locPosition = battleProgressIndicator.transform.localPosition;
		// Maps a score of 0 to 1 onto x from -260 to 260, then flips the sign. A score of 0 lands
		// at 260, 1 at -260, and 2/3 at about -86.7.
		locPosition.x = _fightResults[_progressCurrentLocIndex] * 520 - 260;
        locPosition.x *= -1;
		
		// Each step takes 0.2 seconds, so 81 scores for one bot take about 16.2 seconds.
		float tweenDuration = 0.2f;
		TweenPosition posTween = TweenPosition.Begin(battleProgressIndicator.gameObject, tweenDuration, locPosition);
		posTween.onFinished += AnimateProgressBar;
	}
	
	// Update is called once per frame
	void Update ()
    {
        RemoveCompleteAnimations();
	}
    
    private void AddSmoke()
    {
        AddAnimation(smokeSplode, GetRandomPosition());
    }

    private void AddStar()
    {
        AddAnimation(star, GetRandomPosition());
    }

    private void AddSpark()
    {
        AddAnimation(sparkCould, GetRandomPosition());
    }
    
    private void AddWeldSpark()
    {
        AddAnimation(weldSpark, GetRandomPosition());
    }

    private void AddDebris()
    {
        Transform animation = Instantiate(animatedDebris) as Transform;
        // The prefab's local values are cached before parenting and written back after, so the
        // debris keeps its prefab placement under this panel.
        Vector3 scale = animation.localScale;
        Vector3 position = animation.localPosition;
        Quaternion rotation = animation.localRotation;

        animation.parent = transform;
        animation.localPosition = position;
        animation.localScale = scale;
        animation.localRotation = rotation;

        Animation ani = animation.gameObject.GetComponent<Animation>();
        // Every clip on the debris plays at half speed.
        foreach (AnimationState state in ani)
        {
            state.speed = 0.5f;
        }
    }

    private Vector3 GetRandomPosition()
    {
        // Picks a random point within ±150 on x and y.
        return new Vector3(Random.Range(-150f, 150f), Random.Range(-150f, 150f), 0);
    }

    private void AddAnimation(Transform prefab, Vector3 position)
    {
        // A wrapper object doubles the effect's size without changing the prefab. The instance
        // keeps its own scale and z depth inside the wrapper.
        GameObject scaledParent = new GameObject();
        scaledParent.transform.parent = transform;

        Transform animationInstance = Instantiate(prefab) as Transform;
        Vector3 cachedScale = animationInstance.localScale;

        position.z = animationInstance.localPosition.z;

        animationInstance.parent = scaledParent.transform;
        animationInstance.localPosition = position;
        animationInstance.localScale = cachedScale;
        scaledParent.transform.localScale = new Vector3(2, 2, 2);

        UISpriteAnimation animation = animationInstance.gameObject.GetComponent<UISpriteAnimation>();
        _spriteAnimations.Add(animation);
    }

    private void RemoveCompleteAnimations()
    {
        List<UISpriteAnimation> animationsToDelete = new List<UISpriteAnimation>();
        foreach (UISpriteAnimation animation in _spriteAnimations)
        {
            if (!animation.isPlaying)
                animationsToDelete.Add(animation);
        }
        foreach (UISpriteAnimation animation in animationsToDelete)
        {
            _spriteAnimations.Remove(animation);
            // Destroying the scaled parent made in AddAnimation takes the animation object with it.
            Destroy(animation.transform.parent.gameObject);
        }
    }
    
    private void RemoveAnimation()
    {
    }
    private void DetermineWinner(int skirmishCount)
    {
        CurrentMission mission = DataManager.Instance.GetCurrentMission();
        BattleData battle = mission.battleData;
        List<BotData> botDataList = mission.bots;
        
        BotFightData userBotData, opponentBotData;

        int matchWins = 0;
        int matchLosses = 0;
        float winPercent = 0.0f;
            
        for (int i = 0; i < botDataList.Count; i++)
        {
            userBotData = GetModifiedFightData(botDataList[i], battle);
            opponentBotData = battle.GetOpponent(i);
            
            winPercent = SimulateFight(userBotData, opponentBotData, skirmishCount);
            // Damage is the share of skirmishes lost. Winning 60 of 81 gives winPercent of about
            // 0.741 and damage of about 0.259.
            botDataList[i].AssignDamage(1 - winPercent);

            // A bot wins its fight at 0.5 or better. Ties in bot count go to the user, so 1 win
            // and 1 loss is a user win.
            if (winPercent >= 0.5f)
                ++matchWins;
            else
                ++matchLosses;
        }
        
        bool userWins = matchWins >= matchLosses;
        
        if (userWins)
        {
            mission.battleData.Completed = true;
            mission.missionData.UpdateBattlesComplete();
            
            foreach (BotData bot in mission.bots)
                bot.Wins++;
        }
        else
        {
			foreach (BotData bot in mission.bots)
                bot.Losses++;
        }
        
        if (BattleGameEvent != null)
            BattleGameEvent(userWins);

        // After MATCH_LENGTH seconds, EndMatch asks for the next panel.
        Invoke("EndMatch", MATCH_LENGTH);
    }

    private void EndMatch()
    {
        dispatchPanelStateEvent(PanelAbstract.PanelState.NextPanelRequested);
    }

    private BotFightData GetModifiedFightData(BotData botData, BattleData battleData)
    {
        BotFightData fightData = botData.GetFightData();
        
        // Only the first requirement flag set on the battle is checked. Meeting it doubles the
        // favored stat and raises the others by 1.25, or raises all three by 1.5 for faction or
        // part requirements. Missing it cuts all three to 0.3. With no flag set, the stats pass
        // through unchanged.
        bool hasRequirement = true;

        if (battleData.FirepowerBotNeeded)
        {
            hasRequirement = botData.GetFirePower() >= battleData.RequiredStatValue();
            if (hasRequirement)
            {
                fightData.FirePower *= 2.0f;
                fightData.Armor *= 1.25f;
                fightData.Speed *= 1.25f;
            }
        }
        else if (battleData.ArmorBotNeeded)
        {
            hasRequirement = botData.GetShield() >= battleData.RequiredStatValue();
            if (hasRequirement)
            {
                fightData.FirePower *= 1.25f;
                fightData.Armor *= 2.0f;
                fightData.Speed *= 1.25f;
            }
        }
        else if (battleData.SpeedBotNeeded)
        {
            hasRequirement = botData.GetSpeed() >= battleData.RequiredStatValue();
            if (hasRequirement)
            {
                fightData.FirePower *= 1.25f;
                fightData.Armor *= 1.25f;
                fightData.Speed *= 2.0f;
            }
        }
        else if (battleData.FactionSpecificBotNeeded)
        {
            hasRequirement = botData.Faction == battleData.RequiredFaction();
            if (hasRequirement)
            {
                fightData.FirePower *= 1.5f;
                fightData.Armor *= 1.5f;
                fightData.Speed *= 1.5f;
            }
        }
		else if(battleData.SpecificBotPartsNeeded)
		{
			hasRequirement = botData.ContainsAnyPartFromList(battleData.RequiredParts());
			if(hasRequirement)
			{
				fightData.FirePower *= 1.5f;
                fightData.Armor *= 1.5f;
                fightData.Speed *= 1.5f;
			}
		}
        
        if (!hasRequirement)
        {
            fightData.FirePower *= 0.3f;
            fightData.Armor *= 0.3f;
            fightData.Speed *= 0.3f;
        }

        return fightData;
    }
    
    private float SimulateFight(BotFightData user, BotFightData opp, int skirmishCount)
    {
        int skirmishWins = 0;

        int battleWins = 0;
        int battleLosses = 0;
        
        float userStat = 0.0f;
        float oppStat = 0.0f;

        for (int i = 0; i < skirmishCount; i++)
        {
            // Each skirmish has three rolls, each stat scaled by a random factor from 0.5 to 1.5.
            // User firepower meets opponent armor, user armor meets opponent firepower, and speed
            // meets speed; ties go to the user.
            userStat = Random.Range(0.5f, 1.5f) * user.FirePower;
            oppStat = Random.Range(0.5f, 1.5f) * opp.Armor;

            if (userStat >= oppStat)
                ++battleWins;
            else
                ++battleLosses;

            userStat = Random.Range(0.5f, 1.5f) * user.Armor;
            oppStat = Random.Range(0.5f, 1.5f) * opp.FirePower;

            if (userStat >= oppStat)
                ++battleWins;
            else
                ++battleLosses;

            userStat = Random.Range(0.5f, 1.5f) * user.Speed;
            oppStat = Random.Range(0.5f, 1.5f) * opp.Speed;

            if (userStat >= oppStat)
                ++battleWins;
            else
                ++battleLosses;
            
            _fightResults.Add(((float)battleWins) / 3);
            
            // The three rolls add up to 3, so the skirmish is won only with 2 or 3 roll wins.
            if (battleWins >= battleLosses)
                ++skirmishWins;

            // Resets the counts so every skirmish starts from zero.
            battleWins = 0;
            battleLosses = 0;
        }
        // Returns the fraction of skirmishes won; 50 of 81 gives about 0.617.
        return ((1.0f * skirmishWins) / skirmishCount);
    }
}
