using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Editable list of text items, one entry each under content: the entry's Button picks it, its
/// child "Value" shows it (an InputField when values are typed in, else a Text) and its child
/// "Delete" removes it. The Add button's AddItem appends newItem.
/// </summary>
public class ListEditor : MonoBehaviour
{
    public List<string> elements = new List<string>();
    public UnityEvent<int> whenItemClicked = new UnityEvent<int>();
    public UnityEvent<int> whenItemAdded = new UnityEvent<int>();
    public UnityEvent<int> whenItemDeleted = new UnityEvent<int>();
    public GameObject entryPrefab;
    public Transform content;
    public string newItem = "";

    public int Count
    {
        get { return elements.Count; }
    }

    public void SetData(params string[] data)
    {
        elements = new List<string>(data);
        UpdateElement();
    }

    public void AddItemWithoutNotify(string item)
    {
        elements.Add(item);
        UpdateElement();
    }

    public void AddItem()
    {
        AddItemWithoutNotify(newItem);
        whenItemAdded.Invoke(elements.Count - 1);
    }

    public void UpdateElement()
    {
        foreach (Transform entry in content)
            Destroy(entry.gameObject);
        for (int i = 0; i < elements.Count; i++)
        {
            int index = i;
            GameObject entry = Instantiate(entryPrefab, content);
            entry.name = entryPrefab.name;
            InputField field = entry.GetComponentInChildren<InputField>(true);
            if (field != null)
            {
                field.SetTextWithoutNotify(elements[i]);
                field.onValueChanged.AddListener((string text) => elements[index] = text);
            }
            else
                entry.GetComponentInChildren<Text>(true).text = elements[i];
            entry.GetComponent<Button>().onClick.AddListener(() => whenItemClicked.Invoke(index));
            entry.transform.Find("Delete").GetComponent<Button>().onClick.AddListener(() =>
            {
                elements.RemoveAt(index);
                UpdateElement();
                whenItemDeleted.Invoke(index);
            });
        }
    }

    public void Clear()
    {
        elements.Clear();
        UpdateElement();
    }
}
