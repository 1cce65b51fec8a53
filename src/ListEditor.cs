using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Editable list of text items.
/// </summary>
public class ListEditor : MonoBehaviour
{
    public List<string> elements = new List<string>();
    public UnityEvent<int> whenItemClicked = new UnityEvent<int>();
    public UnityEvent<int> whenItemAdded = new UnityEvent<int>();
    public UnityEvent<int> whenItemDeleted = new UnityEvent<int>();

    public int Count
    {
        get { return elements.Count; }
    }

    public void SetData(params string[] data)
    {
    }

    public void AddItemWithoutNotify(string item)
    {
    }

    public void UpdateElement()
    {
    }

    public void Clear()
    {
    }
}
