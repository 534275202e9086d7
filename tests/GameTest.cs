using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The engine's state is global: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Boots the game as the example does and builds in code the few scene objects and prefabs a test
/// needs (the engine's scenes and prefabs are assets that are not written).
/// </summary>
public abstract class GameTest : IDisposable
{
    protected GameData Data;
    protected Main Main;
    protected AudioSource Music;

    protected GameTest() => Host.Reset();

    public void Dispose() => Host.Reset();

    protected static string ActiveScene => SceneManager.GetActiveScene().name;

    /// <summary>GameData, then Scripts with Main and its MusicPlayer; Main loads sceneMain.</summary>
    protected void Boot()
    {
        Data = new GameObject("GameData").AddComponent<GameData>();
        GameObject lScripts = new GameObject("Scripts");
        GameObject lMusicPlayer = Make("MusicPlayer", lScripts.transform);
        Music = lMusicPlayer.AddComponent<AudioSource>();
        Music.clip = Clip(120f);
        Music.loop = true;
        Main = lScripts.AddComponent<Main>();
        Frames(2);
    }

    protected static void Frames(int aCount, float aDeltaTime = 1f / 60f)
    {
        for (int i = 0; i < aCount; i++) Host.RunFrame(aDeltaTime);
    }

    protected static void Seconds(float aSeconds, float aDeltaTime = 0.05f) => Frames((int)Math.Ceiling(aSeconds / aDeltaTime - 1e-3), aDeltaTime);

    protected static AudioClip Clip(float aSeconds) => AudioClip.Create("clip", (int)(aSeconds * 1000), 1, 1000, false);

    protected static GameObject Make(string aName, Transform aParent = null, params Type[] aComponents)
    {
        // parented first, so that under an inactive parent the components do not wake yet
        GameObject lObject = new GameObject(aName);
        lObject.transform.SetParent(aParent, false);
        foreach (Type lType in aComponents) lObject.AddComponent(lType);
        return lObject;
    }

    protected static T Make<T>(string aName, Transform aParent = null) where T : Component => Make(aName, aParent, typeof(T)).GetComponent<T>();

    /// <summary>Sets a field, private or serialized, as the engine fills it from a scene.</summary>
    /// <summary>aTarget is the object, or the type for a static field.</summary>
    protected static void Set(object aTarget, string aField, object aValue) => Field(aTarget, aField).SetValue(aTarget is Type ? null : aTarget, aValue);

    protected static object Get(object aTarget, string aField) => Field(aTarget, aField).GetValue(aTarget is Type ? null : aTarget);

    static FieldInfo Field(object aTarget, string aField)
    {
        Type aType = aTarget as Type ?? aTarget.GetType();
        for (Type lType = aType; lType != null; lType = lType.BaseType)
            if (lType.GetField(aField, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic) is FieldInfo lField) return lField;
        throw new ArgumentException(aType.Name + " has no field " + aField);
    }

    protected Level LevelOf(WorldsEnum aWorld, int aNumber) => Data.GameLevels.First(lLevel => lLevel.GetWorld() == aWorld && lLevel.GetNumber() == aNumber);

    protected static Camera MainCamera()
    {
        Camera lCamera = Make<Camera>("Main Camera");
        lCamera.gameObject.tag = "MainCamera";
        return lCamera;
    }

    protected static GameObject Canvas(float aWidth = 2048f, float aHeight = 1536f)
    {
        GameObject lCanvas = Make("Canvas", null, typeof(Canvas), typeof(CanvasScaler));
        lCanvas.GetComponent<RectTransform>().sizeDelta = new Vector2(aWidth, aHeight);
        return lCanvas;
    }

    protected static Image Fade() => Make("SceneFadeInOut", null, typeof(Image), typeof(SceneFadeInOut)).GetComponent<Image>();

