using UnityEngine;

/// <summary>
/// Whether music and sound effects are on, as the options screen shows them.
/// </summary>
public class SoundManager : MonoBehaviour
{
    [SerializeField] private bool musicEnabled = true;
    [SerializeField] private bool soundEnabled = true;

    public bool IsMusicEnabled()
    {
        return musicEnabled;
    }

    public bool IsSoundEnabled()
    {
        return soundEnabled;
    }
}
