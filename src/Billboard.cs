/*
 * Late each frame, copies the main camera's rotation onto this object, twisted by roll degrees
 * about the view axis.
 */
using UnityEngine;

/// <summary>Always face the camera.</summary>
[DefaultExecutionOrder(100)]
public class Billboard : MonoBehaviour
{
    public float roll;
    Camera cam;
    void LateUpdate()
    {
        if (!cam) cam = Camera.main;
        if (!cam) return;
        transform.rotation = cam.transform.rotation * Quaternion.Euler(0, 0, roll);
    }
}
