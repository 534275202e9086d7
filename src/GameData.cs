using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Persistent game data on the "GameData" object: the levels and their star ratings, the current
/// localization, the progress rules between levels and worlds, stamina, tutorials seen, the extra
/// hazard won in the power-up lottery and the cheat.
/// </summary>
public class GameData : MonoBehaviour
{
    public const int K_MAX_STAMINA = 5;
    // share of a level's star potential needed to go on to the next level
    private const float K_STAR_REQUIREMENT_RATIO = 0.5f;

    public Level[] GameLevels;
    public LocalizationScriptableObject CurrentLocalization;

    private LocalizationsEnum _language = LocalizationsEnum.english;
    private bool _isCheatActive;
    private int _stamina = K_MAX_STAMINA;
    private List<Action> _staminaChangeListeners = new List<Action>();
    private List<TutorialsEnum> _availableTutorials = new List<TutorialsEnum>();
    private TrackNodesEnum _extraHazard = TrackNodesEnum.none;

    private void Awake()
    {
        DontDestroyOnLoad(transform.gameObject);

        // levels are named in play order, every world after the one before it
        GameLevels = Resources.LoadAll<Level>("levels");
        CurrentLocalization = Resources.Load<LocalizationScriptableObject>("localization_" + _language.ToString());
    }

    public LocalizationsEnum GetLanguage()
    {
        return _language;
    }

    #region progress rules

    /// <summary>
    /// Stars a level brings towards the next one's requirement: half its potential, rounded down.
    /// </summary>
    public int ComputeStarRequirementRatio(int aStarPotential)
    {
        return Mathf.FloorToInt(aStarPotential * K_STAR_REQUIREMENT_RATIO);
    }

    public int ComputeWorldStarRating(WorldsEnum aWorld)
    {
        int lStars = 0;
        for (int i = 0; i < GameLevels.Length; i++)
        {
            if (GameLevels[i].GetWorld() == aWorld) lStars += GameLevels[i].GetStarRating();
        }
        return lStars;
    }

    /// <summary>
    /// The world's stars needed to open the level after aLevel: the ratios of aLevel and every level
    /// before it, as the level grid adds them up.
    /// </summary>
    public int ComputeWorldStarRequiredToUnlockNextLevel(WorldsEnum aWorld, Level aLevel)
    {
        int lRequired = 0;
        for (int i = 0; i < GameLevels.Length; i++)
        {
            if (GameLevels[i].GetWorld() != aWorld) continue;
            lRequired += ComputeStarRequirementRatio(GameLevels[i].GetStarPotential());
            if (GameLevels[i] == aLevel) break;
        }
        return lRequired;
    }

    /// <summary>
    /// Stars won over the stars to win on the world's levels up to aLevel included, in percent.
    /// </summary>
    public int GetEpisodeStarCompletionPercentageUpToLevel(WorldsEnum aWorld, Level aLevel)
    {
        int lWon = 0;
        int lPotential = 0;
        for (int i = 0; i < GameLevels.Length; i++)
        {
            if (GameLevels[i].GetWorld() != aWorld) continue;
            lWon += GameLevels[i].GetStarRating();
            lPotential += GameLevels[i].GetStarPotential();
            if (GameLevels[i] == aLevel) break;
        }
        return lPotential == 0 ? 0 : lWon * 100 / lPotential;
    }

    public Level GetLastLevelOfWorld(WorldsEnum aWorld)
    {
        Level lLast = null;
        for (int i = 0; i < GameLevels.Length; i++)
        {
            if (GameLevels[i].GetWorld() == aWorld) lLast = GameLevels[i];
        }
        return lLast;
    }

    /// <summary>
    /// The world after aWorld in play order; none after the last one.
    /// </summary>
    public WorldsEnum GetNextWorld(WorldsEnum aWorld)
    {
        return aWorld == WorldsEnum.none ? WorldsEnum.none : aWorld + 1;
    }

