using Steamworks;
using UnityEngine;

/// <summary>
/// Whether the Steam account is used, and the account images it provides.
/// </summary>
public class SteamToggle : MonoBehaviour
{
    public static bool isOn
    {
        get { return SteamManager.Initialized; }
    }

    /// <summary>
    /// The friend's large avatar, or null when Steam has no image for it.
    /// </summary>
    public static Texture2D GetSteamImageAsTexture2D(ulong steamId)
    {
        if (!SteamManager.Initialized) return null;
        int image = SteamFriends.GetLargeFriendAvatar(new CSteamID { m_SteamID = steamId });
        if (image <= 0 || !SteamUtils.GetImageSize(image, out uint width, out uint height)) return null;
        byte[] rgba = new byte[width * height * 4];
        if (!SteamUtils.GetImageRGBA(image, rgba, rgba.Length)) return null;
        Texture2D texture = new Texture2D((int)width, (int)height);
        // Steam's rows run top to bottom, the texture's bottom to top.
        for (int y = 0; y < height; y++)
            for (int x = 0; x < width; x++)
            {
                int i = (int)(((height - 1 - y) * width + x) * 4);
                texture.SetPixel(x, y, new Color32(rgba[i], rgba[i + 1], rgba[i + 2], rgba[i + 3]));
            }
        texture.Apply();
        return texture;
    }

    public static Sprite GetSteamSprite(ulong steamId)
    {
        Texture2D texture = GetSteamImageAsTexture2D(steamId);
        return texture == null ? null : Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
    }
}
