/*
 * Each frame, copies the main camera's forward direction onto this object so it always faces the
 * same way as the camera.
 */
using UnityEngine;

public class AlwaysToCam : MonoBehaviour
{
    void Update()
    {
        transform.forward = Camera.main.transform.forward;
    }
}
