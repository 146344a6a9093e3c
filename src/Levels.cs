/*
 * Holds the fixed level table. Each LevelInfo lists its wheel segments as parallel arrays of
 * segment index, wheel mode, center and clockwise flag, which have the same length in every entry,
 * plus emits and emitJudge.
 */
using UnityEngine;

public class LevelInfo
{
    public int envXIndex;
    public int[] segs;
    public Segment.WheelMode[] modes;
    public Vector2[] centerPos;
    public bool[] isClockwises;
    public int[] emits;
    public int emitJudge;
}

public static class Levels
{
    /// <summary>
    /// Three levels: one gravity wheel; two gravity wheels offset along y and turning opposite
    /// ways; and one whirl wheel. Only the third sets emits, so emits is null in the other two, and
    /// envXIndex stays 0 in all of them.
    /// </summary>
    public static LevelInfo[] LevelInfos = new LevelInfo[] {
        new LevelInfo {
            segs = new int[] { 0 },
            modes = new Segment.WheelMode[] { Segment.WheelMode.WheelGravity },
            centerPos = new Vector2[] { Vector2.zero },
            isClockwises = new bool[] { true },
            emitJudge = 5
        },
        new LevelInfo {
            segs = new int[] { 1, 2 },
            modes = new Segment.WheelMode[] { Segment.WheelMode.WheelGravity, Segment.WheelMode.WheelGravity },
            centerPos = new Vector2[] { new Vector2(0, -0.25f), new Vector2(0, 0.1f) },
            isClockwises = new bool[] { true, false },
            emitJudge = 5
        },
        new LevelInfo {
            segs = new int[] { 3 },
            modes = new Segment.WheelMode[] { Segment.WheelMode.WheelWhirl },
            centerPos = new Vector2[] { Vector2.zero },
            isClockwises = new bool[] { true },
            emits = new int[] { 0, 6 },
            emitJudge = 3
        }
    };
}
