/*
 * Exercises the race popup and the services behind it: stamina spending and its meter, the video
 * path taken when the races-since-last-ad counter is 1, and the no-internet and ad error popups.
 * It also tests the power-up lottery, the ad widget and GameData's internet check. Popup boots the
 * game, spends stamina down to the requested amount, presets RacePopup's static counter and shows
 * a new popup for a level. The small helpers then read its fields by name, and Watch samples the
 * lottery image frame by frame so sprite changes can be counted over time.
 */
using System.Collections.Generic;
using System.Linq;
using CTServiceSDK;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static UnityEngine.NetworkReachability;
using static WorldsEnum;

public class RacePopupTests : GameTest
{
    LocalizationScriptableObject L => Data.CurrentLocalization;

    RacePopup Popup(int aRacesSinceLastAd, WorldsEnum aWorld = stadium, int aNumber = 2, int aStamina = GameData.K_MAX_STAMINA)
    {
        // Stamina is spent one use at a time until it is at most aStamina; the default,
        // K_MAX_STAMINA, leaves it full.
        Boot();
        while (Data.GetStamina() > aStamina) Data.UseStamina();
        // The counter is static, so it is set on the type before the popup is made.
        Set(typeof(RacePopup), "racesSinceLastAd", aRacesSinceLastAd);
        RacePopup lPopup = MakeRacePopup();
        lPopup.Show("OnLevelSelected", LevelOf(aWorld, aNumber));
        return lPopup;
    }

    static T F<T>(object aTarget, string aField) => (T)Get(aTarget, aField);
    /// <summary>
    /// The field may hold a GameObject or a component; either way its object's activeSelf is
    /// returned.
    /// </summary>
    static bool On(RacePopup aPopup, string aField) => (Get(aPopup, aField) as GameObject ?? F<Component>(aPopup, aField).gameObject).activeSelf;
    /// <summary>
    /// The play button takes precedence, and the result is empty when neither button is shown.
    /// </summary>
    static string Shown(RacePopup aPopup) => On(aPopup, "playButton") ? "play" : On(aPopup, "movieButton") ? "movie" : "";
    /// <summary>
    /// One digit per go, cancel and power-up button, 1 when interactable.
    /// </summary>
    static string Buttons(RacePopup aPopup) => string.Concat(new[] { "goButton", "cancelButton", "powerUpButton" }.Select(n => F<Button>(aPopup, n).interactable ? 1 : 0));
    static int Points(RacePopup aPopup) => F<StaminaManager>(aPopup, "staminaMeter").transform.Cast<Transform>().Count(t => t.gameObject.activeSelf);
    static int Slots => F<List<string>>(typeof(CTService), "_loadedSlots").Count;

    static List<string> Watch(Image aImage, float aSeconds)
    {
        var lNames = new List<string>();
        // Subtracting 1e-3 stops float error from adding a frame: 0.7 / 0.05 can land just above
        // 14, and the bound still yields exactly 14 frames.
        for (int i = 0; i < aSeconds / 0.05f - 1e-3; i++) { Frames(1, 0.05f); lNames.Add(aImage.sprite.name.Replace("button_hazard_center_", "")); }
        return lNames;
    }

    /// <summary>
    /// Counts adjacent pairs that differ, that is, sprite switches.
    /// </summary>
    static int Changes(IEnumerable<string> aNames) => aNames.Zip(aNames.Skip(1)).Count(p => p.First != p.Second);

    [Fact]
    public void AFreeTapSpendsOneStaminaHidesThePopupAndMainLoadsTheLevel()
    {
        // With 4 of 5 stamina the meter shows 4 points, is at 3 by 0.6 s and back at 4 by 1.1 s.
        RacePopup lPopup = Popup(0, aStamina: 4);
        Assert.Equal(4, Points(lPopup));
        Assert.Equal(new[] { L.RacePopupTitle, L.RacePopupLotteryDescription, string.Format(L.RacePopupDescription, 5) },
            new[] { "popupTitle", "powerUpDescription", "popupDescription" }.Select(n => F<Text>(lPopup, n).text));
        Assert.Equal(("play", L.PlayButtonWord), (Shown(lPopup), F<Image>(lPopup, "playButton").sprite));
        Seconds(0.6f);
        Assert.Equal(3, Points(lPopup));
        Seconds(0.5f);
        Assert.Equal(4, Points(lPopup));

        // The free tap costs one stamina, hides the popup and stops the music at once; the scene
        // change follows a frame later.
        lPopup.OnButtonTap();
        Assert.Equal((3, false, false), (Data.GetStamina(), lPopup.gameObject.activeSelf, Music.isPlaying));
        Frames(1);
        Assert.Equal("sceneCountdown", ActiveScene);
    }