    /// <summary>
    /// A prefab for each racer, named after it: runners, the champion a flyer, the crash dummy a
    /// swimmer; PodiumFloating off until the podium turns it on.
    /// </summary>
    protected static void RegisterRacers()
    {
        foreach (RacersEnum lName in Enum.GetValues(typeof(RacersEnum)))
            Host.RegisterPrefab(lName.ToString(), () =>
            {
                Type lBody = lName == RacersEnum.champion ? typeof(Flyer) : lName == RacersEnum.crashdummy ? typeof(Swimmer) : typeof(Runner);
                GameObject lRacer = new GameObject(lName.ToString(), typeof(Racer), typeof(SpriteRenderer), typeof(BoxCollider2D), lBody, typeof(PodiumFloating));
                lRacer.tag = lBody == typeof(Flyer) ? "tagFlyer" : lBody == typeof(Swimmer) ? "tagSwimmer" : "tagRunner";
                lRacer.GetComponent<PodiumFloating>().enabled = false;
                lRacer.GetComponent<BoxCollider2D>().size = new Vector2(40f, 30f);
                return lRacer;
            });
    }

    /// <summary>sceneCountdown (LoadingDots), sceneGame (camera, fade, World, HazardPanel) and the prefabs they load.</summary>
    protected static void RegisterRaceScenes()
    {
        RegisterRacers();
        Host.RegisterPrefab("HazardButton", () =>
        {
            GameObject lButton = new GameObject("HazardButton", typeof(Image), typeof(AudioSource), typeof(HazardButton));
            lButton.GetComponent<AudioSource>().clip = Clip(1f);
            Make<Image>("Center", lButton.transform);
            Make<Text>("Counter", lButton.transform);
            Make<Text>("Label", lButton.transform);
            return lButton;
        });
        Host.RegisterScene("sceneCountdown", () => Make<LoadingDots>("LoadingDots"));
        Host.RegisterScene("sceneGame", () =>
        {
            MainCamera();
            Fade();
            Canvas();
            Make("World", null, typeof(AudioSource), typeof(World));
            Make("HazardPanel", null, typeof(RectTransform), typeof(AudioSource), typeof(HazardPanel));
        });
    }

    protected static readonly string[] PodiumMarkers = { "racerMarker_Gold", "racerMarker_Silver", "racerMarker_Bronze", "racerMarker_NoStarGoodGuys",
        "bonusPodiumMarker_Single", "bonusPodiumMarker_Double1", "bonusPodiumMarker_Double2", "bonusRacerMarker_Single", "bonusRacerMarker_Double1", "bonusRacerMarker_Double2" };
    protected static readonly string[] MiniStars = { "MiniStarGold1", "MiniStarGold2", "MiniStarGold3", "MiniStarSilver1", "MiniStarSilver2", "MiniStarBronze", "MiniStarLast", "MiniStarCrash" };

    /// <summary>
    /// scenePodium: camera, fade, World (WorldPodium with its jingles), Podium with its markers (set apart), tags
    /// and mini stars, an eight-slot StarCounter, ButtonsPanel with NextButton, NewWorldPopup,
    /// HighScoreStamp and a wired PodiumLocalizer; the prefabs the podium loads.
    /// </summary>
    protected static void RegisterPodiumScene()
    {
        RegisterRacers();
        foreach (string lName in new[] { "MiniStar", "PositionTag", "LastRacerPodium", "CrashPodium" })
            Host.RegisterPrefab(lName, () => new GameObject(lName, typeof(SpriteRenderer)));
        Host.RegisterScene("scenePodium", () =>
        {
            MainCamera();
            Fade();
            Canvas();
            WorldPodium lWorld = Make("World", null, typeof(AudioSource), typeof(WorldPodium)).GetComponent<WorldPodium>();
            Set(lWorld, "scoreJingle", AudioClip.Create("score", 1000, 1, 1000, false));
            Set(lWorld, "bestScoreJingle", AudioClip.Create("best", 2000, 1, 1000, false));
            Make("Podium", null, typeof(AudioSource), typeof(Podium));
            foreach (string lName in PodiumMarkers.Concat(MiniStars).Concat(new[] { "LastRacerTag", "CrashedRacerTag" })) Make<SpriteRenderer>(lName);
            for (int i = 0; i < PodiumMarkers.Length; i++) GameObject.Find(PodiumMarkers[i]).transform.position = new Vector3(100 * i, 10 * i);
            StarCounter lCounter = Make<StarCounter>("StarCounter");
            for (int i = 0; i < 8; i++) Make<SpriteRenderer>("Slot" + i, lCounter.transform);
            GameObject lPanel = Make("ButtonsPanel", null, typeof(RectTransform));
            Make("NextButton", lPanel.transform);
            GameObject lPopup = Make("NewWorldPopup");
            GameObject lStamp = Make("HighScoreStamp", null, typeof(Image), typeof(AudioSource));

            PodiumLocalizer lLocalizer = Make<PodiumLocalizer>("PodiumLocalizer");
            lLocalizer.NewHighscoreStamp = lStamp;
            lLocalizer.LastRacerTag = GameObject.Find("LastRacerTag");
            lLocalizer.CrashingTag = GameObject.Find("CrashedRacerTag");
            foreach (string lText in new[] { "LastRacerPopupTitle1", "LastRacerPopupTitle2", "LastRacerPopupDescription", "LastRacerPopupOkButtonLabel",
                "CrashingPopupTitle1", "CrashingPopupTitle2", "CrashingPopupDescription", "CrashingPopupOkButtonLabel" })
                Set(lLocalizer, lText, Make<Text>(lText));
            foreach (string lText in new[] { "NewEpisodePopupTitle", "NewEpisodePopupDescription", "NewEpisodePopupOkButtonLabel" })
                Set(lLocalizer, lText, Make<Text>(lText, lPopup.transform));
        });
    }

