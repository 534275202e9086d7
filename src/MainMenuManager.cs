using UnityEngine;

public class MainMenuManager : MonoBehaviour
{
    // horizontal shift of the navigation buttons, clear of an iPhone X notch
    public const float K_IPHONEX_NAVBUTTON_SHIFT_X = 60f;
}
