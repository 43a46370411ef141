using System;
using UnityEngine;

public class ErrorDialogPanel : MonoBehaviour
{
    public UILabel title;
    public UILabel message;
    Action _retry;

    public void ShowPanel(string titleText, string messageText, Action retry)
    {
        title.text = titleText;
        message.text = messageText;
        _retry = retry;
        gameObject.SetActive(true);
    }

    public void ShowUpdatePanel()
    {
        ShowPanel(Stage.Titles[(int)Stages.OutdatedPatcher], Stage.Messages[(int)Stages.OutdatedPatcher], null);
    }

    void OnClick()
    {
        var retry = _retry;
        _retry = null;
        gameObject.SetActive(false);
        if (retry != null)
            retry();
    }
}
