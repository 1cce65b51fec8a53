/*
 * Turns a 3D object into a flat UI picture once at start. Start creates a temporary camera and a
 * copy of the object at anchor, then places the camera in front of and above the copy. It renders
 * a single frame into a render texture and copies that into a readable texture. The background
 * pixels are made transparent, the result becomes the sprite of this object's Image, and the
 * temporaries are destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

public class MeshCanvasRenderer : MonoBehaviour
{
    public GameObject renderObject;
    /// <summary>
    /// Camera distance from the copy along the copy's forward axis; up is the camera's height above
    /// it.
    /// </summary>
    public float forward = 5;
    public float up = 2;
    public Vector2 size = new Vector2(512, 512);

    RenderTexture texture;
    public Vector3 anchor;

    public void Start()
    {
        GameObject renderCamera = new GameObject();
        Camera cam = renderCamera.AddComponent<Camera>();
        cam.backgroundColor = new Color(0, 0, 0, 0);
        // The render texture is cleared to the transparent background, which is keyed out below.
        cam.clearFlags = CameraClearFlags.SolidColor;

        texture = new RenderTexture((int)size.x, (int)size.y, 24);

        GameObject renderClone = Instantiate(renderObject, anchor, Quaternion.identity);

        renderCamera.transform.position = renderClone.transform.position + renderClone.transform.forward * forward;
        renderCamera.transform.position += Vector3.up * up;
        renderCamera.transform.LookAt(renderClone.transform);
        // The copy is turned only after the camera has aimed at its position, so the picture shows
        // it from an angle.
        renderClone.transform.eulerAngles = new Vector3(0, -30, 0);

        cam.targetTexture = texture;
        cam.Render();

        Texture2D cardTexture = new Texture2D(texture.width, texture.height, TextureFormat.ARGB32, false);
        Rect rect = new Rect(0, 0, texture.width, texture.height);
        // ReadPixels reads from the active render texture, so it is made active for the copy and
        // reset afterward.
        RenderTexture.active = texture;
        cardTexture.ReadPixels(rect, 0, 0);
        RenderTexture.active = null;
        
        Color32[] pixels = cardTexture.GetPixels32();
        // The first pixel is the bottom-left corner; every pixel equal to it, including any such
        // pixel in the object itself, becomes fully transparent.
        Color32 background = pixels[0];

        for (int i = 0; i < pixels.Length; i++)
        {
            if (pixels[i].Equals(background))
            {
                pixels[i] = new Color32();
            }
        }

        cardTexture.SetPixels32(pixels);
        cardTexture.Apply();

        GetComponent<Image>().sprite = Sprite.Create(cardTexture, new Rect(0, 0, cardTexture.width, cardTexture.height), new Vector2(0.5f, 0.5f));

        // The temporaries are removed immediately since the sprite already holds the pixels.
        DestroyImmediate(renderClone);
        DestroyImmediate(renderCamera);
        DestroyImmediate(texture);
    }
}
