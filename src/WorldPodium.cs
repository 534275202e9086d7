using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The podium scene's controller (object "World" in scenePodium): hands the race results to the
/// Podium, counts the stars it lit, shows the buttons panel, the score jingle and the new-world
/// popup, and reports back to Main.
/// </summary>
public class WorldPodium : MonoBehaviour
{
    // bottom of the podiums, in world units; the buttons sit below it
    private const float K_BUTTONS_TOP_Y = -300f;
    private static readonly string[] K_MINI_STAR_NAMES = { "MiniStarGold1", "MiniStarGold2", "MiniStarGold3", "MiniStarSilver1", "MiniStarSilver2", "MiniStarBronze", "MiniStarLast", "MiniStarCrash" };

    [SerializeField] private AudioClip scoreJingle;
    [SerializeField] private AudioClip bestScoreJingle;

    private Podium _podium;
    private List<SpriteRenderer> _miniStars = new List<SpriteRenderer>();
    private GameObject _buttonsPanel;
    private GameObject _nextButton;
    private GameObject _newWorldPopup;
    private WorldsEnum _newWorld;

    private void Awake()
    {
        _podium = FindObjectOfType<Podium>();
        for (int i = 0; i < K_MINI_STAR_NAMES.Length; i++)
        {
            GameObject lMiniStar = GameObject.Find(K_MINI_STAR_NAMES[i]);
            _miniStars.Add(lMiniStar == null ? null : lMiniStar.GetComponent<SpriteRenderer>());
        }
        _buttonsPanel = GameObject.Find("ButtonsPanel");
        _nextButton = GameObject.Find("NextButton");
        _newWorldPopup = GameObject.Find("NewWorldPopup");
        _newWorldPopup.SetActive(false);
    }

    public void Initialize(Level aLevel, List<RacersEnum> aRankedRacers, CrashDummyStatesEnum aCrashDummyState)
    {
        _podium.SetRacers(aRankedRacers, aRankedRacers.Contains(RacersEnum.champion), aCrashDummyState);
    }

    // the stars won: the mini stars the podium lit
    public int GetStars()
    {
        int lStars = 0;
        for (int i = 0; i < _miniStars.Count; i++)
        {
            if (IsStarLit(i)) lStars++;
        }
        return lStars;
    }

    private bool IsStarLit(int aIndex)
    {
        return _miniStars[aIndex] != null && _miniStars[aIndex].sprite == Resources.Load<Sprite>("podiumstar_on");
    }

    // the lit stars fly into the star counter, then OnStarShootingDone
    public void GiveFeedback()
    {
        _podium.ShootStars(GameObject.Find("StarCounter"));
    }

    // called from Podium through SendMessage
    private void OnStarShootingDone()
    {
        EndRaceAchievementFlags lFlags = EndRaceAchievementFlags.none;
        if (IsStarLit(6)) lFlags |= EndRaceAchievementFlags.lastRacer;
        if (IsStarLit(7)) lFlags |= EndRaceAchievementFlags.crashDummy;
        GameObject.Find("Scripts").GetComponent<Main>().OnPodiumFeedbackDone(lFlags);
    }

    public void ShowButtonsPanel(bool aShow, bool aShowNext)
    {
        _buttonsPanel.SetActive(aShow);
        _nextButton.SetActive(aShowNext);
    }

    /// <summary>
    /// Puts the buttons panel under the podiums, at half the canvas height of their bottom, as the
    /// hazard panel is placed in the race.
    /// </summary>
    public void PositionButtons()
    {
        float lTopY = Camera.main.WorldToViewportPoint(new Vector3(0f, K_BUTTONS_TOP_Y, 0f)).y;
        lTopY = lTopY * GameObject.Find("Canvas").GetComponent<RectTransform>().rect.height;
        RectTransform lPanel = _buttonsPanel.GetComponent<RectTransform>();
        lPanel.anchoredPosition = new Vector2(lPanel.anchoredPosition.x, lTopY / 2f);
    }

    public void PlayScoreJingle(bool aIsNewBestScore)
    {
        AudioSource lAudioSource = GetComponent<AudioSource>();
        lAudioSource.clip = aIsNewBestScore ? bestScoreJingle : scoreJingle;
        lAudioSource.Play();
    }

    public void ShowWorldUnlockPopup(WorldsEnum aWorld)
    {
        _newWorld = aWorld;
        _newWorldPopup.SetActive(true);
        bool lIsToBuy = GameObject.Find("GameData").GetComponent<GameData>().DoesEpisodeNeedToBeBought(aWorld);
        FindObjectOfType<PodiumLocalizer>().SetNewEpisodePopupDescription(aWorld, lIsToBuy);
    }

    // the new-world popup's button
    public void OnNewWorldPopupButton()
    {
        GameObject.Find("Scripts").GetComponent<Main>().OnShowcaseNewWorld(_newWorld);
    }
}
