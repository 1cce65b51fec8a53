/*
 * Floating text showing a signed amount, red for negative and green otherwise, that rises and
 * fades over displayTime before destroying itself; ShowDamageNumber spawns it and sets the number.
 */
using UnityEngine;

public class DamageNumber : MonoBehaviour
{

    public float displayTime = 3f;
    public float upSpeed = 3f;

    private float timeLeft;
    public TextMesh text;

    public static void ShowDamageNumber(Vector2 pos, int number)
    {
        if (number == 0) return;
        GameObject effect = GameObject.Instantiate(Objects.current.numberEffect);
        // Map x and y of the 2D position onto world x and z, one unit up.
        effect.transform.position = new Vector3(pos.x, 1, pos.y);
        effect.GetComponent<DamageNumber>().SetNumber(number);
    }

    void Awake()
    {
        timeLeft = displayTime;
    }

    void FixedUpdate()
    {
        transform.position += Vector3.up * upSpeed * Time.fixedDeltaTime;
        Color color = text.color;
        // Alpha falls linearly, e.g. 1.5 s left of 3 s gives 0.5.
        color.a = Mathf.Clamp(timeLeft / displayTime, 0f, 1f);
        text.color = color;
        timeLeft -= Time.fixedDeltaTime;
        if (timeLeft < 0) Destroy(gameObject);
    }

    void SetNumber(int number)
    {
        if (number < 0) {
            text.color = Color.red;
            text.text = "- " + Mathf.Abs(number);
        } else
        {
            text.color = Color.green;
            text.text = "+ " + number;
        }
    }
}
