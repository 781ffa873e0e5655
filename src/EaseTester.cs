/*
 * Every physics step, this redraws the line renderer as a 500-point plot of EaseMethods.OutSine,
 * one x unit apart and scaled by 55.
 */
using UnityEngine;

public class EaseTester : MonoBehaviour
{
    public LineRenderer lr;

    private int points = 500;

    private void FixedUpdate()
    {
        lr.positionCount = points;
        Vector3[] pos = new Vector3[points];
        for(int i = 0; i < points; i++)
        {
            // The sample input grows by 0.2 per point, so point 10 plots OutSine(2).
            float x = i * 0.2f;
            pos[i] = new Vector2(i, EaseMethods.OutSine(x) * 55);
        }
        lr.SetPositions(pos);
    }
}