    /// <summary>
    /// A hidden RacePopup wired as in the level grid scene: stamina meter (five points), play and
    /// movie buttons, texts, go/cancel/power-up buttons, the power-up lottery (the five hazard
    /// sprites), a loading mark, a hidden ErrorPopUp and the CTCanvas prefab as its ad widget.
    /// </summary>
    protected static RacePopup MakeRacePopup()
    {
        Host.RegisterPrefab("CTCanvas", () => new GameObject("CTCanvas", typeof(CTCanvas)));
        GameObject lRoot = Make("RacePopup");
        lRoot.SetActive(false);
        RacePopup lPopup = lRoot.AddComponent<RacePopup>();
        StaminaManager lMeter = Make<StaminaManager>("StaminaMeter", lRoot.transform);
        for (int i = 0; i < GameData.K_MAX_STAMINA; i++) Make("Point" + i, lMeter.transform);
        Set(lPopup, "staminaMeter", lMeter);
        Set(lPopup, "movieButton", Make("MovieButton", lRoot.transform));
        Set(lPopup, "playButton", Make<Image>("PlayButton", lRoot.transform));
        Set(lPopup, "loading", Make("Loading", lRoot.transform));
        foreach (string lText in new[] { "popupDescription", "popupTitle", "powerUpDescription" }) Set(lPopup, lText, Make<Text>(lText, lRoot.transform));
        foreach (string lButton in new[] { "goButton", "cancelButton", "powerUpButton" }) Set(lPopup, lButton, Make<Button>(lButton, lRoot.transform));

        PowerUpLottery lLottery = Make("PowerUpLottery", lRoot.transform, typeof(Image), typeof(PowerUpLottery)).GetComponent<PowerUpLottery>();
        Set(lLottery, "powerUps", new[] { "boost", "slow", "knockout", "swap", "ghost" }.Select(lHazard => Resources.Load<Sprite>("button_hazard/button_hazard_center_" + lHazard)).ToArray());
        Set(lLottery, "goButton", Get(lPopup, "goButton"));
        Set(lLottery, "cancelButton", Get(lPopup, "cancelButton"));
        Set(lPopup, "powerUpLottery", lLottery);

        GameObject lError = Make("ErrorPopUp");
        lError.SetActive(false);
        ErrorPopUp lErrorPopUp = lError.AddComponent<ErrorPopUp>();
        Set(lErrorPopUp, "messageText", Make<Text>("Message", lError.transform));
        Set(lPopup, "errorPopUp", lErrorPopUp);
        Set(lPopup, "adWidgetPrefab", Resources.Load<CTCanvas>("CTCanvas"));
        return lPopup;
    }
}
