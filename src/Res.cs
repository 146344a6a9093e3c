/*
 * Four opaque colors by index, from white through warmer tones to red.
 */
using UnityEngine;

public static class Res
{
    public static Color[] levelColors = new Color[] {
        new Color(1, 1, 1, 1),
        new Color(1, 0.9f, 0.3f, 1),
        new Color(1, 0.6f, 0.2f, 1),
        new Color(1, 0.3f, 0.3f, 1)
    };
}
