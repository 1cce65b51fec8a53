using UnityEngine;

/// <summary>
/// Marks the campaign's next/previous world buttons so the editor can move them.
/// </summary>
public class MapButton : MonoBehaviour
{
}
