using UnityEngine;

/// <summary>
/// Moves its object to a target local position over frames, then removes itself.
/// </summary>
public class Transition : MonoBehaviour
{
    public enum Type
    {
        LINEAR,
        EASE
    }

    public Type type;
    public Vector3 target;
    public float speed;

    /// <summary>
    /// LINEAR moves speed units a second; EASE covers the fraction speed of the remaining way a
    /// second, slowing down near the target. A newer transition replaces a running one.
    /// </summary>
    public static void addToObject(GameObject target, Type type, Vector3 position, float speed)
    {
        foreach (Transition running in target.GetComponents<Transition>())
            Destroy(running);
        Transition transition = target.AddComponent<Transition>();
        transition.type = type;
        transition.target = position;
        transition.speed = speed;
    }

    void Update()
    {
        Vector3 way = target - transform.localPosition;
        float step = speed * Time.deltaTime * (type == Type.EASE ? way.magnitude : 1);
        if (way.magnitude <= Mathf.Max(step, 0.01f))
        {
            transform.localPosition = target;
            Destroy(this);
        }
        else
            transform.localPosition += way.normalized * step;
    }
}