    /// <summary>
    /// Stadium and city are free; forest and mines are bought.
    /// </summary>
    public EpisodeAcquisitionTypeEnum GetEpisodeAcquisitionType(WorldsEnum aWorld)
    {
        return aWorld == WorldsEnum.stadium || aWorld == WorldsEnum.city ? EpisodeAcquisitionTypeEnum.unlocked : EpisodeAcquisitionTypeEnum.purchase;
    }

    /// <summary>
    /// Nothing can be bought yet, so every world to buy stays to buy.
    /// </summary>
    public bool DoesEpisodeNeedToBeBought(WorldsEnum aWorld)
    {
        return GetEpisodeAcquisitionType(aWorld) == EpisodeAcquisitionTypeEnum.purchase;
    }

    /// <summary>
    /// A world to buy stays to buy; a free world opens once the last level of the world before it
    /// has stars.
    /// </summary>
    public EpisodeAvailabilityEnum GetEpisodeAvailability(WorldsEnum aWorld)
    {
        if (DoesEpisodeNeedToBeBought(aWorld)) return EpisodeAvailabilityEnum.purchase;
        if (aWorld == WorldsEnum.stadium) return EpisodeAvailabilityEnum.unlocked;

        Level lPreviousLast = GetLastLevelOfWorld(aWorld - 1);
        return lPreviousLast != null && lPreviousLast.GetStarRating() > 0 ? EpisodeAvailabilityEnum.unlocked : EpisodeAvailabilityEnum.locked;
    }

    #endregion

    #region cheat

    public void CheatUnlockGameContent()
    {
        _isCheatActive = true;
        EventDelegate.RaiseCheatUnlock();
    }

    public bool IsGameCheatActive()
    {
        return _isCheatActive;
    }

    /// <summary>
    /// Gives each level of the world at least the stars it brings to the next one's requirement, so
    /// no level of the grid stays locked by stars.
    /// </summary>
    public void UnlockAllLevels(WorldsEnum aWorld)
    {
        for (int i = 0; i < GameLevels.Length; i++)
        {
            if (GameLevels[i].GetWorld() == aWorld) GameLevels[i].CheckAndSetBestScore(ComputeStarRequirementRatio(GameLevels[i].GetStarPotential()));
        }
    }

    #endregion

    #region tutorials and hazards

    // a tutorial once seen is available from the tutorials menu
    public void SetTutorialAsAvailable(TutorialsEnum aTutorial)
    {
        if (!_availableTutorials.Contains(aTutorial)) _availableTutorials.Add(aTutorial);
    }

    // the hazard won in the power-up lottery, given once to the next race
    public void SetExtraHazard(TrackNodesEnum aHazard)
    {
        _extraHazard = aHazard;
    }

    public TrackNodesEnum PopExtraHazard()
    {
        TrackNodesEnum lHazard = _extraHazard;
        _extraHazard = TrackNodesEnum.none;
        return lHazard;
    }

    #endregion

    #region stamina

    public int GetStamina()
    {
        return _stamina;
    }

    public void UseStamina()
    {
        if (_stamina <= 0) return;
        _stamina--;
        for (int i = 0; i < _staminaChangeListeners.Count; i++) _staminaChangeListeners[i]();
    }

    public void AddStaminaChangeListener(Action aListener)
    {
        _staminaChangeListeners.Add(aListener);
    }

    public void RemoveStaminaChangeListener(Action aListener)
    {
        _staminaChangeListeners.Remove(aListener);
    }

    #endregion

    /// <summary>
    /// Answers aCallback once: true as soon as the internet is reachable, false when it still is not
    /// after aTimeOut seconds.
    /// </summary>
    public IEnumerator CheckInternetConnection(Action<bool> aCallback, float aTimeOut)
    {
        float lElapsed = 0f;
        while (Application.internetReachability == NetworkReachability.NotReachable && lElapsed < aTimeOut)
        {
            lElapsed += Time.unscaledDeltaTime;
            yield return null;
        }
        aCallback(Application.internetReachability != NetworkReachability.NotReachable);
    }
}
