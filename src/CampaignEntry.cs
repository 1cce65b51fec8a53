using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A campaign in the map editor's load list, showing the file's title and image.
/// </summary>
public class CampaignEntry : MonoBehaviour
{
    public Text campaignTitle;
    public Image campaignImage;

    public IEnumerator LoadCampaignPreview_IE(string file)
    {
        CampaignData campaign = CampaignData.FromJSON(File.ReadAllText(file));
        yield return null;
        campaignTitle.text = campaign.CampaignName;
        Texture2D image = campaign.CampaignImage;
        campaignImage.sprite = Sprite.Create(image, new Rect(0, 0, image.width, image.height), new Vector2(0.5f, 0.5f));
    }
}
