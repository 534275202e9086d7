using UnityEngine;

/// <summary>
/// The stamina meter: one child a point, shown while the value covers it.
/// </summary>
public class StaminaManager : MonoBehaviour
{
    // shows the player's stamina as soon as the meter is shown
    private void OnEnable()
    {
        UpdateValue();
    }

    public void ForceValue(int aValue)
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(i < aValue);
        }
    }

    // shows the player's stamina again
    public void UpdateValue()
    {
        ForceValue(GameObject.Find("GameData").GetComponent<GameData>().GetStamina());
    }
}
