/*
 * Xunit tests that drive the stadium race level through the GameTest harness and check the
 * countdown, the hazard panel, hazard drops, finishing order and the podium. Select boots the
 * game, registers the race and podium scenes, loads stadium level 2 with optional replacement
 * racers and hazards, sets the extra hazard and opens the level. Pointer, Button and Drag then
 * emulate a player's drag from a panel button to a track node. Finish chains these steps and steps
 * frames until every racer is ranked. Private state of World and Main is read through Get by field
 * name.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using H = TrackNodesEnum;
using R = RacersEnum;

public class RaceTests : GameTest
{
    /// <summary>
    /// set by Select and kept, because the game writes back into it, e.g. the extra hazard's Usage
    /// drops to 0.
    /// </summary>
    Level _level;
    /// <summary>
    /// found by name on every access rather than cached, so after a scene change they resolve to
    /// the current scene's objects.
    /// </summary>
    static HazardPanel Panel => GameObject.Find("HazardPanel").GetComponent<HazardPanel>();
    static World World => GameObject.Find("World").GetComponent<World>();
    /// <summary>
    /// First throws if no panel child has the type, so asking for a hazard the level lacks fails
    /// the test.
    /// </summary>
    static HazardButton Button(H aType) => Panel.transform.Cast<Transform>().Select(lChild => lChild.GetComponent<HazardButton>()).First(lButton => lButton.GetHazardType() == aType);
    /// <summary>
    /// the remaining count is the Text on the button's second child, e.g. "1" after one of two
    /// boosts is dropped.
    /// </summary>
    static string Count(HazardButton aButton) => aButton.transform.GetChild(1).GetComponent<Text>().text;

    // stadium level 2 (track 40, speed 4), its racers and hazards (one of each) replaced if given
    void Select(H aExtra = H.none, R[] aRacers = null, params H[] aHazards)
    {
        Boot();
        RegisterRaceScenes();
        RegisterPodiumScene();
        _level = LevelOf(WorldsEnum.stadium, 2);
        _level.Racers = aRacers ?? _level.Racers;
        // each given hazard gets a Usage of 1, so the panel offers one of each.
        if (aHazards.Length > 0) _level.Hazards = aHazards.Select(lType => new HazardButtonData { Type = lType, Usage = 1 }).ToArray();
        Data.SetExtraHazard(aExtra);
        Main.ChangeSelectedWorld(WorldsEnum.stadium);
        Main.OnLevelSelected(_level);
    }

    /// <summary>
    /// node n sits at world x n*45-900, so node 20 is x 0 and maps to screen x 512; with aY 96 the
    /// drag lands at world (0, 96, 0).
    /// </summary>
    static void Pointer(float aNode, float aY = 0f) => Host.MousePosition = new Vector3(((aNode * 45f - 900f) / 2048f + .5f) * 1024f, (aY / 1536f + .5f) * 768f);

    static void Drag(HazardButton aButton, bool aTap = true)
    {
        // aTap false leaves the selection as it is, e.g. a button still selected from an earlier
        // drag.
        if (aTap) aButton.OnPointerDown();
        aButton.OnBeginDrag();
        aButton.OnDrag();
        aButton.OnEndDrag();
    }

    // the finishing order when aDrops (hazard, node) are dropped aSeconds after the panel appears
    List<R> Finish(float aSeconds, R[] aRacers, params (H Type, int Node)[] aDrops)
    {
        Host.Reset();
        Select(H.none, aRacers, aDrops.Select(lDrop => lDrop.Type).ToArray());
        // the other tests wait 1.6 s after Select before the panel buttons exist.
        Seconds(1.6f + aSeconds);
        foreach (var lDrop in aDrops)
        {
            Pointer(lDrop.Node);
            Drag(Button(lDrop.Type));
        }
        // capped at 300 frames of 0.05 s (15 s), so a race that never ends returns fewer names
        // instead of hanging.
        for (int i = 0; i < 300 && World.GetRankedRacers().Count < aRacers.Length; i++) Frames(1, .05f);
        return World.GetRankedRacers().Select(lRacer => lRacer.GetComponent<Racer>().GetName()).ToList();
    }

    [Fact]
    public void CountdownStartsTheRaceAndItsPanelGetsTheLevelHazardsPlusTheExtraOnce()
    {
        Select(H.knockout);
        Seconds(0.9f);
        Assert.Equal("sceneCountdown", ActiveScene);
        Seconds(0.3f);
        Assert.Equal("sceneGame", ActiveScene);
        Assert.Equal(768f, Camera.main.orthographicSize);
        Assert.True(GameObject.Find("SceneFadeInOut").GetComponent<Image>().color.a > 0.5f);
        Assert.All(_level.Racers, lRacer => Assert.NotNull(GameObject.Find(lRacer + "(Clone)")));
        Assert.Equal(0, Panel.transform.childCount);

        Seconds(0.5f);
        Assert.Equal(0f, GameObject.Find("SceneFadeInOut").GetComponent<Image>().color.a);
        // boost and slow come twice from the level, knockout once from the extra.
        Assert.Equal(new[] { 2, 2, 1 }, new[] { H.boost, H.slow, H.knockout }.Select(Panel.GetRemainingNumberOfHazardsByType));
        Assert.Equal(3, Panel.transform.childCount);
        Assert.Equal(0, _level.Hazards.First(lHazard => lHazard.Type == H.knockout).Usage);

        Main.OnReplayLevelButton();
        Seconds(1.7f);
        // after a replay the extra is gone: 2 boosts plus 2 slows on 2 buttons.
        Assert.Equal(4, Panel.GetRemainingNumberOfHazards());
        Assert.Equal(2, Panel.transform.childCount);
    }

    [Fact]
    public void ADraggedHazardDroppedOnTheTrackIsPlacedAndSpentButNotOverThePanelOrUnselected()
    {
        Select();
        Seconds(1.6f);
        HazardButton lBoost = Button(H.boost);
        AudioSource lSound = lBoost.GetComponent<AudioSource>();
        lBoost.OnPointerDown();
        Assert.True(lSound.isPlaying);
        Assert.Equal(H.boost, Panel.GetSelectedHazardType());
        Assert.Equal("button_hazard_frame_selected", lBoost.GetComponent<Image>().sprite.name);

        Pointer(30f);
        lBoost.OnBeginDrag();
        GameObject lDragged = (GameObject)Get(World, "_draggedHazard");
        Assert.Equal("button_hazard_center_boost", lDragged.GetComponent<SpriteRenderer>().sprite.name);
        Pointer(20f, 96f);
        lBoost.OnDrag();
        Assert.Equal(new Vector3(0f, 96f, 0f), lDragged.transform.position);
        lBoost.OnEndDrag();
        Assert.Equal(H.boost, ((H[])Get(World, "_trackNodes"))[20]);
        Assert.Equal("1", Count(lBoost));

        // entering the panel marks the pointer as over it, so the next drop is discarded instead
        // of placed.
        Pointer(25f);
        Panel.OnPointerEnter(null);
        lBoost.OnBeginDrag();
        lDragged = (GameObject)Get(World, "_draggedHazard");
        lBoost.OnEndDrag();
        Assert.True(lDragged == null);
        Panel.OnPointerExit(null);
        Assert.Equal("1", Count(lBoost));

        Drag(lBoost, false);
        Assert.Equal(H.boost, ((H[])Get(World, "_trackNodes"))[25]);
        Assert.Equal("0", Count(lBoost));
        Assert.Equal("button_hazard_frame_disabled", lBoost.GetComponent<Image>().sprite.name);
        Assert.Equal(H.none, Panel.GetSelectedHazardType());

        // the boost is spent, so tapping it selects nothing; the untapped slow drag then has no
        // selection and places nothing.
        Pointer(10f);
        Drag(lBoost);
        Drag(Button(H.slow), false);
        Assert.Equal(H.none, ((H[])Get(World, "_trackNodes"))[10]);
        Assert.Equal(2, Panel.GetRemainingNumberOfHazards());
    }

    [Fact]
    public void ADropOnATakenNodeOrOffTheTrackSpendsNothing()
    {
        Select();
        Seconds(1.6f);
        Pointer(20f);
        Drag(Button(H.boost));
        // node 20 already holds the boost, so this slow is not spent.
        Drag(Button(H.slow));
        // y 420 is off the track, so this drop is also refused, leaving 4-1 = 3.
        Pointer(10f, 420f);
        Drag(Button(H.slow));
        Assert.Equal(new[] { H.boost, H.none }, new[] { 20, 10 }.Select(((H[])Get(World, "_trackNodes")).ElementAt));
        Assert.Equal(3, Panel.GetRemainingNumberOfHazards());
    }

    [Fact]
    public void TheLastRacerFinishingShowsThePodiumWithTheFinishingOrder()
    {
        Select();
        Seconds(1.1f);
        AudioSource lSound = World.GetComponent<AudioSource>();
        // at 10.5 s no racer has finished; the first finishes by 10.7 s.
        Seconds(9.4f);
        Assert.Empty(World.GetRankedRacers());
        Seconds(0.2f);
        Assert.Single(World.GetRankedRacers());

        Seconds(2.2f);
        // the podium only loads about a second after the third racer finishes.
        Assert.Equal(3, World.GetRankedRacers().Count);
        Assert.Equal("sceneGame", ActiveScene);
        Seconds(1f);
        Assert.Equal("scenePodium", ActiveScene);
        Assert.Equal(0f, lSound.volume);
        Assert.Equal(new[] { R.ghost, R.ritsuki, R.fumiki }, (List<R>)Get(Main, "_rankedRacers"));
        Assert.Equal(CrashDummyStatesEnum.nodummy, Get(Main, "_crashDummyEndRaceState"));
    }

    [Fact]
    public void BackDuringTheRaceGoesBackToTheLevelGrid()
    {
        Select();
        Seconds(1.6f);
        Host.SetKey(KeyCode.Escape, true);
        Frames(2);
        Assert.Equal("sceneWorldMenu_stadium", ActiveScene);
    }

    [Fact]
    public void EachHazardChangesTheFinishingOrderAndAKnockoutCrashesTheDummy()
    {
        R[] lSlowRacers = { R.ritsuki, R.fumiki };
        // a slow at node 5 reverses the two racers, and no dummy runs.
        Assert.Equal(lSlowRacers.Reverse(), Finish(0f, lSlowRacers, (H.slow, 5)));
        Assert.Equal(CrashDummyStatesEnum.nodummy, World.GetCrashDummyState());
        // a ghost dropped at node 5 ahead of the slow at node 7 keeps the original order.
        Assert.Equal(lSlowRacers, Finish(0f, lSlowRacers, (H.ghost, 5), (H.slow, 7)));
        Assert.Equal(new[] { R.ritsuki, R.crashdummy }, Finish(0f, new[] { R.crashdummy, R.ritsuki }, (H.knockout, 5)));
        Assert.Equal(CrashDummyStatesEnum.crashed, World.GetCrashDummyState());
        // a boost at node 23 dropped 5 s in lets the dummy beat the ghost, and its state becomes
        // clean.
        Assert.Equal(new[] { R.crashdummy, R.ghost }, Finish(5f, new[] { R.ghost, R.crashdummy }, (H.boost, 23)));
        Assert.Equal(CrashDummyStatesEnum.clean, World.GetCrashDummyState());
        Assert.Equal(new[] { R.champion, R.fumiki, R.crashdummy }, Finish(7.5f, new[] { R.champion, R.crashdummy, R.fumiki }, (H.swap, 28)));
    }
}
