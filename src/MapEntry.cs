/*
 * Builds a small preview image of a map from its file and shows it with the map's name in a menu
 * entry. LoadMapPreview starts the coroutine, which reads the file as JSON and collects the
 * platform cells by grid position. It sizes a texture to their bounding box, paints one pixel per
 * cell in a color chosen by the cell's type and turns the texture into the entry's sprite.
 * Painting is spread over several physics steps, and the image stays hidden until the sprite is
 * ready. In the game menu the entry also becomes a button that selects the map.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MapEntry : MonoBehaviour
{
    public Image mapImage;
    public Text mapTitle;
    /// <summary>
    /// One-based position of this entry's map in the game menu's map list; it is used both to find
    /// the file when none is given and to report the selection.
    /// </summary>
    public int index;

    public void LoadMapPreview (string file = null)
    {
        StartCoroutine(LoadMapPreview_IE(file));
    }

    public IEnumerator LoadMapPreview_IE (string file = null)
    {
        Dictionary<Vector2, string> platforms = new Dictionary<Vector2, string>();

        // The image is hidden until the new sprite is set at the end, so an old or empty image is
        // not shown while the preview loads.
        mapImage.enabled = false;

        if (file == null)
            file = GameMenuController.current.maps[index - 1];
        // Keeps only the file name after the last slash or backslash, and the next line drops its
        // last four characters, e.g. "maps/arena.xyz" gives "arena"; this is the title unless the
        // JSON names the map.
        string mapname = file.Substring(file.LastIndexOfAny(new[] { '\\', '/' }) + 1);
        mapname = mapname.Substring(0, mapname.Length - 4);

        JSONObject myData = new JSONObject(File.ReadAllText(file));
        if (myData.type == JSONObject.Type.OBJECT)
        {
            string value = "";
            // A "name" field in the file replaces the title taken from the file name.
            myData.GetField(out mapname, "name", mapname);
            JSONObject platform_data = myData.GetField("platforms");
            // Each key is a grid position written as "x,y"; keys that do not split into exactly
            // two parts are skipped.
            foreach (string key in platform_data.keys)
            {
                string[] keyParts = key.Split(',');
                if (keyParts.Length == 2)
                {
                    Vector2 pos = new Vector2(int.Parse(keyParts[0]), int.Parse(keyParts[1]));
                    platform_data.GetField(out value, key, "UB");
                    // Cells whose value is missing (read as the default "UB") or is "UB" or "D"
                    // get no pixel and do not count toward the image size.
                    if (value != "UB" && value != "D")
                    {
                        // Add throws on a duplicate position, such as from the keys "1,2" and
                        // "01,2".
                        platforms.Add(pos, value);
                    }
                }
            }
        }

        Vector2 lowest = new Vector2(float.MaxValue, float.MaxValue);
        Vector2 highest = new Vector2(float.MinValue, float.MinValue);
        foreach (KeyValuePair<Vector2, string> entry in platforms)
        {
            if (entry.Key.x < lowest.x)
                lowest.x = entry.Key.x;
            if (entry.Key.y < lowest.y)
                lowest.y = entry.Key.y;

            if (entry.Key.x > highest.x)
                highest.x = entry.Key.x;
            if (entry.Key.y > highest.y)
                highest.y = entry.Key.y;
        }

        // The bounds give the texture size, e.g. x from -2 to 3 gives 3 + 2 + 1 = 6 columns.
        int width = (int)(highest.x + Mathf.Abs(lowest.x)) + 1;
        int height = (int)(highest.y + Mathf.Abs(lowest.y)) + 1;

        Texture2D mini_map = new Texture2D(width, height, TextureFormat.ARGB32, false);
        // Clears every pixel to transparent so cells without a platform show nothing.
        for (int x = 0; x < width; x++)
        {
            for (int y = 0; y < height; y++)
            {
                mini_map.SetPixel(x, y, new Color(0, 0, 0, 0));
            }
        }

        // Waits for the end of the frame between clearing the texture and painting the cells.
        yield return new WaitForEndOfFrame();

        int i = 0;
        foreach (KeyValuePair<Vector2, string> entry in platforms)
        {
            // After every 51 painted cells the coroutine waits for the next physics step, so large
            // maps spread the work over several steps.
            if (i > 50)
            {
                yield return new WaitForFixedUpdate();
                i = 0;
            }
            Color color = Color.gray;
            // Only the text before the first tab picks the color: team bases take the team color
            // from the running map or else the editor, "C1" to "C4" are white, and everything
            // else, or a base with neither controller present, stays gray.
            switch (entry.Value.Split('\t')[0])
            {
                case "P1B":
                    if (MapManager.current != null)
                    {
                        color = MapManager.current.team_colors[0];
                    }
                    else if (MapEditorController.current != null)
                    {
                        color = MapEditorController.current.team_colors[0];
                    }
                    break;
                case "P2B":
                    if (MapManager.current != null)
                    {
                        color = MapManager.current.team_colors[1];
                    }
                    else if (MapEditorController.current != null)
                    {
                        color = MapEditorController.current.team_colors[1];
                    }
                    break;
                case "P3B":
                    if (MapManager.current != null)
                    {
                        color = MapManager.current.team_colors[2];
                    }
                    else if (MapEditorController.current != null)
                    {
                        color = MapEditorController.current.team_colors[2];
                    }
                    break;
                case "P4B":
                    if (MapManager.current != null)
                    {
                        color = MapManager.current.team_colors[3];
                    }
                    else if (MapEditorController.current != null)
                    {
                        color = MapEditorController.current.team_colors[3];
                    }
                    break;
                case "C1":
                case "C2":
                case "C3":
                case "C4":
                    color = Color.white;
                    break;
            }
            // Subtracting the lowest corner moves the smallest position to pixel (0, 0).
            mini_map.SetPixel((int)(entry.Key.x - lowest.x), (int)(entry.Key.y - lowest.y), color);
            i++;
        }

        yield return new WaitForFixedUpdate();
        // Apply uploads the painted pixels to the GPU; SetPixel changes are not visible before it.
        mini_map.Apply();
        yield return new WaitForFixedUpdate();
        // Point filtering keeps each cell a sharp square when the tiny texture is stretched.
        mini_map.filterMode = FilterMode.Point;
        mapImage.sprite = Sprite.Create(mini_map, new Rect(0, 0, mini_map.width, mini_map.height), new Vector2(0.5f, 0.5f));
        mapTitle.text = mapname;

        // Each run adds another click listener, so loading the preview again adds to the button's
        // listeners.
        if (GameMenuController.current != null)
            GetComponent<Button>().onClick.AddListener(() =>
            {
                GameMenuController.current.mapSelected(index);
                // Closes the map list by deactivating the object four parents above the entries'
                // parent.
                Objects.current.mapEntry_parent.parent.parent.parent.gameObject.SetActive(false);
                GameMenuController.current.selectedMapName.text = mapTitle.text;
            });

        mapImage.enabled = true;
    }
}
