// Stand-in for the NGUI interface library: only what the launcher's scripts call.
// A label prints "<object name>: <text>" when its text changes: that is the launcher's screen here.
using System;
using UnityEngine;

public class UILabel : MonoBehaviour
{
    string _text;

    public string text
    {
        get => _text;
        set
        {
            if (_text == value)
                return;
            _text = value;
            Console.WriteLine(gameObject.name + ": " + value);
        }
    }
}

public class UISlider : MonoBehaviour
{
    public float sliderValue;
}

public class UITexture : MonoBehaviour
{
    public Texture2D mainTexture;
}

public class UIGrid : MonoBehaviour
{
    public float cellHeight = 100;

    // Lays the children out one under another.
    public void Reposition()
    {
        var row = 0;
        foreach (var child in transform.children)
            child.localPosition = new Vector3(0, -cellHeight * row++, 0);
    }
}
