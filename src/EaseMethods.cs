using UnityEngine;

public static class EaseMethods
{
    /// <summary> sin(x·π/2): 0 at 0 and 1 at 1. </summary>
    public static float OutSine(float x) => Mathf.Sin(x * Mathf.PI / 2);

    /// <summary> 1-(1-x)^4: 0 at 0 and 1 at 1. </summary>
    public static float OutQuart(float x) => 1 - Mathf.Pow(1 - x, 4);
}
