using UnityEngine;

public class SteamToggle : MonoBehaviour
{
    public static bool isOn;

    public static Texture2D GetSteamImageAsTexture2D(ulong steamId)
    {
        return null;
    }

    public static Sprite GetSteamSpriteAsTexture2D(ulong steamId)
    {
        return null;
    }
}
