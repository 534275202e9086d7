/*
 * Drives the menu scenes, the per-world level grid and GameData's star and world-unlock rules
 * through the booted game, asserting on scene names, button states and computed values.
 * RegisterGrid registers a builder for a world's menu scene, so Main.OnWorldButton loads a
 * LevelSelector hierarchy made here. After a frame, Grid, States, Shown, Index and Number read
 * that hierarchy back. Scores set with CheckAndSetBestScore before the menu opens decide what each
 * button shows. Each test calls Boot first, and navigation tests register the race and podium
 * scenes before moving between them.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static LevelButton.State;
using static WorldsEnum;
using static EpisodeAvailabilityEnum;

public class MenuAndLevelGridTests : GameTest
{
    /// <summary>
    /// The four worlds in GetNextWorld order, stadium to city to forest to mines, as the last test
    /// asserts.
    /// </summary>
    static readonly WorldsEnum[] Worlds = { stadium, city, forest, mines };

    /// <summary>
    /// Escape is held for one frame and released for another, so each call is one full press and
    /// release.
    /// </summary>
    static void Back() { Host.SetKey(KeyCode.Escape, true); Frames(1); Host.SetKey(KeyCode.Escape, false); Frames(1); }

    /// <summary>
    /// SceneManager.LoadScene takes effect on the following frame, hence the single frame before
    /// callers read ActiveScene.
    /// </summary>
    static void Load(string aScene) { SceneManager.LoadScene(aScene); Frames(1); }

    /// <summary>
    /// Thirty seconds of game time is the allowance for a race to finish; the podium must be the
    /// active scene afterwards.
    /// </summary>
    static void ToPodium() { Seconds(30f); Assert.Equal("scenePodium", ActiveScene); }

    // LevelSelector with a LevelButton per level, TotalStarsCounter, RacePopup
    void RegisterGrid(WorldsEnum aWorld) => Host.RegisterScene("sceneWorldMenu_" + aWorld, () =>
    {
        // Buttons are created as children of the selector in level order, which Grid and every
        // index-based assertion rely on.
        LevelSelector lGrid = Make<LevelSelector>("LevelSelector");
        foreach (Level lLevel in Data.GameLevels.Where(lLevel => lLevel.GetWorld() == aWorld))
        {
            // Child order under each button matters. Shown emits one digit per child, and the
            // tests reach Number, StarCounter, UnlockRequirements and TutorialMarker as children 0
            // to 3, so inserting a child shifts every expectation.
            GameObject lButton = Make("Level", lGrid.transform, typeof(Image), typeof(Button), typeof(AudioSource), typeof(LevelButton));
            // A 0.2 s clip gives the tap sound a length, so the popup test can see it still
            // playing on the tap frame.
            lButton.GetComponent<AudioSource>().clip = Clip(0.2f);
            Make<Text>("Number", lButton.transform);
            // The Potential child is named after the level's star potential and holds one Star
            // image per potential star.
            Transform lPotential = Make("Potential" + lLevel.GetStarPotential(), Make<LevelButtonStarCounter>("StarCounter", lButton.transform).transform).transform;
            for (int i = 0; i < lLevel.GetStarPotential(); i++) Make<Image>("Star", lPotential);
            LevelButtonUnlockRequirements lRequired = Make<LevelButtonUnlockRequirements>("UnlockRequirements", lButton.transform);
            // The requirement text is wired by field name; the grid test reads it back as
            // GetChild(2).GetChild(0).
            Set(lRequired, "textField", Make<Text>("Value", lRequired.transform));
            Make<Image>("TutorialMarker", lButton.transform);
        }
        // The total counter has no parent and is later found by its object name.
        Set(lGrid, "totalStarsCounter", Make("TotalStarsCounter", null, typeof(Text), typeof(TotalStarsCounter)).GetComponent<TotalStarsCounter>());
        Set(lGrid, "racePopup", MakeRacePopup());
        // Index resolves sprites against this same resource set, so both must load from
        // buttonstars.
        lGrid.LevelButtonSprites = Resources.LoadAll<Sprite>("buttonstars");
    });

    /// <summary>
    /// GameObject.Find matches active objects by name; the selector's direct children are the level
    /// buttons.
    /// </summary>
    static Transform[] Grid() => GameObject.Find("LevelSelector").transform.Cast<Transform>().ToArray();

    /// <summary>
    /// Reads each button's _state field in grid order.
    /// </summary>
    static LevelButton.State[] States() => Grid().Select(lButton => (LevelButton.State)Get(lButton.GetComponent<LevelButton>(), "_state")).ToArray();

    // Number, StarCounter, UnlockRequirements, TutorialMarker shown; Button enabled
    static string Shown(Transform aButton) => string.Concat(aButton.Cast<Transform>().Select(lChild => lChild.gameObject.activeSelf ? 1 : 0)) + (aButton.GetComponent<Button>().enabled ? 1 : 0);

    /// <summary>
    /// Position of the image's sprite within the buttonstars set, or -1 when the sprite is not in
    /// it.
    /// </summary>
    static int Index(Component aImage) => Array.IndexOf(Resources.LoadAll<Sprite>("buttonstars"), aImage.GetComponent<Image>().sprite);

    /// <summary>
    /// Text and colour of child 0, the Number text.
    /// </summary>
    static (string, Color) Number(Transform aButton) => (aButton.GetChild(0).GetComponent<Text>().text, aButton.GetChild(0).GetComponent<Text>().color);

    [Fact]
    public void MainRoutesTheMenusAndEscapeGoesBackFromEachScene()
    {
        Boot();
        RegisterRaceScenes();
        RegisterPodiumScene();
        // Tapping race leads to the worlds scene. Choosing city opens its menu and makes city the
        // selected world, which later Escape presses return to.
        Make<RaceButton>("RaceButton").OnTap();
        Frames(1);
        Assert.Equal("sceneWorlds", ActiveScene);
        Main.OnWorldButton(city);
        Frames(1);
        Assert.Equal("sceneWorldMenu_city", ActiveScene);

        // From every world menu, options, tutorials and the countdown, Escape leads to sceneMain.
        // A level tutorial instead returns to the selected world's menu.
        foreach (string lScene in Worlds.Select(lWorld => "sceneWorldMenu_" + lWorld).Append("sceneOptions").Append("sceneTutorials").Append("sceneCountdown"))
        {
            Load(lScene);
            Back();
            Assert.Equal("sceneMain", ActiveScene);
        }
        Load("sceneTutorial_Hazard_Swap");
        Back();
        Assert.Equal("sceneWorldMenu_city", ActiveScene);

        // City level 3 must reach sceneGame within 1.5 s, and Escape from the game goes back to
        // the city menu.
        Main.OnLevelSelected(LevelOf(city, 3));
        Seconds(1.5f);
        Assert.Equal("sceneGame", ActiveScene);
        Back();
        Assert.Equal("sceneWorldMenu_city", ActiveScene);
        // Replay from the menu runs the race again to the podium, and Escape from the podium
        // returns to main.
        Main.OnReplayLevelButton();
        ToPodium();
        Back();
        Assert.Equal("sceneMain", ActiveScene);
    }

    [Fact]
    public void TheGridShowsLevelsAvailableLockedByStarsOrHiddenAfterTheFirstWithoutStars()
    {
        Boot();
        RegisterGrid(city);
        // Stars 5 + 1 + 1 give the total of 7. Level 4 needs 8 (shown on its requirement text), so
        // it is LOCKED. Level 5 after it, with no stars, is HIDDEN.
        LevelOf(city, 1).CheckAndSetBestScore(5);
        LevelOf(city, 2).CheckAndSetBestScore(1);
        LevelOf(city, 3).CheckAndSetBestScore(1);
        Main.OnWorldButton(city);
        Frames(1);

        Transform[] lButtons = Grid();
        Assert.Equal("7", GameObject.Find("TotalStarsCounter").GetComponent<Text>().text);
        Assert.Equal(new[] { AVAILABLE, AVAILABLE, AVAILABLE, LOCKED, HIDDEN }, States());
        // Digits follow the child order, then the Button's enabled flag. Available levels show
        // number and stars, locked ones only their requirement, and hidden ones only the tutorial
        // marker, each with the Button disabled.
        Assert.Equal(new[] { "11011", "11011", "11001", "00100", "00010" }, lButtons.Select(Shown));
        // Expected button sprite indices; locked and hidden buttons both use index 0.
        Assert.Equal(new[] { 4, 4, 2, 0, 0 }, lButtons.Select(Index));
        Assert.Equal(new[] { "33333", "355555", "322222" }, lButtons.Take(3).Select(lButton => string.Concat(lButton.GetChild(1).Cast<Transform>().Skip(1).Select(Index))));
        // Level 3's number is expected in the dark colour, while levels 1 and 2 stay white.
        Assert.Equal(new[] { ("1", Color.white), ("2", Color.white), ("3", new Color(59 / 256f, 56 / 256f, 53 / 256f)) }, lButtons.Take(3).Select(Number));
        Assert.Equal("8", lButtons[3].GetChild(2).GetChild(0).GetComponent<Text>().text);
        // The hidden button's marker is tinted with this colour.
        Assert.Equal(new Color(194 / 256f, 184 / 256f, 175 / 256f), lButtons[4].GetChild(3).GetComponent<Image>().color);
    }

    [Fact]
    public void TappingAnAvailableLevelPlaysItsSoundThenOpensTheRacePopupTillCancel()
    {
        Boot();
        RegisterGrid(stadium);
        // A single star on stadium 1 leaves level 2 LOCKED, so its tap must do nothing.
        LevelOf(stadium, 1).CheckAndSetBestScore(1);
        Main.OnWorldButton(stadium);
        Frames(1);
        Transform[] lButtons = Grid();
        RacePopup lPopup = (RacePopup)Get(GameObject.FindObjectOfType<LevelSelector>(), "racePopup");
        Assert.Equal(LOCKED, States()[1]);

        // The locked tap comes first to show it neither sounds nor opens the popup. The available
        // tap plays its sound on the same frame.
        lButtons[1].GetComponent<LevelButton>().OnTap();
        lButtons[0].GetComponent<LevelButton>().OnTap();
        Assert.False(lButtons[1].GetComponent<AudioSource>().isPlaying);
        Assert.True(lButtons[0].GetComponent<AudioSource>().isPlaying);
        // The popup opens between 0.15 s and 0.25 s after the tap and carries the tapped Level.
        // Every grid button stays non-interactable until cancel.
        Seconds(0.15f);
        Assert.False(lPopup.gameObject.activeSelf);
        Seconds(0.1f);
        Assert.True(lPopup.gameObject.activeSelf);
        Assert.Same(LevelOf(stadium, 1), Get(lPopup, "level"));
        Assert.All(lButtons, lButton => Assert.False(lButton.GetComponent<Button>().interactable));

        lPopup.OnCancelTap();
        Assert.False(lPopup.gameObject.activeSelf);
        Assert.All(lButtons, lButton => Assert.True(lButton.GetComponent<Button>().interactable));
    }

    [Fact]
    public void TheCheatOpensEveryLevelOfTheSelectedWorldButWorldsToBuyStayToBuy()
    {
        Boot();
        RegisterGrid(city);
        Main.OnWorldButton(city);
        Frames(1);
        Assert.Equal(HIDDEN, States()[1]);

        // The cheat makes every city level AVAILABLE without granting stars, since stadium's
        // rating stays 0, and it leaves the store worlds at purchase.
        Main.OnUnlockButton();
        Frames(1);
        Assert.True(Data.IsGameCheatActive());
        Assert.All(States(), lState => Assert.Equal(AVAILABLE, lState));
        Assert.Equal(0, Data.ComputeWorldStarRating(stadium));
        Assert.Equal(new[] { purchase, purchase }, new[] { forest, mines }.Select(Data.GetEpisodeAvailability));
    }

    [Fact]
    public void ALevelsTutorialComesBeforeTheCountdownButNotOnReplay()
    {
        Boot();
        RegisterRaceScenes();
        RegisterPodiumScene();
        Main.OnWorldButton(stadium);
        // Stadium 1 routes through the how-to-play tutorial first. Next leads to the countdown and
        // records that tutorial in _availableTutorials, and a replay skips it.
        Main.OnLevelSelected(LevelOf(stadium, 1));
        Frames(1);
        Assert.Equal("sceneTutorial_HowToPlay", ActiveScene);

        Main.OnTutorialNext();
        Frames(1);
        Assert.Equal("sceneCountdown", ActiveScene);
        Assert.Equal(new[] { TutorialsEnum.Tutorial_HowToPlay }, Get(Data, "_availableTutorials"));
        ToPodium();
        Main.OnReplayLevelButton();
        Frames(1);
        Assert.Equal("sceneCountdown", ActiveScene);
    }

    [Fact]
    public void EachLevelNeedsHalfThePotentialsBeforeItRoundedDownFromItsWorldsStars()
    {
        Boot();
        // Half the potential, rounded down: 1 gives 0, 5 gives 2, 6 gives 3, 7 gives 3.
        Assert.Equal(new[] { 0, 2, 3, 3 }, new[] { 1, 5, 6, 7 }.Select(Data.ComputeStarRequirementRatio));
        Level[] lCity = Enumerable.Range(1, 5).Select(i => LevelOf(city, i)).ToArray();
        // Thresholds grow by 2, 3, 3, 2, 3, a running sum of per-level halves; each is what
        // unlocks the level after.
        Assert.Equal(new[] { 2, 5, 8, 10, 13 }, lCity.Select(lLevel => Data.ComputeWorldStarRequiredToUnlockNextLevel(city, lLevel)));
        // Only city scores count towards city, so 5 + 3 = 8 and the stadium 4 is ignored.
        LevelOf(stadium, 1).CheckAndSetBestScore(4);
        lCity[0].CheckAndSetBestScore(5);
        lCity[1].CheckAndSetBestScore(3);
        Assert.Equal(8, Data.ComputeWorldStarRating(city));
        // Earned stars stay 8 while each later level adds its potential to the whole, so the
        // whole-number percentages fall.
        Assert.Equal(new[] { 100, 72, 47, 36, 28 }, lCity.Select(lLevel => Data.GetEpisodeStarCompletionPercentageUpToLevel(city, lLevel)));
    }

    [Fact]
    public void FreeWorldsOpenWithStarsOnTheLastLevelBeforeAndOthersStayToBuy()
    {
        Boot();
        Assert.Same(LevelOf(city, 5), Data.GetLastLevelOfWorld(city));
        // The last world, mines, has no next world, and none maps to none.
        Assert.Equal(new[] { city, forest, mines, none, none }, Worlds.Append(none).Select(Data.GetNextWorld));
        Assert.Equal("unlocked unlocked purchase purchase", string.Join(" ", Worlds.Select(Data.GetEpisodeAcquisitionType)));

        EpisodeAvailabilityEnum[] Availability() => Worlds.Select(Data.GetEpisodeAvailability).ToArray();
        // Five stars on stadium 4 do not open city; city unlocks once stadium's last level, 5, has
        // stars. Stars on city 5 still leave forest and mines at purchase.
        LevelOf(stadium, 4).CheckAndSetBestScore(5);
        Assert.Equal(new[] { unlocked, locked, purchase, purchase }, Availability());
        LevelOf(stadium, 5).CheckAndSetBestScore(1);
        LevelOf(city, 5).CheckAndSetBestScore(1);
        Assert.Equal(new[] { unlocked, unlocked, purchase, purchase }, Availability());
    }
}
