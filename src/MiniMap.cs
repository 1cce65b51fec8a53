/*
 * Turns this object about its z axis each physics step to the yaw of the scene's camera
 * controller, so the minimap follows the camera's heading.
 */
using UnityEngine;

public class MiniMap : MonoBehaviour
{
    CameraController cameraController;

    private void Awake()
    {
        cameraController = FindObjectOfType<CameraController>();
    }

    private void FixedUpdate()
    {
        transform.eulerAngles = new Vector3(0, 0, cameraController.transform.eulerAngles.y);
    }
}
