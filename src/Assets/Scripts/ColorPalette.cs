/*
 * Shared static tint colors, each built from 0–255 channel values divided by 255 to fit Unity's
 * 0–1 Color range.
 */
using UnityEngine;

public class ColorPalette : MonoBehaviour {

    public static Color green = new Color(112f / 255f, 242f / 255f, 182f / 255f);
    public static Color yellow = new Color(242f / 255f, 231f / 255f, 112f / 255f);
    public static Color red = new Color(251f / 255f, 123f / 255f, 128f / 255f);
    public static Color purple = new Color(228f / 255f, 133f / 255f, 1f, 1f);
    public static Color gray = new Color(154f/255f, 157f/255f, 150f/255f);

}
