using UnityEngine;

public class AngleCircle : MonoBehaviour
{
    public static void removeMovementMarkers()
    {
    }

    public void onClickOnPosition(Vector3 position)
    {
    }
}
