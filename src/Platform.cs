/*
 * Map tile whose world x and z form its grid position. It switches between hidden, visible dirt
 * and wireframe looks, cancelling running coroutines and Transition components before each switch,
 * and it reports clicks on itself to the MapController.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class Platform : MonoBehaviour
{
    public Vector2 position
    {
        get
        {
            return new Vector2(transform.position.x, transform.position.z);
        }
    }

    public bool player_base = false;

    public bool useable = true;
    public int captured_by_player = -2;

    public bool hasNeighbour = false;

    public bool isBuilt = false;

    public void hide()
    {
        GetComponent<MeshRenderer>().material = MapManager.current.dirtMaterial;
        removeTransition();
        gameObject.SetActive(false);
    }

    public void hideAfter(float seconds)
    {
        StartCoroutine(ie_hideAfter(seconds));
    }

    IEnumerator ie_hideAfter(float seconds)
    {
        yield return new WaitForSeconds(seconds);
        GetComponent<MeshRenderer>().material = MapManager.current.dirtMaterial;
        // The tile drops to y -0.7 before it is deactivated; showWired later resets y to 0.
        transform.localPosition = new Vector3(transform.localPosition.x, -0.7f, transform.localPosition.z);
        removeTransition();
        gameObject.SetActive(false);
    }

    public void show()
    {
        gameObject.SetActive(true);
        GetComponent<MeshRenderer>().material = MapManager.current.dirtMaterial;
        removeTransition();
    }

    public void showWired()
    {
        gameObject.SetActive(true);
        GetComponent<MeshRenderer>().material = MapManager.current.wireMaterial;
        removeTransition();
        transform.localPosition = new Vector3(transform.localPosition.x, 0, transform.localPosition.z);
    }

    void removeTransition()
    {
        // This also stops any pending ie_hideAfter, so a show or showWired call is not undone by
        // an earlier delayed hide.
        StopAllCoroutines();
        foreach (var item in GetComponents<Transition>())
        {
            Destroy(item);
        }
    }

    private void OnMouseOver()
    {
        // OnMouseOver runs on every frame the cursor stays over the collider, so these TouchHelper
        // checks decide when a click is actually sent.
        if (TouchHelper.isNormalClick && !TouchHelper.isOverMenuItem)
        {
            ClientController.current.GetComponent<MapController>().ClickedOnPlatform(position);
        }
    }
}
