// Stand-in for the Steamworks.NET binding and its SteamManager: the sign-in service is never running here, so it is never initialized.
using System;

namespace Steamworks
{
    public struct CSteamID
    {
        public ulong m_SteamID;

        public override string ToString()
        {
            return m_SteamID.ToString();
        }
    }

    public static class SteamUser
    {
        public static CSteamID GetSteamID()
        {
            throw new InvalidOperationException("Steamworks is not initialized.");
        }
    }

    public static class SteamFriends
    {
        public static string GetPersonaName()
        {
            throw new InvalidOperationException("Steamworks is not initialized.");
        }

        // Without a running client there is no avatar: image handle 0.
        public static int GetLargeFriendAvatar(CSteamID steamIDFriend)
        {
            return 0;
        }
    }

    public static class SteamUtils
    {
        public static bool GetImageSize(int iImage, out uint pnWidth, out uint pnHeight)
        {
            pnWidth = pnHeight = 0;
            return false;
        }

        public static bool GetImageRGBA(int iImage, byte[] pubDest, int nDestBufferSize)
        {
            return false;
        }
    }
}

public static class SteamManager
{
    public static bool Initialized { get { return false; } }
}
