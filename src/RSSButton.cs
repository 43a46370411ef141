/*
 * Unity component exposing two public labels, title and body.
 */
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class RSSButton : MonoBehaviour
{
    public UILabel title;
    public UILabel body;
}
