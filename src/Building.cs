/*
 * Serializable building data: look, price, and maximum and current output.
 */
using UnityEngine;

[System.Serializable]
public struct Building
{
    public string name;
    public string emojiString;

    public float maxOutput;
    public float output;
    public float price;

    public Color color;
    public Sprite icon;
}
