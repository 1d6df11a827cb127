/*
 * Holds TextMesh Pro rich-text fragments for UI and prompt strings: <sprite=N> inserts sprite N of
 * the text's sprite asset, and each color opener needs colorEnd.
 */
using UnityEngine;
public static class MyText
{
    /// <summary>
    /// These are static but not readonly, so any assignment changes every string built afterwards.
    /// </summary>
    public static string foodIcon = "<sprite=0>";
    public static string energyIcon = "<sprite=1>";
    public static string cultureIcon = "<sprite=3>";
    public static string buildIcon = "<sprite=10>";
    public static string peopleIcon = "<sprite=6>";
    public static string happyIcon = "<sprite=5>";
    public static string unhappyIcon = "<sprite=4>";
    public static string arrowLeftIcon = "<sprite=8>";
    public static string arrowRightIcon = "<sprite=9>";
    public static string coinIcon = "<sprite=2>";
    public static string researchIcon = "<sprite=7>";


    public static string brown = "<color=#C69066>";
    public static string purple = "<color=#CD00FF>";
    public static string yellow = "<color=#FCE900>";
    public static string green = "<color=#73FF73>";
    public static string red = "<color=#FF6464>";
    public static string colorEnd = "</color>";
}
