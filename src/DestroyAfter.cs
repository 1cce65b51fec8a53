using UnityEngine;

/// <summary>
/// Destroys its GameObject time_to_destroy seconds after it starts.
/// </summary>
public class DestroyAfter : MonoBehaviour
{
    public float time_to_destroy;
    private float elapsed;

    void Update()
    {
        // Compared every frame, so a value set after AddComponent or Instantiate still counts.
        elapsed += Time.deltaTime;
        if (elapsed >= time_to_destroy)
            Destroy(gameObject);
    }
}
