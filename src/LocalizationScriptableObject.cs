/*
 * Holds one language's menu and popup text, font sizes and word sprites as a ScriptableObject
 * asset. It has no logic of its own; each value is set in the editor and read elsewhere.
 */
using UnityEngine;

/// <summary>
/// The attribute adds a create entry to the editor's asset menu, naming new assets localization_ by
/// default.
/// </summary>
[CreateAssetMenu(fileName = "localization_", menuName = "Tiny Derby/Localization", order = 1)]
public class LocalizationScriptableObject : ScriptableObject {
	
    /// <summary>
    /// Text drawn as images is held in Sprite fields like this one, so a language asset swaps
    /// artwork as well as strings.
    /// </summary>
    public Sprite PlayButtonWord;
    public Sprite[] EpisodeLabels;
    public string LockedEpisodePopupTitle;
    /// <summary>
    /// Each FontSize int follows the string whose size it holds, so each language asset carries its
    /// own size for that text.
    /// </summary>
    public int LockedEpisodePopupTitleFontSize;
    public string LockedEpisodePopupDescription;
    public string LockedEpisodePopupOkButton;
    public string SocialNotConnectedPopupDescription;
    public Sprite LockedPlayButtonFreeTag;

    public string SelfCredit;
    public string AudioCreditsTitle;
    public string ThanksCreditsTitle;

    public string MusicButtonLabel;
    public string SoundButtonLabel;
    public string OnValue;
    public string OffValue;
    /// <summary>
    /// Holds one label per language button, stored in this language's asset.
    /// </summary>
    public string LanguageButtonLabelEnglish;
    public string LanguageButtonLabelFrench;
    public string LanguageButtonLabelItalian;
    public string LanguageButtonLabelGerman;
    public string LanguageButtonLabelSpanish;
    public string LanguageButtonLabelChinese;
    public string RestorePurchasesButtonLabel;
    public int RestorePurchasesButtonLabelFontSize;
    public string ResetGameButtonLabel;
    public int ResetGameButtonLabelFontSize;
    public string ResetGamePopupTitle;
    public int ResetGamePopupTitleFontSize;
    public string ResetGamePopupDescription;
    public string ResetGamePopupOkButton;
    public string ResetGamePopupCancelButton;
    public int ResetGamePopupCancelButtonFontSize;
    public string CheatButtonLabel;	
    
    public string TutorialsMenuTitle;
    public string HowToPlayButtonLabel;
    public string KnockoutButtonLabel;
    public string ChampionButtonLabel;
    public string SwapButtonLabel;
    public int SwapButtonLabelFontSize;
    public string TurboRaceButtonLabel;
    public string FlyersButtonLabel;
    public string ObstaclesButtonLabel;
    public string GhostHazardButtonLabel;
    public int GhostHazardButtonLabelFontSize;
    public string NightTimeButtonLabel;
    public string EvilTwinButtonLabel;
    public int EvilTwinButtonLabelFontSize;
    public string TrafficConeButtonLabel;
    public string WoodpeckerButtonLabel;
    public int WoodpeckerButtonLabelFontSize;
    public string GhostCharacterButtonLabel;
    public string CrashDummyButtonLabel;
    public int CrashDummyButtonLabelFontSize;
    public string YinyangButtonLabel;

    public string HowToPlayTitle;
    public string HowToPlayStep1Subtitle;
    public string HowToPlayStep1BadGuys;
    public string HowToPlayStep1GoodGuy;
    public string HowToPlayStep2Subtitle;
    public string KnockoutTitle;
    public string KnockoutDescription;
    public string ChampionTitle;
    public string ChampionDescription1;
    public string ChampionDescription2;
    public string SwapTitle;
    public string SwapDescription;
    public string TurboRaceTitle;
    public string TurboRaceDescription;
    public string FlyersTitle;
    public string FlyersDescription1;
    public string FlyersDescription2;
    public string ObstaclesTitle;
    public string ObstaclesDescription1;
    public string ObstaclesDescription2;
    public string GhostHazardTitle;
    public string GhostHazardDescription;
    public string NightTimeTitle;
    public string NightTimeDescription1;
    public string NightTimeDescription2;
    public int NightTimeDescription2FontSize;
    public string EvilTwinTitle;
    public string EvilTwinDescription1;
    public string EvilTwinDescription2;
    public string TrafficConeTitle;
    public string TrafficConeDescription1;
    public string TrafficConeDescription2;
    public string WoodpeckerTitle;
    public string WoodpeckerDescription1;
    public string WoodpeckerDescription2;
    public string GhostCharacterTitle;
    public string GhostCharacterDescription1;
    public string GhostCharacterDescription2;
    public string CrashDummyTitle;
    public string CrashDummyDescription1;
    public int CrashDummyDescription1FontSize;
    public string CrashDummyDescription2;
    public string YinyangTitle;
    public string YinyangDescription1;
    public int YinyangDescription1FontSize;
    public string YinyangDescription2;
    
    public Sprite FinalSprintLabel;
    /// <summary>
    /// This field is a string, not a Sprite, though it sits among the sprite fields.
    /// </summary>
    public string PositionTagsSpriteName;
    public Sprite NewHighscoreStamp;
    public Sprite LastRacerTag;
    /// <summary>
    /// Popup titles split into two strings are kept as separate numbered fields.
    /// </summary>
    public string LastRacerPopupTitle1;
    public string LastRacerPopupTitle2;
    public string LastRacerPopupDescription;
    public int LastRacerPopupDescriptionFontSize;
    public string LastRacerPopupOkButton;
    public Sprite CrashingTag;
    public string CrashingPopupTitle1;
    public int CrashingPopupTitle1FontSize;
    public string CrashingPopupTitle2;
    public string CrashingPopupDescription;
    public int CrashingPopupDescriptionFontSize;
    public string CrashingPopupOkButton;
    
    public string NewEpisodePopupTitle;
    public int NewEpisodePopupTitleFontSize;
    public string NewEpisodePopupUnlockedDescription;
    public int NewEpisodePopupUnlockedDescriptionFontSize;
    /// <summary>
    /// The description is split into two parts that share one font size field.
    /// </summary>
    public string NewEpisodePopupToBuyDescriptionPart1;
    public string NewEpisodePopupToBuyDescriptionPart2;
    public int NewEpisodePopupToBuyDescriptionFontSize;
    public string NewEpisodePopupOkButton;
    
    public string RestorePurchaseCompleted;
    public string RestorePurchaseFailed;
    
    public string RacePopupTitle;
    public string RacePopupDescription;
    public string RacePopupDescriptionLocked;
    public string RacePopupLotteryDescription;
    
    public string NoInternet;
    public string ErrorWithAd;
}
