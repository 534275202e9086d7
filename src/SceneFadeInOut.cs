using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A full-screen image faded out when a scene starts and in when it ends; Main is told when each
/// fade is over.
/// </summary>
public class SceneFadeInOut : MonoBehaviour
{
    private Image _image;
    private AudioSource _fadedAudio;

    private void Awake()
    {
        _image = GetComponent<Image>();
    }

    // the scene appears from black
    public void StartFadeIn(float aDuration)
    {
        LeanTween.value(gameObject, SetAlpha, 1f, 0f, aDuration).setOnComplete(OnFadeInDone);
    }

    // the scene goes to black and aAudio to silence
    public void StartFadeOut(float aDuration, AudioSource aAudio)
    {
        _fadedAudio = aAudio;
        LeanTween.value(gameObject, SetAlpha, 0f, 1f, aDuration).setOnComplete(OnFadeOutDone);
    }

    private void SetAlpha(float aAlpha)
    {
        _image.color = new Color(_image.color.r, _image.color.g, _image.color.b, aAlpha);
        if (_fadedAudio != null) _fadedAudio.volume = 1f - aAlpha;
    }

    private void OnFadeInDone()
    {
        GameObject.Find("Scripts").GetComponent<Main>().OnFadeInCompleted();
    }

    private void OnFadeOutDone()
    {
        GameObject.Find("Scripts").GetComponent<Main>().OnFadeOutCompleted();
    }
}
