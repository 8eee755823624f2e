/*
 * Asset holding one book's settings: the keys and titles of its reading sections, its unit and
 * game text assets with unit titles, image and object names, day and night font and background
 * colours, and a title font.
 */
using UnityEngine;

public class BookData : ScriptableObject
{
    /// <summary>
    /// The type keys start with fixed values, while every title and help text starts empty and is
    /// filled in on the asset.
    /// </summary>
    public string fluidityType = "fluidity";
    public string fluidityTitle = string.Empty;
    public string fluidityHelp = string.Empty;

    public string comprehensionType = "comprehension";
    public string comprehensionTitle = string.Empty;

    public string punctuationTitle = string.Empty;
    public string vocabularyTitle = string.Empty;

    public TextAsset[] units;
    public string[] unitTitles;
    public TextAsset[] games;
    public string[] images;
    public string[] gameObjects;

    public Color dayFontColor = Color.black;
    public Color nightFontColor = Color.white;
    public Color dayBGColor = Color.white;
    public Color nightBGColor = Color.black;
    public FontData titleFont;
}
