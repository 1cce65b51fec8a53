using UnityEngine;

public static class StandardShaderUtils
{
    public enum BlendMode
    {
        Opaque,
        Fade
    }

    public static void ChangeRenderMode(Material material, BlendMode blendMode)
    {
    }
}
