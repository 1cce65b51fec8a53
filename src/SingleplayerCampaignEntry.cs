/*
 * Shows one singleplayer campaign in a list: its picture, name, completion percentage, a row of
 * icons with one per level, and a cloud button. LoadCampaignPreview_IE reads the campaign JSON
 * from a file or from a code string and sets the title, level count and picture. UpdateDisplay
 * then rebuilds the icons. The cloud button stays hidden until setUploadState reports whether the
 * campaign is already in the cloud; toggling it hands the stored file name to the singleplayer
 * manager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class SingleplayerCampaignEntry : MonoBehaviour
{
    public Image campaignImage;
    public Text campaignTitle;
    public Text completionPercentage;
    public Transform levelCompletionParent;
    public Sprite worldImage;
    public Color completedColor;
    public Color incompleteColor;
    public Button cloudButton;
    public Image upInCloud;
    public Image uploadToCloud;
    /// <summary>
    /// levelsCompleted and percentageComplete are only read in this class, by UpdateDisplay.
    /// </summary>
    public int levelsAvailable, levelsCompleted;
    public int percentageComplete;
    /// <summary>
    /// Campaign file name without its folder and last nine characters; it stays empty for campaigns
    /// loaded from a code string.
    /// </summary>
    private string filename = "";

    private void Awake()
    {
        cloudButton.gameObject.SetActive(false);
    }

    public void setUploadState (bool inCloud)
    {
        cloudButton.gameObject.SetActive(true);
        upInCloud.gameObject.SetActive(inCloud);
        uploadToCloud.gameObject.SetActive(!inCloud);
    }

    public void ToggleUploadState()
    {
        if (cloudButton.gameObject.activeSelf)
        {
            // Passes true when the upload icon is showing, meaning the campaign is not yet in the
            // cloud.
            StartCoroutine(SingleplayerManager.current.SetUploadState(this, filename, uploadToCloud.gameObject.activeSelf));
        }
    }

    void UpdateDisplay()
    {
        completionPercentage.text = percentageComplete + " %";

        foreach (Transform child in levelCompletionParent)
        {
            // Destroy takes effect at the end of the frame, so the old icons are still children
            // while the new ones are added.
            Destroy(child.gameObject);
        }

        for (int i = 0; i < levelsAvailable; i++)
        {
            GameObject go = new GameObject();
            go.transform.parent = levelCompletionParent;
            go.transform.localScale = Vector3.one;
            Image img = go.AddComponent<Image>();
            img.sprite = worldImage;
            // The first levelsCompleted icons get the completed color, e.g. 3 of 5 gives three
            // completed and two incomplete.
            if (i < levelsCompleted)
                img.color = completedColor;
            else
                img.color = incompleteColor;
        }

        // With more than 8 levels the grid fills columns first instead of rows.
        if (levelsAvailable > 8)
        {
            levelCompletionParent.GetComponent<GridLayoutGroup>().startAxis = GridLayoutGroup.Axis.Vertical;
        }
    }

    public void LoadCampaignPreview(string file)
    {
        StartCoroutine(LoadCampaignPreview_IE(file));
    }

    /// <summary>
    /// When is_code is true, file holds the JSON text itself and the title stays empty unless the
    /// data has a CampaignName.
    /// </summary>
    public IEnumerator LoadCampaignPreview_IE(string file, bool is_code = false)
    {
        string campaignName = "";
        if(!is_code) {
            filename = file.Substring(file.LastIndexOfAny(new[] { '\\', '/' }) + 1);
            filename = filename.Substring(0, filename.Length - 9);
            campaignName = filename;
        }

        JSONObject myData = new JSONObject(is_code ? file : File.ReadAllText(file));

        this.campaignImage.enabled = false;
        // A 1x1 texture is the fallback picture when the image data is missing or unreadable.
        Texture2D texture = new Texture2D(1, 1);
        yield return new WaitForFixedUpdate();

        try
        {
            myData.GetField(out campaignName, "CampaignName", campaignName);
            // If worlds is missing, the error is caught, levelsAvailable keeps its earlier value
            // and the picture is skipped.
            levelsAvailable = myData.GetField("worlds").list.Count;
            try
            {
                // The picture is a base64-encoded image; LoadImage resizes the texture to fit it.
                ImageConversion.LoadImage(texture, Convert.FromBase64String(myData.GetField("CampaignImage").str));
            }
            catch { }
            texture.Apply();
            texture.filterMode = FilterMode.Point;
        }
        catch { }
        this.campaignImage.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));

        yield return new WaitForFixedUpdate();
        texture.Apply();
        yield return new WaitForFixedUpdate();

        campaignTitle.text = campaignName;
        this.campaignImage.enabled = true;

        UpdateDisplay();
    }
}
