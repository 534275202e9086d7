/*
 * Keeps one persistent controller alive across scene loads. It turns menu, back and podium events
 * into scene changes and carries the chosen world and level from one scene to the next; the chosen
 * world is static and readable through GetSelectedWorldName. A race runs this way: a level choice
 * loads a tutorial or the countdown; loading sceneGame initializes World with the stored level;
 * World calls OnRaceEnding, which saves the racer order and starts a fade-out. OnFadeOutCompleted
 * reads the crash-dummy state and loads scenePodium, whose setup initializes WorldPodium. After
 * its fade-in, a short coroutine starts podium feedback, and OnPodiumFeedbackDone then leads
 * through the optional high-score stamp to SetPodiumEnding.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;


public class Main : MonoBehaviour
{
    #region variables

    // current world being played
    private static WorldsEnum _selectedWorldName;
    // LevelSelector stuff
    private GameObject _levelSelectorObject;
    private LevelSelector _levelSelectorScript;
    /// <summary>
    /// The level last passed to LoadLevel or advanced by OnNextLevelButton; game setup, replay,
    /// tutorials and the podium all read it after the scene has changed.
    /// </summary>
    private Level _selectedLevel;
    /// <summary>
    /// Captured in OnPodiumFeedbackDone before the best score is written, so 0 here means the level
    /// had no rating before this race; CheckNewEpisodeUnlocking relies on that.
    /// </summary>
    private int _selectedLevelPreviousRating;//<<used to detect a star rating increase
    // World stuff
    private GameObject _worldObject;
    private World _worldScript;
    /// <summary>
    /// Racer names in finishing order, copied in OnRaceEnding so the order outlives the game scene,
    /// whose objects are destroyed when scenePodium loads; cleared and refilled each race.
    /// </summary>
    private List<RacersEnum> _rankedRacers = new List<RacersEnum>();
    // WorldPodium stuff
    private GameObject _worldPodiumObject;
    private WorldPodium _worldPodiumScript;
    private GameObject _highScoreStampObject;
    // game data stuff
    private GameData _gameDataScript;
    // crashing state to pass along to the podium
    private CrashDummyStatesEnum _crashDummyEndRaceState;
    // custom cursor
    [SerializeField]
    private Texture2D CustomCursorTexture;

    #endregion

    #region setup and control

    private void Awake()
    {
        // Keeps this object through every SceneManager.LoadScene call below, which is why its
        // fields can carry state from scene to scene.
        DontDestroyOnLoad(transform.gameObject);

        // Per-scene setup runs from OnSceneLoaded after each load; OnDestroy removes this handler
        // and the cheat handler again.
        SceneManager.sceneLoaded += OnSceneLoaded;

        // Requires an object named GameData in the first scene; if Find returns null, the
        // GetComponent call throws.
        _gameDataScript = GameObject.Find("GameData").GetComponent<GameData>();
        EventDelegate.OnCheatUnlock += UnlockAllLevelsInSelectedWorld;
    }

    private void SetCustomCursor()
    {
    }

    // Use this for initialization
    private void Start()
    {
        // Start runs after Awake, so the sceneLoaded handler is already registered when sceneMain
        // finishes loading and its music check runs.
        SceneManager.LoadScene("sceneMain");
    }

    // Update is called once per frame
    private void Update()
    {
        // Escape, which Unity also reports for the Android back key, uses the same per-scene back
        // logic as the on-screen button.
        if (Input.GetKeyDown(KeyCode.Escape)) OnBackButton();
    }

    private void OnDestroy()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
        EventDelegate.OnCheatUnlock -= UnlockAllLevelsInSelectedWorld;
    }

    #endregion

    #region menu buttons events stuff

    // called through EventDelegate.OnCheatUnlock when cheat activated
    private void UnlockAllLevelsInSelectedWorld()
    {
        // Targets the static selected world, i.e. whichever world was chosen last, then reloads
        // that world's menu so it shows the unlocked levels.
        _gameDataScript.UnlockAllLevels(_selectedWorldName);
        SceneManager.LoadScene("sceneWorldMenu_" + _selectedWorldName.ToString());
    }


    public void OnRaceButton()
    {
        SceneManager.LoadScene("sceneWorlds");
    }

    public void ChangeSelectedWorld(WorldsEnum aWorldName)
    {
        // Only changes the static selection and loads no scene; CheckNewEpisodeUnlocking uses it
        // to point the selection at the next world.
        _selectedWorldName = aWorldName;
    }

    public void OnWorldButton(WorldsEnum aWorldName)
    {
        _selectedWorldName = aWorldName;

        // The scene name is built from the enum name, e.g. WorldsEnum.stadium gives
        // sceneWorldMenu_stadium, so each world value needs a scene with exactly that name.
        SceneManager.LoadScene("sceneWorldMenu_" + _selectedWorldName.ToString());
    }

    public void OnLevelSelectionButton()
    {
        SceneManager.LoadScene("sceneWorldMenu_" + _selectedWorldName.ToString());
    }

    public void OnReplayLevelButton()
    {
        // Replays always skip the tutorial, even when the level has one.
        LoadLevel(_selectedLevel, true);
    }

    public void OnLevelSelected(Level aLevel)
    {
        // Menu music stops before the race; OnSceneLoaded starts it again when sceneMain loads.
        GameObject.Find("MusicPlayer").GetComponent<AudioSource>().Stop();

        LoadLevel(aLevel);
    }

    private void LoadLevel(Level aLevel, bool aSkipTutorial = false)
    {
        // Stored before any scene load so that SetUpGameScene, OnTutorialNext and the podium can
        // find it once the next scene is up.
        _selectedLevel = aLevel;

        // A tutorial scene name is "scene" plus the enum name, e.g. Tutorial_Night gives
        // sceneTutorial_Night, which OnBackButton matches through its sceneTutorial_ prefix check.
        if (aLevel.GetTutorial() == TutorialsEnum.none || aSkipTutorial == true)//<<if no tutorial or tutorial should be skipped
            SceneManager.LoadScene("sceneCountdown");//<<countdown -> game
        else
            SceneManager.LoadScene("scene" + aLevel.GetTutorial().ToString());//<<tutorial scene -> countdown -> game
    }

    public void OnNextLevelButton()
    {
        // find next level
        Level[] levels = _gameDataScript.GameLevels;
        // Searches GameData's ordered level list by reference; the entry after the current one
        // becomes the selection and the world follows it, so the last level of one world leads
        // into the next world.
        for (int i = 0; i < levels.Length; i++)
        {
            if (levels[i] == _selectedLevel)//<<find current level
            {
                _selectedLevel = levels[i + 1];
                _selectedWorldName = _selectedLevel.GetWorld();
                break;
            }
        }

        // The next level loads only when its world is unlocked, and a purchasable world returns to
        // the main menu; any other availability leaves the current scene as it is.
        if (_gameDataScript.GetEpisodeAvailability(_selectedWorldName) == EpisodeAvailabilityEnum.unlocked)
        {
            LoadLevel(_selectedLevel);
        }
        else if (_gameDataScript.GetEpisodeAvailability(_selectedWorldName) == EpisodeAvailabilityEnum.purchase)
        {
            SceneManager.LoadScene("sceneMain");
        }
    }

    private void OnSceneLoaded(Scene aLoadedScene, LoadSceneMode aMode)
    {
        // Of these scenes only game, podium and options need setup here; the menu and loading
        // cases do nothing, apart from the music check in sceneMain.
        switch (aLoadedScene.name)
        {
            case "sceneLoading":
                break;

            case "sceneMain":
                // Music restarts only if it is not already playing, so moving between menus does
                // not restart the track.
                if (GameObject.Find("MusicPlayer").GetComponent<AudioSource>().isPlaying ==  false) GameObject.Find("MusicPlayer").GetComponent<AudioSource>().Play();
                break;

            case "sceneWorlds":
                break;
            case "sceneWorldMenu_stadium":
            case "sceneWorldMenu_city":
            case "sceneWorldMenu_forest":
            case "sceneWorldMenu_mines":
                break;

            case "sceneGame":
                SetUpGameScene();
                break;

            case "scenePodium":
                SetUpPodiumScene();
                break;

            case "sceneOptions":
                SetUpOptionsMenu();
                break;

            default:
                break;
        }
    }


    public void OnBackButton()
    {
        // Back navigation depends on the active scene; tutorial scenes are matched by prefix
        // before the switch because each tutorial has a scene of its own.
        string currentSceneName = SceneManager.GetActiveScene().name;

        // first, check the tutorial scene prefix
        if (currentSceneName.StartsWith("sceneTutorial_"))
        {
            OnLevelSelectionButton();
            return;
        }

        switch (currentSceneName)
        {
            case "sceneLoading":
                break;

            case "sceneGame":// -> back to race selection
                // During a race, World handles back itself through SendMessage; _worldScript was
                // set in SetUpGameScene.
                _worldScript.SendMessage("OnBackButton");
                break;

            case "sceneMain":// -> quit game
                // Application.Quit has no effect while running in the editor.
                Application.Quit();
                break;

            case "sceneCountdown":
            case "sceneOptions":
            case "scenePodium":
            case "sceneTutorials":
            case "sceneWorldMenu_stadium":
            case "sceneWorldMenu_city":
            case "sceneWorldMenu_forest":
            case "sceneWorldMenu_mines":
                SceneManager.LoadScene("sceneMain");
                break;

            default:
                break;
        }
    }

    public void OnUnlockButton()
    {
        _gameDataScript.CheatUnlockGameContent();
    }

    public void OnTutorialNext()
    {
        // Records the tutorial as available before moving on to the countdown, which leads into
        // the race.
        _gameDataScript.SetTutorialAsAvailable(_selectedLevel.GetTutorial());
        SceneManager.LoadScene("sceneCountdown");
    }

    private void SetUpGameScene()
    {
        // Fixes the visible width at 2048 units whatever the aspect ratio: at 1920x1080 the size
        // is 2048/1920*1080/2 = 576, giving a view 1152 high and 2048 wide.
        Camera.main.orthographicSize = 2048f / Screen.width * Screen.height / 2f;

        // When the 0.5 s fade-in finishes, SceneFadeInOut calls OnFadeInCompleted, which needs
        // _worldScript to be set by then.
        GameObject.Find("SceneFadeInOut").GetComponent<SceneFadeInOut>().StartFadeIn(0.5f);

        // find (and initialize) World
        _worldObject = GameObject.Find("World");
        _worldScript = _worldObject.GetComponent<World>();
        // World gets the level here, in the same frame as the fade starts, before
        // OnFadeInCompleted asks it to set up its button panels.
        _worldScript.Initialize(_selectedLevel);
    }

    // called from SceneFadeInOut
    public void OnFadeInCompleted()
    {
        // One callback serves both scenes and branches on the active scene name; other scenes do
        // nothing.
        if (SceneManager.GetActiveScene().name == "sceneGame") _worldScript.SetUpButtonPanels();
        if (SceneManager.GetActiveScene().name == "scenePodium")
        {
            _worldPodiumScript.PositionButtons();

            // Waits 0.3 s after the fade before the podium starts giving feedback.
            StartCoroutine(Coroutine_WaitAndStartPodiumFeedback(0.3f));
        }
    }

    // called from World
    public void OnRaceEnding()
    {
        // save current racers order
        List<GameObject> racersObjectList = _worldScript.GetRankedRacers();
        // The list is reused between races, so it is emptied before the new order is copied in.
        _rankedRacers.Clear();
        // Only the Racer names are kept, not the GameObjects, which would not survive the scene
        // change.
        for (int i = 0; i < racersObjectList.Count; i++) _rankedRacers.Add(racersObjectList[i].GetComponent<Racer>().GetName());

        // run transition
        GameObject.Find("SceneFadeInOut").GetComponent<SceneFadeInOut>().StartFadeOut(1f, _worldObject.GetComponent<AudioSource>());
    }

    // called from SceneFadeInOut
    public void OnFadeOutCompleted()
    {
        // need to get crash dummy state
        _crashDummyEndRaceState = _worldScript.GetCrashDummyState();

        // The crash state was read just above while World still existed; loading scenePodium
        // destroys it.
        SceneManager.LoadScene("scenePodium");
    }

    private void SetUpPodiumScene()
    {
        // Same fixed 2048-unit width as in the game scene.
        Camera.main.orthographicSize = 2048f / Screen.width * Screen.height / 2f;

        GameObject.Find("SceneFadeInOut").GetComponent<SceneFadeInOut>().StartFadeIn(1f);

        // find podium script, initialize it
        _worldPodiumObject = GameObject.Find("World");
        // The podium scene also has an object named World, but this one carries a WorldPodium
        // component.
        _worldPodiumScript = _worldPodiumObject.GetComponent<WorldPodium>();
        _worldPodiumScript.Initialize(_selectedLevel, _rankedRacers, _crashDummyEndRaceState);// <<race order saved from _worldScript
        // Buttons start hidden; SetPodiumEnding shows them once the result is known.
        _worldPodiumScript.ShowButtonsPanel(false, false);

        _highScoreStampObject = GameObject.Find("HighScoreStamp");
        // The stamp stays hidden unless a new best score is set on a level that already had a
        // rating.
        _highScoreStampObject.GetComponent<Image>().enabled = false;
    }

    public static WorldsEnum GetSelectedWorldName()
    {
        return _selectedWorldName;
    }

    // started from OnFadeInCompleted
    private IEnumerator Coroutine_WaitAndStartPodiumFeedback(float aDuration)
    {
        yield return new WaitForSeconds(aDuration);
        _worldPodiumScript.GiveFeedback();
    }

    public void OnPodiumFeedbackDone(EndRaceAchievementFlags aAchievementFlags)
    {
        // Read before CheckAndSetBestScore, which can raise the stored rating.
        _selectedLevelPreviousRating = _selectedLevel.GetStarRating();

        // A new best on a level that already had a rating plays the stamp, and
        // SetPodiumEnding(true) runs when the tween completes; a first-ever rating or no new best
        // goes straight to SetPodiumEnding().
        if (_selectedLevel.CheckAndSetBestScore(_worldPodiumScript.GetStars()))
        {
            if (_selectedLevelPreviousRating != 0)
            { 
                _highScoreStampObject.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
                _highScoreStampObject.GetComponent<Image>().enabled = true;
                _highScoreStampObject.GetComponent<AudioSource>().Play();
  
                // Scales from 0.1 to 1 over 0.4 s with elastic easing; each step calls
                // OnHighScoreStampUpdate and the end calls OnHighScoreStampDone.
                LeanTween.value(_highScoreStampObject, OnHighScoreStampUpdate, 0.1f, 1f, 0.4f).setEase(LeanTweenType.easeOutElastic).setOnComplete(OnHighScoreStampDone);
            }
            else
                SetPodiumEnding();
        }
        else
            SetPodiumEnding();
    }

    private void OnHighScoreStampUpdate(float aScale)
    {
        _highScoreStampObject.transform.localScale = new Vector3(aScale, aScale, aScale);
    }

    private void OnHighScoreStampDone()
    {
        // Sets the scale to exactly 1 before the ending runs with the new-best flag.
        _highScoreStampObject.transform.localScale = new Vector3(1f, 1f, 1f);
        SetPodiumEnding(true);
    }

    private void SetPodiumEnding(bool aIsNewBestScore = false)
    {
        _worldPodiumScript.PlayScoreJingle(aIsNewBestScore);

        // track race completion
        string world = GlobalEnums.ValidWorldsEnumStrings[(int)_selectedWorldName];
        // The world label comes from ValidWorldsEnumStrings indexed by the enum's integer value,
        // so that array must list the worlds in enum order.
        string eventName = "Race Completed (" + world + ")";// e.g "Race Completed (stadium)"
        Dictionary<string, object> analyticsDictionary = new Dictionary<string, object>
        {
            { "raceNumber", _selectedLevel.GetNumber() },
            { "raceStarsThisTime", _worldPodiumScript.GetStars()},
            { "raceStarRating", _selectedLevel.GetStarRating()},
            { "episodeStar%SoFar", _gameDataScript.GetEpisodeStarCompletionPercentageUpToLevel(_selectedWorldName, _selectedLevel)}
        };
        // Sends the race number, this race's stars, the stored rating and the episode's star
        // percentage up to this level.
        UnityEngine.Analytics.Analytics.CustomEvent(eventName, analyticsDictionary);

        // check for perfect race
        if (_worldPodiumScript.GetStars() == _selectedLevel.GetStarPotential())
        {
            // Sent in addition to the completion event when this race's stars equal the level's
            // star potential.
            string perfectRaceEventName = "Perfect Race (" + world + ")";
            analyticsDictionary = new Dictionary<string, object>
            {
                { "raceNumber", _selectedLevel.GetNumber() }
            };
            UnityEngine.Analytics.Analytics.CustomEvent(perfectRaceEventName, analyticsDictionary);
        }

        // check for new world unlocking (PODIUM CTA)
        if (CheckNewEpisodeUnlocking()) return;

        // Reached only if no new-world popup was scheduled. An unrated level outside cheat mode,
        // or a world star total below what the next level requires, shows only the world-selector
        // side; a world's last level and the remaining cases pass (true, true).
        if (_selectedLevel.GetStarRating() == 0 && _gameDataScript.IsGameCheatActive() == false)// <<if never completed & isn't race selector mode 
        {
            // podium => WorldSelector
            _worldPodiumScript.ShowButtonsPanel(true, false);
        }
        else if (_selectedLevel == _gameDataScript.GetLastLevelOfWorld(_selectedLevel.GetWorld()))
        {
            // if level is the last of the world
            WorldsEnum next = _gameDataScript.GetNextWorld(_selectedLevel.GetWorld());

            // if this was the last world
            if (next == WorldsEnum.none)
            {
                // podium => WorldSelector
                _worldPodiumScript.ShowButtonsPanel(true, false);
            }
            else if (_gameDataScript.GetEpisodeAvailability(next) == EpisodeAvailabilityEnum.unlocked)
            {
                // podium => WorldSelector / LevelSelector
                _worldPodiumScript.ShowButtonsPanel(true, true);
            }
            else if (_gameDataScript.GetEpisodeAvailability(next) == EpisodeAvailabilityEnum.purchase)
            {
                // podium => WorldSelector / LevelSelector
                _worldPodiumScript.ShowButtonsPanel(true, true);
            }
            else
            {
                // podium => WorldSelector / LevelSelector
                _worldPodiumScript.ShowButtonsPanel(true, true);
            }
        }
        else if (_gameDataScript.ComputeWorldStarRating(_selectedLevel.GetWorld()) < _gameDataScript.ComputeWorldStarRequiredToUnlockNextLevel(_selectedLevel.GetWorld(), _selectedLevel))
        {
            // podium => WorldSelector
            _worldPodiumScript.ShowButtonsPanel(true, false);
        }
        else
        {
            // podium => WorldSelector / LevelSelector
            _worldPodiumScript.ShowButtonsPanel(true, true);
        }
    }

    /// <summary>
    /// Returns true only outside cheat mode, when this is the world's last level, it went from
    /// unrated to rated in this race, and a next world exists that is either unlocked by
    /// acquisition type or needs buying.
    /// </summary>
    private bool CheckNewEpisodeUnlocking()
    {
        if (_gameDataScript.IsGameCheatActive() == true) return false;

        if (_selectedLevel == _gameDataScript.GetLastLevelOfWorld(_selectedLevel.GetWorld()))
        {
            // Uses the rating captured in OnPodiumFeedbackDone, so the popup comes only the first
            // time the last level gets a rating.
            if (_selectedLevelPreviousRating == 0 && _selectedLevel.GetStarRating() > 0)
            {
                WorldsEnum next = _gameDataScript.GetNextWorld(_selectedLevel.GetWorld());

                // next exists?
                if (next != WorldsEnum.none)
                {
                    // unlocked or to buy
                    if (_gameDataScript.GetEpisodeAcquisitionType(next) == EpisodeAcquisitionTypeEnum.unlocked || _gameDataScript.DoesEpisodeNeedToBeBought(next))
                    {
                        // Moving the selection here makes the popup, and later world-menu loads,
                        // use the new world.
                        ChangeSelectedWorld(next);
                        // Invoke finds the method by its name string, so renaming
                        // NewWorldPopupDelayTimer would break this without a compile error.
                        Invoke("NewWorldPopupDelayTimer", 1.5f);
                        return true;
                    }
                }
            }
        }
        return false;
    }

    private void NewWorldPopupDelayTimer()
    {
        // Reads the selection that CheckNewEpisodeUnlocking changed to the next world 1.5 s
        // earlier.
        _worldPodiumScript.ShowWorldUnlockPopup(_selectedWorldName);
    }

    // called from WorldPodium when clicking the CTA on the new world unlocking popup
    public void OnShowcaseNewWorld(WorldsEnum aWorld)
    {
        SceneManager.LoadScene("sceneMain");
    }

    public static bool IsDeviceiPhoneX(bool aIsTutorialScreen = false)
    {
        return false;
    }

    private void SetUpOptionsMenu()
    {
        // The canvas and back-button adjustments apply only when IsDeviceiPhoneX returns true.
        if (IsDeviceiPhoneX())
        {
            // A matchWidthOrHeight of 0.36 scales the canvas mostly by width, with some weight on
            // height.
            GameObject.Find("Canvas").GetComponent<CanvasScaler>().matchWidthOrHeight = 0.36f;
            GameObject backButton = GameObject.Find("BackButton");
            // Shifts the back button sideways by MainMenuManager's constant and keeps its vertical
            // position.
            backButton.GetComponent<RectTransform>().anchoredPosition = new Vector2(backButton.GetComponent<RectTransform>().anchoredPosition.x + MainMenuManager.K_IPHONEX_NAVBUTTON_SHIFT_X, backButton.GetComponent<RectTransform>().anchoredPosition.y);
        }
    }

    #endregion
}
