/*
 * Holds one player's start layout and turns the start or additional platform sets on and off by
 * activating or deactivating their GameObjects.
 */
using UnityEngine;

public class PlayerStart : MonoBehaviour
{
    public ClientController player;
    public Platform kingPlatform;
    public Platform[] playerPlatforms;
    public Platform[] additionalPlatforms;

    public Transform camMount;

    public void setStartPlatformsVisibility(bool visible)
    {
        foreach (var item in playerPlatforms)
        {
            item.gameObject.SetActive(visible);
        }
    }

    public void setAdditionalPlatformsVisibility(bool visible)
    {
        foreach (var item in additionalPlatforms)
        {
            item.gameObject.SetActive(visible);
        }
    }
}