    [Fact]
    public void TheTapAfterAFreeRaceStartsItThroughAVideoWithoutSpendingStamina()
    {
        // A counter of 1 sends the tap through a video. All three buttons are disabled with
        // loading shown, and a frame later the popup closes with stamina still 5.
        RacePopup lPopup = Popup(1);
        lPopup.OnButtonTap();
        Assert.Equal(("000", true, true), (Buttons(lPopup), On(lPopup, "loading"), lPopup.gameObject.activeSelf));
        Frames(1);
        Assert.Equal((false, false, 5), (On(lPopup, "loading"), lPopup.gameObject.activeSelf, Data.GetStamina()));
        Frames(1);
        Assert.Equal("sceneCountdown", ActiveScene);
    }

    [Fact]
    public void NoInternetShowsAnErrorWhoseOkEnablesTheButtonsAndAFailedVideoStillStartsTheRace()
    {
        RacePopup lPopup = Popup(1);
        ErrorPopUp lError = F<ErrorPopUp>(lPopup, "errorPopUp");
        // Offline, the check gives up after about 2 s and shows NoInternet with loading off and
        // buttons disabled. Ok re-enables them and stays in sceneMain.
        Host.InternetReachability = NotReachable;
        lPopup.OnButtonTap();
        Seconds(2.2f);
        Assert.Equal((true, L.NoInternet, false, "000"), (lError.gameObject.activeSelf, F<Text>(lError, "messageText").text, On(lPopup, "loading"), Buttons(lPopup)));
        lError.OnOkTap();
        Assert.Equal((false, "111", "sceneMain"), (lError.gameObject.activeSelf, Buttons(lPopup), ActiveScene));

        Host.InternetReachability = ReachableViaLocalAreaNetwork;
        // The counter is set back to 1 so the next tap takes the video path again.
        Set(typeof(RacePopup), "racesSinceLastAd", 1);
        lPopup.OnButtonTap();
        // After the preload call the error shows ErrorWithAd, and its Ok still starts the race
        // without spending stamina.
        CTService.preloadInterstitialWithSlotId("");
        Frames(2);
        Assert.Equal((L.ErrorWithAd, "sceneMain"), (F<Text>(lError, "messageText").text, ActiveScene));
        lError.OnOkTap();
        Frames(1);
        Assert.Equal(("sceneCountdown", 5), (ActiveScene, Data.GetStamina()));
    }

    [Fact]
    public void StaminaRunsOutTellingListenersThenThePopupOffersTheMovieAndTapsGoThroughAVideo()
    {
        RacePopup lPopup = Popup(0);
        // 5 - 4 leaves 1 before the listener is added.
        for (int i = 0; i < 4; i++) Data.UseStamina();
        int lTold = 0;
        Data.AddStaminaChangeListener(() => lTold++);
        Assert.Equal("play", Shown(lPopup));
        // The first use takes 1 to 0 and notifies. The second leaves stamina at 0 and adds no
        // notification, so lTold is 1.
        Data.UseStamina();
        Data.UseStamina();
        Assert.Equal((0, 1, "movie"), (Data.GetStamina(), lTold, Shown(lPopup)));
        Assert.Equal(string.Format(L.RacePopupDescriptionLocked, 5), F<Text>(lPopup, "popupDescription").text);

        // At zero stamina the tap goes through a video yet still reaches the countdown.
        lPopup.OnButtonTap();
        Assert.Equal((true, true), (lPopup.gameObject.activeSelf, On(lPopup, "loading")));
        Frames(2);
        Assert.Equal("sceneCountdown", ActiveScene);
    }

