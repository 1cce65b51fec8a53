/*
 * On click, sends this pointer's local position to the AngleCircle above it.
 */
using UnityEngine;

public class TargetPointer : MonoBehaviour
{
    public void OnClick()
    {
        GetComponentInParent<AngleCircle>().onClickOnPosition(transform.localPosition);
    }
}
