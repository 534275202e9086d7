using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Applies the current language's episode title sprites and popup texts in the main menu; the
/// localization is read once in Awake, so a language change needs the scene reloaded.
/// </summary>
public class MainMenuLocalizer : MonoBehaviour
{
    private LocalizationScriptableObject _localization;

    public GameObject[] EpisodeTitles;

    public Text _lockedPopupTitle;
    public Text _lockedPopupDescription;
    public Text _lockedPopupOkButtonText;

    public Text _socialNotConnectedPopupDescription;
    public Text _socialNotConnectedPopupOkButtonText;


    private void Awake()
    {
        // find current localization from data game object
        _localization = GameObject.Find("GameData").GetComponent<GameData>().CurrentLocalization;
        // use it to set all episode titles
        for (int i = 0; i < EpisodeTitles.Length; i++)
        {
            // Titles map to EpisodeLabels by index, so EpisodeLabels must hold at least as many
            // sprites as EpisodeTitles, in the same order.
            EpisodeTitles[i].GetComponent<Image>().sprite = _localization.EpisodeLabels[i];
        }
    }

    // set the locked episode popup (which uses regular texts), with the new localized texts
    public void SetLockedEpisodePopupLocalization()
    {
        _lockedPopupTitle.text = _localization.LockedEpisodePopupTitle;
        _lockedPopupTitle.fontSize = _localization.LockedEpisodePopupTitleFontSize;
        // Regex.Unescape turns escape sequences stored in the localization strings, such as line
        // breaks, into real characters.
        _lockedPopupDescription.text = System.Text.RegularExpressions.Regex.Unescape(_localization.LockedEpisodePopupDescription);
        _lockedPopupOkButtonText.text = _localization.LockedEpisodePopupOkButton;
    }

    public void SetSocialNotConnectedPopupLocalization()
    {
        _socialNotConnectedPopupDescription.text = System.Text.RegularExpressions.Regex.Unescape(_localization.SocialNotConnectedPopupDescription);
        // The OK label of the locked-episode popup is reused here.
        _socialNotConnectedPopupOkButtonText.text = _localization.LockedEpisodePopupOkButton;
    }

    // set the unavailable purchase popup, with hardcoded texts
    public void SetUnavailablePurchasePopupLocalization()
    {
        // These texts write into the same Text fields as the locked-episode popup and are not
        // localized, so the two popups share one layout.
        _lockedPopupTitle.text = "SORRY!";
        _lockedPopupDescription.text = "Store purchases are not available yet.";
        _lockedPopupOkButtonText.text = "OK";
    }

    // provides the localized sprites for the play button
    public Sprite GetPlayButtonWordSprite()
    {
        return _localization.PlayButtonWord;
    }

    public Sprite GetPlayButtonFreeTagSprite()
    {
        return _localization.LockedPlayButtonFreeTag;
    }
}
