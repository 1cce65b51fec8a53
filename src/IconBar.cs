using UnityEngine;

public class IconBar : MonoBehaviour
{
    public void setAmount(int amount)
    {
    }

    public void setMaxAmount(int maxAmount)
    {
    }
}
