using UnityEngine;

/// <summary>
/// Has no behaviour of its own; its empty Start and Update do nothing.
/// </summary>
public class UnitSelectionMarker : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
