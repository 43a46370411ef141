using System.Diagnostics;
using UnityEngine;

// The start button: starts the game once Patcher has enabled it.
public class LaunchAppOnClick : MonoBehaviour
{
    public string appPath;
    bool _enabled;

    public void Enable()
    {
        _enabled = true;
    }

    void OnClick()
    {
        if (_enabled)
            Process.Start(appPath);
    }
}
