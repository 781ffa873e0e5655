/*
 * Shows the XP total, counting from an old value to a new one in ten steps; each UpdateText call
 * stops any count still running before starting a new one.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class XPDisplay : MonoBehaviour
{
    public static XPDisplay Instance { get; private set; }

    public TextMeshProUGUI text;

    private Coroutine upd;

    private void Awake()
    {
        Instance = this;
        UpdateText(0, 0);
    }

    /// <summary>
    /// Updates the xp display text.
    /// </summary>
    public void UpdateText (int from, int to)
    {
        if (upd != null)
        {
            StopCoroutine(upd);
            upd = null;
        }
        text.text = $"{from}";
        upd = StartCoroutine(Numbers(from, to));
    }

    private IEnumerator Numbers (int from, int to)
    {
        int times = 10;
        int dif = to - from;
        float v = from;
        for (int i = 0; i < times; i++)
        {
            v += (float)dif / times;
            text.text = $"{Mathf.Round(v)} xp";
            // Delays grow by 0.03 s per step, from 0 to 0.27 s, about 1.35 s in total.
            yield return new WaitForSeconds(0.1f * (i * 0.3f));
        }
        // Ends on the exact target, since the rounded float steps may land a unit off.
        text.text = $"{to} xp";
        upd = null;
    }
}
