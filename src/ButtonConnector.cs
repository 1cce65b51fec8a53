using UnityEngine;

public class ButtonConnector : MonoBehaviour
{
    public void select(GameObject button)
    {
    }
}
