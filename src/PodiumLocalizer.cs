/*
 * Localizes the podium scene: on Start it puts the current localization's sprites and texts on the
 * high-score stamp, the last-racer and crashing tags and their popups. The new-episode popup gets
 * its title and button here, but its description only later, when SetNewEpisodePopupDescription is
 * called with the world that is unlocked or to buy.
 */
using UnityEngine;
using UnityEngine.UI;

public class PodiumLocalizer : MonoBehaviour
{
    public GameObject NewHighscoreStamp;
    
    public GameObject LastRacerTag;
    public Text LastRacerPopupTitle1;
    public Text LastRacerPopupTitle2;
    public Text LastRacerPopupDescription;
    public Text LastRacerPopupOkButtonLabel;

    public GameObject CrashingTag;
    public Text CrashingPopupTitle1;
    public Text CrashingPopupTitle2;
    public Text CrashingPopupDescription;
    public Text CrashingPopupOkButtonLabel;

    public Text NewEpisodePopupTitle;
    public Text NewEpisodePopupDescription; 
    public Text NewEpisodePopupOkButtonLabel;

    private LocalizationScriptableObject _localization;


    private void Start()
    {
        // Cached, because SetNewEpisodePopupDescription reads it again after Start.
        _localization = GameObject.Find("GameData").GetComponent<GameData>().CurrentLocalization;
        
        NewHighscoreStamp.GetComponent<Image>().sprite = _localization.NewHighscoreStamp;

        LastRacerPopupTitle1.text = _localization.LastRacerPopupTitle1;
        LastRacerPopupTitle2.text = _localization.LastRacerPopupTitle2;
        // With no second title line, the first line moves halfway between the two lines' positions
        // so it sits centred; e.g. y 40 and 0 give 20.
        if (LastRacerPopupTitle2.text == string.Empty)
        {
            float fixY = (LastRacerPopupTitle1.rectTransform.anchoredPosition.y + LastRacerPopupTitle2.rectTransform.anchoredPosition.y) / 2;
            LastRacerPopupTitle1.rectTransform.anchoredPosition = new Vector2(LastRacerPopupTitle1.rectTransform.anchoredPosition.x, fixY);
        }

        LastRacerPopupDescription.text = System.Text.RegularExpressions.Regex.Unescape(_localization.LastRacerPopupDescription);
        LastRacerPopupDescription.fontSize = _localization.LastRacerPopupDescriptionFontSize;

        LastRacerPopupOkButtonLabel.text = _localization.LastRacerPopupOkButton;

        LastRacerTag.GetComponent<SpriteRenderer>().sprite = _localization.LastRacerTag;

        CrashingPopupTitle1.text = _localization.CrashingPopupTitle1;
        CrashingPopupTitle1.fontSize = _localization.CrashingPopupTitle1FontSize;
        CrashingPopupTitle2.text = _localization.CrashingPopupTitle2;
        // Same centring as for the last-racer title when the second crashing title line is empty.
        if (CrashingPopupTitle2.text == string.Empty)
        {
            float fixY = (CrashingPopupTitle1.rectTransform.anchoredPosition.y + CrashingPopupTitle2.rectTransform.anchoredPosition.y) / 2;
            CrashingPopupTitle1.rectTransform.anchoredPosition = new Vector2(CrashingPopupTitle1.rectTransform.anchoredPosition.x, fixY);
        }

        CrashingPopupDescription.text = System.Text.RegularExpressions.Regex.Unescape(_localization.CrashingPopupDescription);
        CrashingPopupDescription.fontSize = _localization.CrashingPopupDescriptionFontSize;

        CrashingPopupOkButtonLabel.text = _localization.CrashingPopupOkButton;

        CrashingTag.GetComponent<SpriteRenderer>().sprite = _localization.CrashingTag;
        
        NewEpisodePopupTitle.text = _localization.NewEpisodePopupTitle;
        NewEpisodePopupTitle.fontSize = _localization.NewEpisodePopupTitleFontSize;

        NewEpisodePopupOkButtonLabel.text = _localization.NewEpisodePopupOkButton;
    }


    /// <summary>
    /// Chooses between the to-buy text and the unlocked text and the font size that goes with each.
    /// </summary>
    public void SetNewEpisodePopupDescription(WorldsEnum aWorld, bool isToBuy)
    {
        if (isToBuy)
        {
            NewEpisodePopupDescription.fontSize = _localization.NewEpisodePopupToBuyDescriptionFontSize;
            // Shows the world as a 1-based number between the two parts, e.g. enum value 2 gives
            // "... 3...".
            NewEpisodePopupDescription.text = System.Text.RegularExpressions.Regex.Unescape(_localization.NewEpisodePopupToBuyDescriptionPart1) + " " + ((int)aWorld + 1).ToString() + System.Text.RegularExpressions.Regex.Unescape(_localization.NewEpisodePopupToBuyDescriptionPart2);
        }
        else
        {
            NewEpisodePopupDescription.fontSize = _localization.NewEpisodePopupUnlockedDescriptionFontSize;
            // Every uppercase 'X' in the unescaped text becomes the first character of the 1-based
            // world number, e.g. enum value 1 gives '2'.
            char worldNumber = (((int)aWorld + 1).ToString())[0];
            string unlockedDescription = System.Text.RegularExpressions.Regex.Unescape(_localization.NewEpisodePopupUnlockedDescription);
            NewEpisodePopupDescription.text = unlockedDescription.Replace('X', worldNumber);
        }
    }
}
