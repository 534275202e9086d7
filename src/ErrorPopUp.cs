using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A message with an OK button; OK hides the popup, then calls back whoever showed it.
/// </summary>
public class ErrorPopUp : MonoBehaviour
{
    [SerializeField] private Text messageText;

    private Action onClose;

    public void Show(string aMessage, Action aOnClose)
    {
        gameObject.SetActive(true);
        messageText.text = aMessage;
        onClose = aOnClose;
    }

    public void OnOkTap()
    {
        gameObject.SetActive(false);
        Action lOnClose = onClose;
        onClose = null;
        if (lOnClose != null) lOnClose();
    }
}
