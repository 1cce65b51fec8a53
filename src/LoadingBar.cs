using UnityEngine;

public class LoadingBar : MonoBehaviour
{
    public void setPercentage(float value, float max)
    {
    }
}
