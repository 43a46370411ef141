using System.Collections.Generic;
using UnityEngine;

// Shows the carousel's images in turn on the panel's UITexture; a click opens the link of the one shown.
public class CarouselManager : MonoBehaviour
{
    public float interval = 5;
    readonly List<Texture2D> _images = new List<Texture2D>();
    readonly List<string> _links = new List<string>();
    int _shown = -1;
    float _nextChange;

    public void AddImage(Texture2D image, string link)
    {
        _images.Add(image);
        _links.Add(link);
    }

    void Update()
    {
        if (_images.Count == 0 || Time.time < _nextChange)
            return;
        _shown = (_shown + 1) % _images.Count;
        GetComponent<UITexture>().mainTexture = _images[_shown];
        _nextChange = Time.time + interval;
    }

    void OnClick()
    {
        if (_shown >= 0)
            Application.OpenURL(_links[_shown]);
    }
}
