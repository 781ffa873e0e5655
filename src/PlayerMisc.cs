/*
 * Offsets the void material by the camera position times 0.05 each physics step.
 */
using UnityEngine;

public class PlayerMisc : MonoBehaviour
{
    public Material voidMat;
    Camera cam;

    void Start()
    {
        cam = Camera.main;
    }

    void FixedUpdate()
    {
        voidMat.SetVector("_VoidOffset", cam.transform.position * 0.05f);
    }
}
