using UnityEngine;

/// <summary>
/// Moves its object to a target local position over time.
/// </summary>
public class Transition : MonoBehaviour
{
    public enum Type
    {
        LINEAR,
        EASE
    }

    public static void addToObject(GameObject target, Type type, Vector3 position, float speed)
    {
    }
}
