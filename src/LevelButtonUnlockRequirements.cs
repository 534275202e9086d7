/*
 * Shows a level's required star count as text in the assigned field.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelButtonUnlockRequirements : MonoBehaviour {
    [SerializeField]
    private Text textField;

    public void SetValue(int value) {
        textField.text = "" + value;
    }
}
