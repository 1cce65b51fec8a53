using UnityEngine;

/// <summary>
/// Switches a standard-shader material between opaque and alpha-faded drawing.
/// </summary>
public static class StandardShaderUtils
{
    public enum BlendMode
    {
        Opaque,
        Fade
    }

    public static void ChangeRenderMode(Material material, BlendMode blendMode)
    {
        bool fade = blendMode == BlendMode.Fade;
        // The shader's own numbers: mode 0 opaque / 2 fade; blend One-Zero or SrcAlpha-OneMinusSrcAlpha.
        material.SetFloat("_Mode", fade ? 2 : 0);
        material.SetFloat("_SrcBlend", fade ? 5 : 1);
        material.SetFloat("_DstBlend", fade ? 10 : 0);
        material.SetFloat("_ZWrite", fade ? 0 : 1);
    }
}
