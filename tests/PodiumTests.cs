/*
 * Checks the podium scene that follows a race: which mini stars light for a ranking and crash
 * state, and where racers and tags are placed. It also covers the timing of the star count-up,
 * stamp and buttons panel, the best-score and world-unlock outcomes, and where the buttons lead.
 * Show writes the race outcome into Main's fields by name, loads scenePodium and reports the lit
 * stars. End waits for the buttons panel and summarises stamp, jingle and button, and Run joins
 * the two. Scores persist across calls within a test, so the order of calls matters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static CrashDummyStatesEnum;
using static RacersEnum;
using static WorldsEnum;

public class PodiumTests : GameTest
{
    /// <summary>
    /// Receives Console output from Open onwards; tests search it for the logged race lines.
    /// </summary>
    System.IO.StringWriter _log;

    void Open()
    {
        Boot();
        RegisterPodiumScene();
        // Console.SetOut replaces the process-wide writer, so output from every later call lands
        // in this fresh log.
        Console.SetOut(_log = new System.IO.StringWriter());
    }

    // the podium after the race; returns the mini stars lit
    string Show(WorldsEnum aWorld, int aNumber, CrashDummyStatesEnum aCrash, params RacersEnum[] aRanking)
    {
        // The outcome is written before LoadScene so it is in place when the podium starts on the
        // next frame.
        Set(Main, "_selectedLevel", LevelOf(aWorld, aNumber));
        Set(Main, "_rankedRacers", aRanking.ToList());
        Set(Main, "_crashDummyEndRaceState", aCrash);
        Main.ChangeSelectedWorld(aWorld);
        UnityEngine.SceneManagement.SceneManager.LoadScene("scenePodium");
        Frames(1);
        // Each mini star showing podiumstar_on contributes its index, so "346" means stars 3, 4
        // and 6 are lit. A null sprite counts as off.
        return string.Concat(MiniStars.Select((lName, i) => Find<SpriteRenderer>(lName).sprite?.name == "podiumstar_on" ? i + "" : ""));
    }

    // stars won, then stamp, jingle and next button
    string Run(WorldsEnum aWorld, int aNumber, CrashDummyStatesEnum aCrash, params RacersEnum[] aRanking) => Show(aWorld, aNumber, aCrash, aRanking).Length + " " + End();

    string End()
    {
        Until(() => Panel.activeSelf);
        // Produces strings such as "stamp best next": the stamp only when its image is enabled,
        // then the World clip's name, then which button is active.
        return (Find<Image>("HighScoreStamp").enabled ? "stamp " : "") + Find<AudioSource>("World").clip.name + (Ui("_nextButton").activeSelf ? " next" : " back");
    }

    static float Until(Func<bool> aDone)
    {
        float lStart = Time.time;
        // Runs at most 400 frames of 0.05 s, about 20 s of game time, stopping once the condition
        // holds. It returns the elapsed game time, which timing tests compare within 0.06 s.
        for (int i = 0; i < 400 && !aDone(); i++) Frames(1, .05f);
        return Time.time - lStart;
    }

    static GameObject Panel => Ui("_buttonsPanel");
    static GameObject Popup => Ui("_newWorldPopup");
    static GameObject Ui(string aField) => (GameObject)Get(Find<WorldPodium>("World"), aField);
    /// <summary>
    /// GameObject.Find only returns active objects, so deactivated podium elements cannot be looked
    /// up this way.
    /// </summary>
    static T Find<T>(string aName) => GameObject.Find(aName).GetComponent<T>();
    static string Episode => Find<Text>("NewEpisodePopupDescription").text;
    static float Y(string aName) => GameObject.Find(aName).transform.position.y;

    /// <summary>
    /// x must match exactly, while y may be within 3 units either way to allow for bobbing.
    /// </summary>
    static void At(string aName, float aX, float aY)
    {
        Assert.Equal(aX, GameObject.Find(aName).transform.position.x);
        Assert.InRange(Y(aName), aY - 3, aY + 3);
    }

    [Fact]
    public void ThePodiumPlacesTheRankingLightsTheStarsWonAndTheRacersBob()
    {
        Open();
        Assert.Equal("346", Show(forest, 2, crashed, ghost, ritsuki, crashdummy, fumiki, champion));
        At("ghost(Clone)", 0, 12); At("ritsuki(Clone)", 100, 8); At("crashdummy(Clone)", 200, 35); At("fumiki(Clone)", 300, 28); At("shadow_silver", 100, 10);
        At("champion(Clone)", 800, 95); At("LastRacerPodium(Clone)", 500, 50); At("LastRacerTag", 503, 310);
        At("CrashPodium(Clone)", 600, 60); At("CrashedRacerTag", 603, 320);
        // The crashed dummy is read from the Podium's _crashedRacer field.
        SpriteRenderer lDummy = ((GameObject)Get(Find<Podium>("Podium"), "_crashedRacer")).GetComponent<SpriteRenderer>();

        string[] lBobbing = { "ghost(Clone)", "ritsuki(Clone)", "fumiki(Clone)", "champion(Clone)" };
        float[] lYs = lBobbing.Select(Y).ToArray();
        Frames(5, .05f);
        // After five frames the crashed dummy sits at (900, 105), faded to alpha 0.4 with its
        // crashed sprite. Every bobbing racer's y has moved.
        Assert.Equal((900f, 105f, .4f, "podium_crashdummy_crashed"), (lDummy.transform.position.x, lDummy.transform.position.y, lDummy.color.a, lDummy.sprite.name));
        Assert.All(lBobbing.Zip(lYs), lPair => Assert.NotEqual(lPair.Second, Y(lPair.First)));
        List<string> lTags = new List<string>();
        // Each tag found is recorded and then deactivated, so the next Find returns another one
        // until none is active. Tags sit 3 units right of the first four racers.
        for (GameObject lTag; (lTag = GameObject.Find("PositionTag(Clone)")) != null; lTag.SetActive(false)) lTags.Add(lTag.GetComponent<SpriteRenderer>().sprite.name + "@" + lTag.transform.position.x);
        Assert.Equal("tag_1@3 tag_2@103 tag_3@203 tag_4@303", string.Join(" ", lTags));
    }

    [Fact]
    public void AfterTheFadeInStarsFlyOneByOneThenANewBestGrowsTheStampAndIsReported()
    {
        Open();
        // A prior best of 2 makes this run's 5 stars a new best.
        LevelOf(stadium, 2).CheckAndSetBestScore(2);
        Show(stadium, 2, nodummy, ritsuki, fumiki, ghost);
        StarCounter lCounter = Find<StarCounter>("StarCounter");
        Image lStamp = Find<Image>("HighScoreStamp");
        // The panel reaches 234 in about 1 s, the first star lands 0.6 s later and the second 0.3
        // s after that.
        Assert.Equal(1, Until(() => Panel.GetComponent<RectTransform>().anchoredPosition.y == 234), .06);
        Assert.Equal(.6, Until(() => lCounter.GetCount() == 1), .06);
        Assert.Equal(.3, Until(() => lCounter.GetCount() == 2), .06);
        Until(() => lStamp.enabled);
        // When the stamp appears, counter and rating are both 5, the stamp is at scale 0.1 and the
        // panel is hidden. The panel follows 0.4 s later, with the stamp at full size and the best
        // jingle playing.
        Assert.Equal((5, 5, .1f, false), (lCounter.GetCount(), LevelOf(stadium, 2).GetStarRating(), lStamp.transform.localScale.x, Panel.activeSelf));
        Assert.Equal(.4, Until(() => Panel.activeSelf), .06);
        Assert.Equal(("stamp best next", 1f, true), (End(), lStamp.transform.localScale.x, Find<AudioSource>("World").isPlaying));
        Assert.Contains("Race Completed (stadium) {raceNumber=2, raceStarsThisTime=5, raceStarRating=5, episodeStar%SoFar=50}", _log.ToString());
        Assert.Contains("Perfect Race (stadium) {raceNumber=2}", _log.ToString());
    }

    [Fact]
    public void TheEndingKeepsTheBestScoreAndOffersTheNextLevelWhenOpenOrAfterAWorldButTheLast()
    {
        Open();
        // City 5 gets a star up front so the city-5 run below is measured against an existing
        // score.
        LevelOf(city, 5).CheckAndSetBestScore(1);
        // Progress carries over between runs. Stadium 2 earns 3, then 4 (a new best, stamped), 4
        // again (no stamp), then 3, which is logged with rating 4, the kept best. From the first 4
        // onwards next is offered, and mines, the last world, offers only back.
        Assert.Equal(new[] { "0 score back", "3 score back", "4 stamp best next", "4 score next", "3 score next", "6 stamp best next", "6 score back" }, new[] {
            Run(forest, 2, crashed, ghost, champion, crashdummy, ritsuki, fumiki),
            Run(stadium, 2, nodummy, ghost, ritsuki, fumiki),
            Run(stadium, 2, nodummy, ritsuki, ghost, fumiki),
            Run(stadium, 2, nodummy, ritsuki, ghost, fumiki),
            Run(stadium, 2, nodummy, ghost, ritsuki, fumiki),
            Run(city, 5, nodummy, ritsuki, fumiki, ghost, champion),
            Run(mines, 4, clean, ritsuki, fumiki, ghost, champion, crashdummy) });
        Assert.Contains("(stadium) {raceNumber=2, raceStarsThisTime=3, raceStarRating=4, episodeStar%SoFar=40}", _log.ToString());
        Assert.DoesNotContain("Perfect Race (stadium)", _log.ToString());
        // Adding to the StarCounter directly, after a show that sets no new best, must still end
        // without the stamp.
        Show(stadium, 2, nodummy, ghost, ritsuki, fumiki);
        Find<StarCounter>("StarCounter").Add(9);
        Assert.Equal("score next", End());
    }

    [Fact]
    public void AWorldsFirstCompletionSelectsTheNextWorldAndShowsItsPopupUnlessTheCheatIsOn()
    {
        Open();
        // Stadium 5's first completion opens the popup 1.5 s after its stars are stored. It also
        // selects city and keeps the buttons panel hidden.
        Show(stadium, 5, nodummy, ghost, ritsuki, fumiki, ghost);
        Until(() => LevelOf(stadium, 5).GetStarRating() > 0);
        Assert.Equal(1.5, Until(() => Popup.activeSelf), .06);
        Assert.Equal((city, false), (Main.GetSelectedWorldName(), Panel.activeSelf));
        Assert.Equal("Episode 2 is open!\nNew races are waiting for you.", Episode);
        Find<WorldPodium>("World").OnNewWorldPopupButton();
        Frames(1);
        Assert.Equal("sceneMain", ActiveScene);

        // City's first completion selects forest, a store world, so the popup points to the store
        // instead.
        Show(city, 5, nodummy, ritsuki, fumiki, ghost, champion);
        Until(() => Popup.activeSelf);
        Assert.Equal((forest, "Episode 3 is waiting for you\nin the store."), (Main.GetSelectedWorldName(), Episode));

        // With the cheat active, the forest run ends on the buttons panel with next.
        Main.ChangeSelectedWorld(mines);
        Data.CheatUnlockGameContent();
        Assert.Equal("6 score next", Run(forest, 4, clean, ritsuki, fumiki, ghost, champion, crashdummy));
    }

    [Fact]
    public void ThePodiumButtonsReplayWithoutTutorialGoNextOrToTheMenuAndToTheLevelGrid()
    {
        Open();
        // Stars on stadium 5 open city, so next from stadium 5 can enter it.
        LevelOf(stadium, 5).CheckAndSetBestScore(5);
        string Press(WorldsEnum aWorld, int aNumber, Action aButton)
        {
            Show(aWorld, aNumber, nodummy, ritsuki, fumiki, ghost);
            aButton();
            Frames(1);
            return ActiveScene + " " + Main.GetSelectedWorldName();
        }
        // Replaying stadium 1 skips its tutorial, and next from stadium 5 enters city through its
        // tutorial. Next from city 5 falls back to main, and level selection opens the current
        // world's grid.
        Assert.Equal("sceneCountdown stadium", Press(stadium, 1, Main.OnReplayLevelButton));
        Assert.Equal("sceneTutorial_Hazard_Swap city", Press(stadium, 5, Main.OnNextLevelButton));
        Assert.Equal("sceneMain", Press(city, 5, Main.OnNextLevelButton).Split()[0]);
        Assert.Equal("sceneWorldMenu_city city", Press(city, 3, Main.OnLevelSelectionButton));
    }

    [Fact]
    public void StarsAreWonByTheGoodGuysPlacesTheChampionLastAndACleanCrashDummy()
    {
        Open();
        // With the champion first only star 5 lights; the same four racers with the champion last
        // light six.
        Assert.Equal(new[] { "5", "012346", "01257", "34", "0123467" }, new[] {
            Show(city, 2, nodummy, champion, ghost, ritsuki, fumiki),
            Show(city, 2, nodummy, ritsuki, fumiki, ghost, champion),
            Show(forest, 1, clean, fumiki, ghost, ritsuki, crashdummy),
            Show(forest, 1, crashed, ghost, ritsuki, crashdummy, fumiki),
            Show(forest, 2, clean, ritsuki, fumiki, ghost, crashdummy, champion) });
    }
}
