using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the stars won in the selected world on the level grid.
/// </summary>
public class TotalStarsCounter : MonoBehaviour
{
    private int _value;

    public void SetValue(int aValue)
    {
        _value = aValue;
        GetComponent<Text>().text = aValue.ToString();
    }

    public int GetValue()
    {
        return _value;
    }
}
