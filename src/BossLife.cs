/*
 * Colors a row of life-point sprites to show a health count.
 */
using UnityEngine;

public class BossLife : MonoBehaviour
{
    public SpriteRenderer[] lifePoints;

    public void setHealth(int health)
    {
        foreach (SpriteRenderer sr in lifePoints)
        {
            if (health > 0)
            {
                sr.color = Color.green;
            }
            else
            {
                sr.color = Color.gray;
            }
            // Counting down once per sprite turns the first health sprites green, so health 2
            // across 4 sprites gives green, green, gray, gray.
            health--;
        }
    }
}