    [Fact]
    public void AWatchedPowerUpVideoSpinsTheLotteryDownToAnUnlockedHazardGivenOnce()
    {
        RacePopup lPopup = Popup(0, stadium, 5);
        Image lImage = F<PowerUpLottery>(lPopup, "powerUpLottery").GetComponent<Image>();
        // Before any video, the lottery cycles through the three power-ups stadium 5 unlocks
        // within 4 s.
        Assert.Equal(new[] { "boost", "knockout", "slow" }, Watch(lImage, 4f).Distinct().OrderBy(n => n));

        lPopup.PlayPowerupVideo();
        Assert.Equal("000", Buttons(lPopup));
        // The spin starts fast, 10 to 14 switches in 14 frames, then slows to 3 to 6 in the next
        // 28. No hazard is granted while it turns.
        Assert.InRange(Changes(Watch(lImage, 0.7f)), 10, 14);
        Assert.InRange(Changes(Watch(lImage, 1.4f)), 3, 6);
        Assert.Equal(TrackNodesEnum.none, Get(Data, "_extraHazard"));
        // Of the last 100 frames, the sprite stops changing after the first 40, and its final name
        // is the hazard popped.
        List<string> lEnd = Watch(lImage, 5f);
        Assert.Equal(0, Changes(lEnd.Skip(40)));
        string lWon = Data.PopExtraHazard().ToString();
        // Go and cancel come back while the power-up button stays disabled, and a second pop gives
        // none.
        Assert.Equal((lEnd.Last(), "110"), (lWon, Buttons(lPopup)));
        Assert.Equal(TrackNodesEnum.none, Data.PopExtraHazard());
    }

    [Fact]
    public void TheLotteryPicksWithEqualWeightsOnlyAmongThePowerUpsTheLevelUnlocks()
    {
        PowerUpLottery lLottery = F<PowerUpLottery>(Popup(0), "powerUpLottery");
        // Seeding Unity's Random makes the counts reproducible.
        Random.InitState(1);
        // Each tuple gives a level and how many power-ups it unlocks, from 2 on stadium 4 up to 5
        // on forest 1.
        foreach (var (lWorld, lNumber, lUnlocked) in new[] { (stadium, 4, 2), (stadium, 5, 3), (city, 4, 4), (city, 5, 5), (forest, 1, 5) })
        {
            lLottery.RestrictNbPowerUps(LevelOf(lWorld, lNumber));
            int[] lPicks = new int[5];
            for (int i = 0; i < 100 * lUnlocked; i++)
            {
                lLottery.gameObject.SetActive(false);
                lLottery.gameObject.SetActive(true);
                lLottery.Spin();
                lPicks[(int)Get(lLottery, "wantedPowerUp")]++;
            }
            // Each unlocked index expects about 100 of 100 × n picks, allowed from 70 to 130;
            // locked indices are never picked.
            Assert.All(lPicks.Take(lUnlocked), n => Assert.InRange(n, 70, 130));
            Assert.All(lPicks.Skip(lUnlocked), n => Assert.Equal(0, n));
        }
    }

    [Fact]
    public void TheAdWidgetLoadsAndShowsOnEachRequestAndReportsItOnce()
    {
        Make<GameData>("GameData");
        CTCanvas lCanvas = Make<CTCanvas>("CTCanvas");
        var lResults = new List<bool>();
        Frames(1);
        int lSlots = Slots;
        // Showing a slot reports true a frame later without changing the loaded-slot count.
        lCanvas.Show("slot", lResults.Add);
        Frames(1);
        Assert.Equal(("True", lSlots), (string.Join(",", lResults), Slots));
        CTService.showInterstitial();

        // A second request followed by two preload calls adds only one more result, false, so each
        // Show reports once.
        lCanvas.Show("", lResults.Add);
        CTService.preloadInterstitialWithSlotId("");
        CTService.preloadInterstitialWithSlotId("slot");
        Frames(2);
        Assert.Equal(("True,False", lSlots), (string.Join(",", lResults), Slots));
    }

    [Fact]
    public void TheInternetCheckAnswersOnceAtOnceOrAtItsTimeOutOrWhenItComesBack()
    {
        Data = Make<GameData>("GameData");
        var lAnswers = new List<bool>();
        // Every check uses a 2 s timeout.
        void Check() => Data.StartCoroutine(Data.CheckInternetConnection(lAnswers.Add, 2f));
        Check();
        // When reachable, the answer arrives inside the StartCoroutine call itself.
        Assert.Equal(new[] { true }, lAnswers);
        Host.InternetReachability = NotReachable;
        // Offline there is no answer at 1.9 s, and false arrives by 2.1 s.
        Check();
        Seconds(1.9f);
        Assert.Single(lAnswers);
        Seconds(0.2f);
        // The third check answers true within a frame of reachability returning. The following 3 s
        // pass its timeout without a second answer.
        Check();
        Seconds(1f);
        Host.InternetReachability = ReachableViaLocalAreaNetwork;
        Frames(1);
        Assert.Equal(3, lAnswers.Count);
        Seconds(3f);
        Assert.Equal(new[] { true, false, true }, lAnswers);
    }
}
