/*
 * Fills the options screen's labels from the current localization in GameData, once on Start.
 * ApplyLocalization is public, so it can be run again to refresh the labels after a setting
 * changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class OptionsLocalizer : MonoBehaviour
{
    public Text SelfCredit;

    public Text AudioTitle;
    public Text MusicButtonLabel;
    public Text SoundButtonLabel;

    public Text LanguageButtonLabel;
    public Text RestoreButtonLabel;
    public Text RestorePopupButtonLabel;
    public Text ResetButtonLabel;
    public Text CheatButtonLabel;

    public Text ThanksTitle;

    public Text ResetPopupTitle;
    public Text ResetPopupDescription;
    public Text ResetPopupYes;
    public Text ResetPopupNo;


    private void Start()
    {
        // Labels are set on Start, after the GameData object is expected to exist.
        ApplyLocalization();
    }

    public void ApplyLocalization()
    {
        LocalizationScriptableObject locScriptableObject = GameObject.Find("GameData").GetComponent<GameData>().CurrentLocalization;
        // Finds the same GameData object again, this time for the current language setting.
        GameData gameDataScript = GameObject.Find("GameData").GetComponent<GameData>();

        SelfCredit.text = locScriptableObject.SelfCredit;

        AudioTitle.text = locScriptableObject.AudioCreditsTitle;
        // The label is the base text plus the on or off word from SoundManager's state, e.g.
        // MusicButtonLabel then a space then OnValue.
        string newMusicString = (GameObject.Find("SoundManager").GetComponent<SoundManager>().IsMusicEnabled()) ? locScriptableObject.OnValue : locScriptableObject.OffValue;
        MusicButtonLabel.text = locScriptableObject.MusicButtonLabel + " " + newMusicString;
        string newSoundString = (GameObject.Find("SoundManager").GetComponent<SoundManager>().IsSoundEnabled()) ? locScriptableObject.OnValue : locScriptableObject.OffValue;
        SoundButtonLabel.text = locScriptableObject.SoundButtonLabel + " " + newSoundString;

        // Picks the language label for the current language; a language with no branch leaves the
        // label's existing text unchanged.
        if (gameDataScript.GetLanguage() == LocalizationsEnum.english) LanguageButtonLabel.text = locScriptableObject.LanguageButtonLabelEnglish;
        else if (gameDataScript.GetLanguage() == LocalizationsEnum.french) LanguageButtonLabel.text = locScriptableObject.LanguageButtonLabelFrench;
        else if (gameDataScript.GetLanguage() == LocalizationsEnum.italian) LanguageButtonLabel.text = locScriptableObject.LanguageButtonLabelItalian;
        else if (gameDataScript.GetLanguage() == LocalizationsEnum.german) LanguageButtonLabel.text = locScriptableObject.LanguageButtonLabelGerman;
        else if (gameDataScript.GetLanguage() == LocalizationsEnum.spanish) LanguageButtonLabel.text = locScriptableObject.LanguageButtonLabelSpanish;
        else if (gameDataScript.GetLanguage() == LocalizationsEnum.chinese) LanguageButtonLabel.text = locScriptableObject.LanguageButtonLabelChinese;

        RestoreButtonLabel.text = locScriptableObject.RestorePurchasesButtonLabel;
        RestoreButtonLabel.fontSize = locScriptableObject.RestorePurchasesButtonLabelFontSize;
        // The restore popup reuses the locked-episode popup's OK text.
        RestorePopupButtonLabel.text = locScriptableObject.LockedEpisodePopupOkButton;

        ResetButtonLabel.text = locScriptableObject.ResetGameButtonLabel;
        ResetButtonLabel.fontSize = locScriptableObject.ResetGameButtonLabelFontSize;
        CheatButtonLabel.text = locScriptableObject.CheatButtonLabel;

        ThanksTitle.text = locScriptableObject.ThanksCreditsTitle;

        ResetPopupTitle.text = locScriptableObject.ResetGamePopupTitle;
        ResetPopupTitle.fontSize = locScriptableObject.ResetGamePopupTitleFontSize;
        // Regex.Unescape turns escape sequences stored as text, such as \n, into real characters
        // so the description can span lines.
        ResetPopupDescription.text = System.Text.RegularExpressions.Regex.Unescape(locScriptableObject.ResetGamePopupDescription);
        ResetPopupYes.text = locScriptableObject.ResetGamePopupOkButton;
        ResetPopupNo.text = locScriptableObject.ResetGamePopupCancelButton;
        ResetPopupNo.fontSize = locScriptableObject.ResetGamePopupCancelButtonFontSize;
    }
}
