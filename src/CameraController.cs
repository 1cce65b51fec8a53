using UnityEngine;

/// <summary>
/// The game camera's rig; the minimap turns with it.
/// </summary>
public class CameraController : MonoBehaviour
{
}
