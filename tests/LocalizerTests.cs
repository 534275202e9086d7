using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LocalizerTests : GameTest
{
    static readonly JsonElement Json = JsonDocument.Parse(File.ReadAllText(AppContext.BaseDirectory + "Resources/localization_english.json")).RootElement;

    // the shipped value with \n a line break, null if absent
    static string S(string aKey) => Json.TryGetProperty(aKey, out var l) ? l.GetString().Replace("\\n", "\n") : null;
    static int? N(string aKey) => Json.TryGetProperty(aKey, out var l) ? l.GetInt32() : null;
    static string Sprite(GameObject aObject) => (aObject.GetComponent<Image>().sprite ?? aObject.GetComponent<SpriteRenderer>().sprite).name;
    static Text[] Texts(object aLocalizer) => aLocalizer.GetType().GetFields().Select(f => f.GetValue(aLocalizer)).OfType<Text>().ToArray();
    static string[] Of(object aLocalizer) => Texts(aLocalizer).Select(t => t.text).ToArray();

    static T Wire<T>() where T : Component
    {
        T l = Make<T>(typeof(T).Name);
        foreach (var f in typeof(T).GetFields())
            if (f.FieldType == typeof(Text)) f.SetValue(l, Make<Text>(f.Name));
            else if (f.FieldType == typeof(GameObject)) f.SetValue(l, Make(f.Name, null, typeof(Image), typeof(SpriteRenderer)));
        return l;
    }

    [Fact]
    public void MainMenuGetsEpisodeLabelsPopupTextsAndPlaySprites()
    {
        MainMenuLocalizer l = null;
        Host.RegisterScene("sceneMain", () => { l = Wire<MainMenuLocalizer>(); l.EpisodeTitles = Enumerable.Range(1, 4).Select(i => Make("Episode" + i, null, typeof(Image))).ToArray(); });
        Boot();
        Assert.Equal(Enumerable.Range(1, 4).Select(i => "episode_label_" + i), l.EpisodeTitles.Select(Sprite));
        Assert.Equal(new[] { "play_button_word", "free_tag" }, new[] { l.GetPlayButtonWordSprite().name, l.GetPlayButtonFreeTagSprite().name });

        l.SetLockedEpisodePopupLocalization();
        l.SetSocialNotConnectedPopupLocalization();
        Assert.Equal(new[] { "LOCKED", S("LockedEpisodePopupDescription"), "OK", S("SocialNotConnectedPopupDescription"), "OK" }, Of(l));
        Assert.Equal(48, l._lockedPopupTitle.fontSize);
        l.SetUnavailablePurchasePopupLocalization();
        Assert.Equal(new[] { "SORRY!", "Store purchases are not available yet.", "OK" }, Of(l).Take(3));
    }

    [Fact]
    public void OptionsShowEveryLabelMusicAndSoundOnOrOffAndTheLanguage()
    {
        OptionsLocalizer l = null; SoundManager lSound = null;
        Host.RegisterScene("sceneOptions", () => { l = Wire<OptionsLocalizer>(); lSound = Make<SoundManager>("SoundManager"); Set(lSound, "musicEnabled", false); });
        Boot();
        UnityEngine.SceneManagement.SceneManager.LoadScene("sceneOptions");
        Frames(1);
        Assert.Equal(new[] { S("SelfCredit"), "AUDIO", "MUSIC OFF", "SOUND ON", "ENGLISH", "RESTORE PURCHASES", "OK", "RESET GAME", "UNLOCK ALL", "THANKS",
            "RESET GAME?", S("ResetGamePopupDescription"), "YES", "NO" }, Of(l));
        Assert.Equal(new[] { 30, 34, 44, 36 }, new[] { l.RestoreButtonLabel, l.ResetButtonLabel, l.ResetPopupTitle, l.ResetPopupNo }.Select(t => t.fontSize));

        Set(lSound, "musicEnabled", true);
        Set(lSound, "soundEnabled", false);
        Set(Data, "_language", LocalizationsEnum.chinese);
        l.ApplyLocalization();
        Assert.Equal(new[] { "MUSIC ON", "SOUND OFF", "中文" }, Of(l)[2..5]);
    }

    [Fact]
    public void PodiumFillsStampTagsPopupsCentresALoneTitleAndNumbersTheNewEpisode()
    {
        Boot();
        PodiumLocalizer l = Wire<PodiumLocalizer>();
        foreach (Text t in Texts(l)) t.rectTransform.anchoredPosition = new Vector2(0f, t.name.EndsWith("2") ? -10f : 40f);
        Frames(1);
        Assert.Equal(new[] { "new_highscore_stamp", "last_racer_tag", "crashing_tag" }, new[] { l.NewHighscoreStamp, l.LastRacerTag, l.CrashingTag }.Select(Sprite));
        foreach (Text t in Texts(l))
        {
            string k = t.name.Replace("Label", "");
            Assert.Equal((S(k) ?? "", N(k + "FontSize") ?? 14), (t.text, t.fontSize));
        }
        Assert.Equal(new[] { 40f, 15f }, new[] { l.LastRacerPopupTitle1, l.CrashingPopupTitle1 }.Select(t => t.rectTransform.anchoredPosition.y));

        Make("NewWorldPopup");
        WorldPodium lWorld = Make<WorldPodium>("World");
        Text lText = l.NewEpisodePopupDescription;
        lWorld.ShowWorldUnlockPopup(WorldsEnum.forest);
        Assert.Equal(("Episode 3 is waiting for you\nin the store.", 30), (lText.text, lText.fontSize));
        lWorld.ShowWorldUnlockPopup(WorldsEnum.city);
        Assert.Equal(("Episode 2 is open!\nNew races are waiting for you.", 32), (lText.text, lText.fontSize));
    }

    [Fact]
    public void EveryTutorialFillsItsTitleAndDescriptionsWithFontSizes()
    {
        string[] lKeys = { "Knockout", "Champion", "Swap", "Flyers", "GhostHazard", "Obstacles", "NightTime", "EvilTwin", "TrafficCone", "GhostCharacter", "Woodpecker", "TurboRace", "CrashDummy", "Yinyang" };
        Boot();
        var lT = new TutorialsLocalizer[16].Select(_ => Wire<TutorialsLocalizer>()).ToArray();
        for (int i = 0; i < 16; i++) lT[i].TutorialName = (TutorialsEnum)(i % 15 + 1);
        lT[15].IsStep2 = true;
        Frames(1);
        for (int i = 1; i < 15; i++)
        {
            string k = lKeys[i - 1];
            Assert.Equal(new[] { S(k + "Title"), S(k + "Description1") ?? S(k + "Description"), S(k + "Description2") ?? "", "", "", "" }, Of(lT[i]));
            Assert.Equal((N(k + "Description1FontSize") ?? 14, N(k + "Description2FontSize") ?? 14), (lT[i].Description1.fontSize, lT[i].Description2.fontSize));
        }
        Assert.Equal(new[] { "HOW TO PLAY", "", "", S("HowToPlayStep1Subtitle"), "Bad guys", "Good guy" }, Of(lT[0]));
        Assert.Equal(new[] { "HOW TO PLAY", "", "", S("HowToPlayStep2Subtitle"), "", "" }, Of(lT[15]));
    }
}
