/*
 * A fixed list of three auto-level entries, each holding one segment index: 1, 2 and 3 in order.
 */
using System.Collections.Generic;

public class AutoLevelInfo
{
    public int[] segXIndex;
}

public static class AutoLevels
{
    public static List<AutoLevelInfo> AutoLevelInfos = new List<AutoLevelInfo> {
        new AutoLevelInfo { segXIndex = new int[] { 1 } },
        new AutoLevelInfo { segXIndex = new int[] { 2 } },
        new AutoLevelInfo { segXIndex = new int[] { 3 } }
    };
}
