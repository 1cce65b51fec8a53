using UnityEngine;

/// <summary>
/// Marks the campaign's next/previous world arrows: the map editor's move mode finds them by it
/// (through their BoxCollider) to pick them up.
/// </summary>
public class MapButton : MonoBehaviour
{
}
