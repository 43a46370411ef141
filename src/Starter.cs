/*
 * Fills a news panel from an RSS feed and a carousel from an XML list of images, each fetched by
 * its own coroutine started in Awake. Feed items are kept only if one of their categories contains
 * one of three keywords, up to numberOfFeeds of them. Each carousel image is downloaded separately
 * and handed to CarouselManager with its link. Any request error leaves that panel unchanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class Starter : MonoBehaviour
{
    public GameObject rssEntry;
    public GameObject newsPanel;
    public GameObject carouselPanel;
    /// <summary>
    /// Decremented as entries are made; a starting value of zero or less never reaches zero, so
    /// every matching item is shown.
    /// </summary>
    public int numberOfFeeds = 5;

    private void Awake()
    {
        StartCoroutine(DownloadRSSAndCreatePanel());
        StartCoroutine(DownloadCarouselAndCreatePanel());
    }

    private IEnumerator DownloadRSSAndCreatePanel()
    {
        WWW rss = new WWW("http://www.game.example/feed/");

        yield return rss;
        if (rss.error == null)
        {
            CreateRSS(rss.text);
        }
    }

    private IEnumerator DownloadCarouselAndCreatePanel()
    {
        WWW carousel = new WWW("http://www.game.example/carousel.xml");

        yield return carousel;
        if (carousel.error == null)
        {
            CreateCarousel(carousel.text);
        }
    }

    private void CreateRSS(string text)
    {
        XmlDocument xml = new XmlDocument();
        // With no resolver, external DTDs and entities in the downloaded XML are not fetched.
        xml.XmlResolver = null;
        xml.LoadXml(text);
        XmlNodeList list = xml.SelectNodes("//item");
        UIGrid grid = newsPanel.GetComponent<UIGrid>();
        foreach (XmlNode node in list)
        {
            XmlNodeList categories = node.SelectNodes("category");
            bool found = false;
            foreach (XmlNode category in categories)
            {
                string cat = category.InnerText.Trim();
                if (cat.Contains("News") || cat.Contains("New Releases") || cat.Contains("Coming Soon"))
                {
                    found = true;
                    break;
                }
            }
            if (!found)
                continue;
            GameObject item = Instantiate(rssEntry) as GameObject;
            item.transform.parent = newsPanel.transform;
            item.transform.localScale = Vector3.one;
            RSSButton button = item.GetComponentInChildren<RSSButton>();
            button.title.text = DecodeHtmlChars(node.SelectSingleNode("title").InnerText);
            button.body.text = DecodeHtmlChars(node.SelectSingleNode("description").InnerText);
            OpenOnClick open = item.GetComponentInChildren<OpenOnClick>();
            open.url = node.SelectSingleNode("link").InnerText;

            // Pre-decrement: starting from 5, the loop stops right after the fifth matching entry.
            if (--numberOfFeeds == 0)
                break;
        }

        grid.Reposition();
    }

    /// <summary>
    /// Replaces decimal references with their character: "&amp;#65;BC" splits into "" and "65;BC"
    /// and becomes "ABC". A piece with no ';' or a non-decimal code, such as hex "&amp;#x41;",
    /// throws and is restored with its "&amp;#" prefix.
    /// </summary>
    private string DecodeHtmlChars(string source)
    {
        string[] array = source.Split(new string[]{"&#"}, StringSplitOptions.None);
        for (int i = 1; i < array.Length; i++)
        {
            int index = array[i].IndexOf(';');
            try
            {
                string toConvert = array[i].Substring(0, index);
                int charCode = Convert.ToInt32(toConvert, 10);

                array[i] = Convert.ToChar(charCode) + array[i].Substring(index + 1);
            }
            catch
            {
                array[i] = "&#" + array[i];
            }
        }
        return String.Join("", array);
    }

    private void CreateCarousel(string text)
    {
        XmlDocument xml = new XmlDocument();
        xml.XmlResolver = null;
        xml.LoadXml(text);
        XmlNodeList list = xml.SelectNodes("//image");
        foreach (XmlNode node in list)
        {
            StartCoroutine(DownloadCarouselImage(node));
        }
    }

    private IEnumerator DownloadCarouselImage(XmlNode node)
    {
        string url = node.SelectSingleNode("url").InnerText;
        
        WWW www = new WWW(url);
        www.threadPriority = ThreadPriority.High;
        yield return www;

        CarouselManager manager = carouselPanel.GetComponent<CarouselManager>();

        if (www.error == null)
        {
            // LoadImageIntoTexture replaces the 2x2 placeholder with the image's own size.
            Texture2D newTexture = new Texture2D(2, 2, TextureFormat.DXT5, false);
            www.LoadImageIntoTexture(newTexture);
            manager.AddImage(newTexture, node.SelectSingleNode("link").InnerText);
        }
    }
}
