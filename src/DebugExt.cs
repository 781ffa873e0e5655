using System.Collections.Generic;

public static class DebugExt
{
    /// <summary> Every generation time recorded so far, in seconds. </summary>
    public static List<float> Times = new List<float>();

    public static void SaveTime(float seconds) => Times.Add(seconds);
}
