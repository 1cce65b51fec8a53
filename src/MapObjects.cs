using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The detail objects and skyboxes a map can use. With the editor's object tool, a click places the
/// selected object at the mouse or picks up a placed one, which then follows the mouse (Q and E
/// turn it) until the next click puts it down.
/// </summary>
public class MapObjects : MonoBehaviour
{
    public static MapObjects current;

    public Material[] skyboxes;
    public Color current_color = Color.white;
    // The detail object prefabs, found by their names.
    public List<GameObject> prefabs = new List<GameObject>();
    public GameObject selected;

    void Awake()
    {
        current = this;
    }

    void Update()
    {
        MapEditorController editor = MapEditorController.current;
        if (editor == null || !editor.objectToolPanel.gameObject.activeInHierarchy || TouchHelper.isOverMenuItem)
            return;
        bool hasHit = Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out RaycastHit hit);
        MapObject editing = MapObject.current_selected;
        if (editing != null)
        {
            if (hasHit)
                editing.transform.position = hit.point;
            editing.transform.Rotate(new Vector3(0, Input.GetKeyDown(KeyCode.Q) ? -45 : Input.GetKeyDown(KeyCode.E) ? 45 : 0, 0));
            if (TouchHelper.isNormalClick)
                editing.EndEditing();
        }
        else if (TouchHelper.isNormalClick && hasHit)
        {
            MapObject clicked = hit.collider.GetComponentInParent<MapObject>();
            if (clicked != null)
            {
                MapObject.current_selected = clicked;
                // Off while it moves, or the mouse's ray would hit the object itself.
                clicked.GetComponent<BoxCollider>().enabled = false;
            }
            else if (selected != null)
                StartCoroutine(SpawnObject(selected.name, hit.point, Vector3.zero, current_color));
        }
    }

    /// <summary>
    /// Places a copy of the named prefab, named like it (maps store objects by that name); without
    /// a parent it goes under this object.
    /// </summary>
    public IEnumerator SpawnObject(string objectName, Vector3 position, Vector3 rotation, Color color, Transform parent = null)
    {
        GameObject prefab = prefabs.Find(p => p.name == objectName);
        if (prefab == null)
        {
            Debug.Log("Unknown map object " + objectName);
            yield break;
        }
        GameObject copy = Instantiate(prefab, parent != null ? parent : transform);
        copy.name = prefab.name;
        copy.transform.position = position;
        copy.transform.eulerAngles = rotation;
        foreach (Material material in copy.GetComponent<MeshRenderer>().materials)
            material.color = color;
    }
}
