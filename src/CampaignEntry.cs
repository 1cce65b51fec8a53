using System.Collections;
using UnityEngine;

public class CampaignEntry : MonoBehaviour
{
    public IEnumerator LoadCampaignPreview_IE(string file)
    {
        yield break;
    }
}
