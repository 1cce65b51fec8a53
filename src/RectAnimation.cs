/*
 * Eases a UI element toward newPos each physics step; a zero newPos means idle, so the origin
 * cannot be a target.
 */
using UnityEngine;

public class RectAnimation : MonoBehaviour
{
    public RectTransform rectTransform;
    public float smoothTime = 5;
    public Vector3 newPos = Vector3.zero;

    void FixedUpdate()
    {
        if (newPos != Vector3.zero)
        {
            rectTransform.localPosition = Vector3.Lerp(rectTransform.localPosition, newPos, smoothTime * Time.fixedDeltaTime);

            // Unity's Vector3 equality is approximate, so the target is cleared once the element
            // is close enough.
            if (rectTransform.localPosition == newPos)
            {
                newPos = Vector3.zero;
            }
        }
    }
}
