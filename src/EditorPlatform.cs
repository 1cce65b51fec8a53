/*
 * Editor-side map tile that takes its material and team color from MapEditorController.current
 * according to platformState. It marks a leader spawn with a stripped crown model, and states
 * whose names begin with C with a tinted flag. UpdateBlock is the one method that rebuilds the
 * look: Start calls it once, and FromString calls it after loading state. ToString and FromString
 * share a tab-separated line of "x,z", the state name, and an optional "1" for a leader spawn, but
 * FromString reads back only the state and the flag, never the position.
 */
using UnityEngine;
using static Protocol;

public class EditorPlatform : MonoBehaviour
{
    /// <summary>
    /// The default UB selects the emptyField material in UpdateBlock.
    /// </summary>
    public PlatformState platformState = PlatformState.UB;
    /// <summary>
    /// UpdateBlock keeps this true only for P1B to P4B; the P?A, UB, B and D cases clear it
    /// directly, and the C states clear it through the StartsWith check.
    /// </summary>
    public bool isLeaderSpawn = false;

    // Start is called before the first frame update
    public void Start()
    {
        UpdateBlock();
    }

    public void UpdateBlock()
    {
        // The tile receives a shared material; reading .material back gives this renderer its own
        // copy, so the color and _Metallic changes affect only this tile.
        switch (platformState)
        {
            case PlatformState.P1B:
            case PlatformState.C1:
                GetComponent<MeshRenderer>().material = MapEditorController.current.playerBase;
                GetComponent<MeshRenderer>().material.color = MapEditorController.current.team_colors[0];
                break;
            case PlatformState.P2B:
            case PlatformState.C2:
                GetComponent<MeshRenderer>().material = MapEditorController.current.playerBase;
                GetComponent<MeshRenderer>().material.color = MapEditorController.current.team_colors[1];
                break;
            case PlatformState.P3B:
            case PlatformState.C3:
                GetComponent<MeshRenderer>().material = MapEditorController.current.playerBase;
                GetComponent<MeshRenderer>().material.color = MapEditorController.current.team_colors[2];
                break;
            case PlatformState.P4B:
            case PlatformState.C4:
                GetComponent<MeshRenderer>().material = MapEditorController.current.playerBase;
                GetComponent<MeshRenderer>().material.color = MapEditorController.current.team_colors[3];
                break;
            // Plain C keeps playerBase's own color, unlike C1 to C4.
            case PlatformState.C:
                GetComponent<MeshRenderer>().material = MapEditorController.current.playerBase;
                break;
            case PlatformState.P1A:
                GetComponent<MeshRenderer>().material = MapEditorController.current.buildField;
                GetComponent<MeshRenderer>().material.color = MapEditorController.current.team_colors[0];
                GetComponent<MeshRenderer>().material.SetFloat("_Metallic", 0.0f);
                isLeaderSpawn = false;
                break;
            case PlatformState.P2A:
                GetComponent<MeshRenderer>().material = MapEditorController.current.buildField;
                GetComponent<MeshRenderer>().material.color = MapEditorController.current.team_colors[1];
                GetComponent<MeshRenderer>().material.SetFloat("_Metallic", 0.0f);
                isLeaderSpawn = false;
                break;
            case PlatformState.P3A:
                GetComponent<MeshRenderer>().material = MapEditorController.current.buildField;
                GetComponent<MeshRenderer>().material.color = MapEditorController.current.team_colors[2];
                GetComponent<MeshRenderer>().material.SetFloat("_Metallic", 0.0f);
                isLeaderSpawn = false;
                break;
            case PlatformState.P4A:
                GetComponent<MeshRenderer>().material = MapEditorController.current.buildField;
                GetComponent<MeshRenderer>().material.color = MapEditorController.current.team_colors[3];
                GetComponent<MeshRenderer>().material.SetFloat("_Metallic", 0.0f);
                isLeaderSpawn = false;
                break;
            case PlatformState.UB:
                GetComponent<MeshRenderer>().material = MapEditorController.current.emptyField;
                isLeaderSpawn = false;
                break;
            case PlatformState.B:
                GetComponent<MeshRenderer>().material = MapEditorController.current.buildField;
                isLeaderSpawn = false;
                break;
            case PlatformState.D:
                GetComponent<MeshRenderer>().material = MapEditorController.current.decoField;
                isLeaderSpawn = false;
                break;
        }

        // Matches C and C1 to C4 by enum name. For example, C3.ToString() is "C3", so this runs
        // after the team color has already been set.
        if(platformState.ToString().StartsWith("C"))
        {
            isLeaderSpawn = false;
            GetComponent<MeshRenderer>().material.SetFloat("_Metallic", 0.0f);
        }

        // Both branches destroy existing children first, so calling UpdateBlock again replaces the
        // marker instead of stacking a second one.
        if (isLeaderSpawn)
        {
            foreach (Transform item in transform)
            {
                Destroy(item.gameObject);
            }
            // The crown is only a preview: its BossLife component and all of its child objects are
            // destroyed, leaving just the crown's root object.
            GameObject crown = Instantiate(MapEditorController.current.crownObject, transform);
            Destroy(crown.GetComponent<BossLife>());
            foreach (Transform item in crown.transform)
            {
                Destroy(item.gameObject);
            }
        }
        else
        {
            foreach (Transform item in transform)
            {
                Destroy(item.gameObject);
            }
            if (platformState.ToString().StartsWith("C"))
            {
                var flag = Instantiate(MapEditorController.current.flagObject, transform);
                // The flag copies the tile's final color, so a C1 flag shows team_colors[0], while
                // a plain C flag shows playerBase's color.
                flag.GetComponent<SpriteRenderer>().color = GetComponent<MeshRenderer>().material.color;
            }
        }
    }

    public override string ToString()
    {
        // A tile at x 3, z -2 in state P2B that is a leader spawn gives "3,-2\tP2B\t1".
        return transform.position.x + "," + transform.position.z + "\t" + platformState + (isLeaderSpawn ? "\t1" : "");
    }

    public void FromString(string str)
    {
        string[] splits = str.Split('\t');
        if (splits.Length >= 2)
        {
            // splits[0], the position, is never read. Enum.Parse throws if the name is not a
            // PlatformState member.
            platformState = (PlatformState)System.Enum.Parse(typeof(PlatformState), splits[1]);
        }
        // A two-field line leaves isLeaderSpawn unchanged rather than clearing it; UpdateBlock
        // then clears it for every state except P1B to P4B.
        if (splits.Length == 3)
        {
            isLeaderSpawn = splits[2] == "1";
        }
        UpdateBlock();
    }
}
