/*
 * Fills one tutorial screen's texts from the current localization on Start. The TutorialName set
 * on the component picks which title and descriptions to use. How-to-play spans two steps, chosen
 * by IsStep2, with different fields filled in each.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text.RegularExpressions;

public class TutorialsLocalizer : MonoBehaviour
{
    /// <summary>
    /// Chooses which case below supplies the texts; a value with no case leaves every label as set
    /// in the scene.
    /// </summary>
    public TutorialsEnum TutorialName;

    public Text Title;
    public Text Description1;
    public Text Description2;
    /// <summary>
    /// On step 1 only Subtitle, BadGuys and GoodGuy are filled; on step 2 only Subtitle, from an
    /// unescaped string.
    /// </summary>
    public bool IsStep2;//HowToPlay only

    /// <summary>
    /// Only the how-to-play screens use these three fields.
    /// </summary>
    public Text Subtitle;
    public Text BadGuys;
    public Text GoodGuy;


    private void Start()
    {
        // Read once here; it assumes a GameData object with a current localization already exists
        // in the scene.
        LocalizationScriptableObject locScriptableObject = GameObject.Find("GameData").GetComponent<GameData>().CurrentLocalization;

        switch (TutorialName)
        {
            // Title is set for both steps; the step-specific texts follow.
            case TutorialsEnum.Tutorial_HowToPlay:
                Title.text = locScriptableObject.HowToPlayTitle;
                if (!IsStep2)
                {
                    Subtitle.text = locScriptableObject.HowToPlayStep1Subtitle;
                    BadGuys.text = locScriptableObject.HowToPlayStep1BadGuys;
                    GoodGuy.text = locScriptableObject.HowToPlayStep1GoodGuy;
                }
                else
                {
                    // Unescaped so that sequences such as \n stored in the text become line
                    // breaks.
                    Subtitle.text = Regex.Unescape(locScriptableObject.HowToPlayStep2Subtitle);
                }
                break;

            // Tutorials with a single description fill only Description1 and leave Description2
            // untouched.
            case TutorialsEnum.Tutorial_Hazard_Knockout:
                Title.text = locScriptableObject.KnockoutTitle;
                Description1.text = locScriptableObject.KnockoutDescription;
                break;

            // Two-part tutorials fill Title, Description1 and Description2; the text fields must
            // be assigned in that scene, or setting them fails.
            case TutorialsEnum.Tutorial_Character_Champion:
                Title.text = locScriptableObject.ChampionTitle;
                Description1.text = locScriptableObject.ChampionDescription1;
                Description2.text = locScriptableObject.ChampionDescription2;
                break;

            case TutorialsEnum.Tutorial_Hazard_Swap:
                Title.text = locScriptableObject.SwapTitle;
                // Only some descriptions go through Regex.Unescape; these are the ones whose text
                // can hold escape sequences.
                Description1.text = Regex.Unescape(locScriptableObject.SwapDescription);
                break;

            case TutorialsEnum.Tutorial_Flyers:
                Title.text = locScriptableObject.FlyersTitle;
                Description1.text = locScriptableObject.FlyersDescription1;
                Description2.text = locScriptableObject.FlyersDescription2;
                break;

            case TutorialsEnum.Tutorial_Hazard_Ghost:
                Title.text = locScriptableObject.GhostHazardTitle;
                Description1.text = Regex.Unescape(locScriptableObject.GhostHazardDescription);
                break;

            case TutorialsEnum.Tutorial_Obstacles:
                Title.text = locScriptableObject.ObstaclesTitle;
                Description1.text = locScriptableObject.ObstaclesDescription1;
                Description2.text = locScriptableObject.ObstaclesDescription2;
                break;

            case TutorialsEnum.Tutorial_Night:
                Title.text = locScriptableObject.NightTimeTitle;
                Description1.text = locScriptableObject.NightTimeDescription1;
                Description2.text = locScriptableObject.NightTimeDescription2;
                // Night is the only case that sets Description2's font size from the localization,
                // which lets each language fit its own text length.
                Description2.fontSize = locScriptableObject.NightTimeDescription2FontSize;
                break;

            case TutorialsEnum.Tutorial_Character_Twin:
                Title.text = locScriptableObject.EvilTwinTitle;
                Description1.text = locScriptableObject.EvilTwinDescription1;
                Description2.text = locScriptableObject.EvilTwinDescription2;
                break;

            case TutorialsEnum.Tutorial_Character_Blocker:
				// Uses the TrafficCone texts for the Character_Blocker tutorial.
				Title.text = locScriptableObject.TrafficConeTitle;
                Description1.text = locScriptableObject.TrafficConeDescription1;
                Description2.text = locScriptableObject.TrafficConeDescription2;
                break;

            case TutorialsEnum.Tutorial_Character_Ghost:
                Title.text = locScriptableObject.GhostCharacterTitle;
                Description1.text = locScriptableObject.GhostCharacterDescription1;
                Description2.text = locScriptableObject.GhostCharacterDescription2;
                break;

            case TutorialsEnum.Tutorial_Character_Woodpecker:
                Title.text = locScriptableObject.WoodpeckerTitle;
                Description1.text = locScriptableObject.WoodpeckerDescription1;
                Description2.text = locScriptableObject.WoodpeckerDescription2;
                break;

            // Turbo race needs just one description.
            case TutorialsEnum.Tutorial_TurboRace:
                Title.text = locScriptableObject.TurboRaceTitle;
                Description1.text = locScriptableObject.TurboRaceDescription;
                break;

            case TutorialsEnum.Tutorial_Character_CrashDummy:
                Title.text = locScriptableObject.CrashDummyTitle;
                Description1.text = locScriptableObject.CrashDummyDescription1;
                // CrashDummy and Mirror take Description1's font size from the localization.
                Description1.fontSize = locScriptableObject.CrashDummyDescription1FontSize;
                Description2.text = locScriptableObject.CrashDummyDescription2;
                break;

            case TutorialsEnum.Tutorial_Character_Mirror:
                // The Mirror tutorial reads the Yinyang texts.
                Title.text = locScriptableObject.YinyangTitle;
                Description1.text = locScriptableObject.YinyangDescription1;
                Description1.fontSize = locScriptableObject.YinyangDescription1FontSize;
                Description2.text = locScriptableObject.YinyangDescription2;
                break;
        }
    }
}
