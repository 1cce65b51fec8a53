/*
 * Runs the singleplayer campaign screen. Awake opens campaign/progress.ini and starts
 * LoadDefaultCampaing, which replaces the cloud and mapping sections with server data, merges the
 * custom-campaign backup, flushes, and then lists the built-in campaigns from TextAssets and the
 * *.campaign files on disk. Picking a campaign parses its JSON into campaignData, and DisplayWorld
 * rebuilds the terrain, detail objects and level buttons for currentWorld. Progress is a
 * space-separated token list: built-in campaigns read it from the cloud section by identifier,
 * custom ones from the cloud section through a mapping entry or else from the local section by
 * file name. If the progress request cannot be made or fails, the scene returns to the menu.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;

public class SingleplayerManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so it is valid only once this component has awoken.
    /// </summary>
    public static SingleplayerManager current;

    public CampaignData campaignData;
    /// <summary>
    /// Index into campaignData.campaignWorlds; DisplayCampaign resets it to 0, and NextWorld and
    /// PreviousWorld clamp it to the valid range.
    /// </summary>
    public int currentWorld = 0;
    /// <summary>
    /// Identifier of the selected built-in campaign, or empty when a custom campaign is selected.
    /// </summary>
    public string loadStateIdentifier;

    public Transform campaignPanel;
    public GameObject campaignEntry;
    public DefaultCampaignEntry[] defaultCampaigns;
    public Transform defaultCampaignHolder;
    public Transform customCampaignHolder;

    public GameObject levelButton;
    public Transform LevelParent;
    public Transform DetailsParent;
    public LowPolyTerrain terrain;
    public Transform nextButton;
    public Transform previousButton;
    public GameObject worldSelector;
    public Transform worldSelectorParent;

    public Transform changeCampaignButton;
    public Text campaignName;

    /// <summary>
    /// Holds three sections: cloud maps an identifier to progress, local maps a file name to
    /// progress, and mapping maps a file name to an identifier.
    /// </summary>
    public INIParser progressFile;

    private string campaign_dir = "campaign";
    /// <summary>
    /// Progress string of the campaign last picked, read when its button is clicked.
    /// </summary>
    public string selectedWorldProgress = "";
    /// <summary>
    /// File name, without folder or extension, of the selected custom campaign; empty for a
    /// built-in one.
    /// </summary>
    public string customCampaignPath = "";

    [Serializable]
    public class DefaultCampaignEntry
    {
        public TextAsset campaignFile;
        public string name = "";
        public string identifier = "";
    }

    // Use this for initialization
    void Awake()
    {
        current = this;

        // The screen starts on the campaign list; the world selector, the change button and the
        // terrain stay hidden until DisplayCampaign runs.
        campaignPanel.gameObject.SetActive(true);
        worldSelectorParent.gameObject.SetActive(false);
        changeCampaignButton.gameObject.SetActive(false);
        terrain.gameObject.SetActive(false);

        // The folder is created before progress.ini is opened inside it.
        if (!Directory.Exists(campaign_dir))
            Directory.CreateDirectory(campaign_dir);

        progressFile = new INIParser();
        progressFile.Open(campaign_dir + "/progress.ini");

        StartCoroutine(LoadDefaultCampaing());
    }

    /// <summary>
    /// Each built-in and custom entry is wrapped in its own try/catch, so a campaign that fails to
    /// load is logged and the others still appear.
    /// </summary>
    public void DisplayCampaigns() {
        foreach (DefaultCampaignEntry entry in defaultCampaigns)
        {
            try {
                GameObject campaignObject = Instantiate(campaignEntry, defaultCampaignHolder);
                SingleplayerCampaignEntry spCampaignEntry = campaignObject.GetComponent<SingleplayerCampaignEntry>();

                loadProgress(spCampaignEntry, entry.campaignFile.text, entry.identifier);
                StartCoroutine(spCampaignEntry.LoadCampaignPreview_IE(entry.campaignFile.text, true));
                spCampaignEntry.GetComponentInChildren<Button>().onClick.AddListener(() => {
                    // Reading at click time, rather than when the list is built, picks up later
                    // writes to the cloud section.
                    selectedWorldProgress = progressFile.ReadValue("cloud", entry.identifier, "");
                    loadStateIdentifier = entry.identifier;
                    customCampaignPath = "";
                    DisplayCampaign(entry.campaignFile.text, false);
                });
            } catch (Exception e) {
                Debug.LogError(e);
            }
        }

        string[] files = Directory.GetFiles(campaign_dir, "*.campaign");
        foreach (string file in files)
        {
            try {
                GameObject campaignObject = Instantiate(campaignEntry, customCampaignHolder);
                SingleplayerCampaignEntry spCampaignEntry = campaignObject.GetComponent<SingleplayerCampaignEntry>();
                loadProgressCustom(spCampaignEntry, file);
                StartCoroutine(spCampaignEntry.LoadCampaignPreview_IE(file, false));

                // Strips the folder and the 9-character .campaign extension, e.g.
                // campaign/forest.campaign becomes forest, the key used in the local and mapping
                // sections.
                string filename = file.Substring(campaign_dir.Length + 1);
                filename = filename.Substring(0, filename.Length - 9);
                // An entry is marked as uploaded when a mapping key exists for its file name.
                spCampaignEntry.setUploadState(progressFile.ReadValue("mapping", filename, "").Length > 0);
                spCampaignEntry.GetComponentInChildren<Button>().onClick.AddListener(() => {
                    selectedWorldProgress = getCustomCampaignProgress(filename);
                    loadStateIdentifier = "";
                    customCampaignPath = filename;
                    DisplayCampaign(file);
                });
            } catch (Exception e) {
                Debug.LogError(e);
            }
        }

        // Ends on the built-in tab and hides the loading screen left up by LoadDefaultCampaing.
        ShowDefaultCampaigns();
        CustomSceneManager.HideLoadingScreen();
    }

    /// <summary>
    /// Visibility is switched on the object two levels above each holder, so only one list is shown
    /// at a time.
    /// </summary>
    public void ShowDefaultCampaigns() {
        defaultCampaignHolder.parent.parent.gameObject.SetActive(true);
        customCampaignHolder.parent.parent.gameObject.SetActive(false);
    }

    public void ShowCustomCampaigns() {
        defaultCampaignHolder.parent.parent.gameObject.SetActive(false);
        customCampaignHolder.parent.parent.gameObject.SetActive(true);
    }

    /// <summary>
    /// campaign is a file path when is_file is true and the JSON text itself otherwise; built-in
    /// entries pass their TextAsset text with false.
    /// </summary>
    public void DisplayCampaign(string campaign, bool is_file = true)
    {
        if (is_file)
            campaign = File.ReadAllText (campaign);
        
        campaignData = CampaignData.FromJSON(campaign);
        campaignName.text = campaignData.CampaignName;

        currentWorld = 0;
        DisplayWorld();

        campaignPanel.gameObject.SetActive(false);
        worldSelectorParent.gameObject.SetActive(true);
        changeCampaignButton.gameObject.SetActive(true);

        foreach (Transform child in worldSelectorParent)
            Destroy(child.gameObject);

        for (int i = 0; i < campaignData.campaignWorlds.Count; i++)
        {
            // The loop variable is copied so each listener keeps its own index; a captured i would
            // equal campaignWorlds.Count once the loop ends and would index past the last world.
            int worldIndex = i;

            GameObject gO = Instantiate (worldSelector, worldSelectorParent);
            gO.GetComponentInChildren<Text>().text = campaignData.campaignWorlds[i].WorldName;
            gO.GetComponent<Button>().onClick.AddListener(() => {
                currentWorld = worldIndex;
                DisplayWorld();
            });
        }
    }

    /// <summary>
    /// Clears the selection and the enemy view, destroys the previous level buttons and details,
    /// then applies the height and colour maps and regenerates the terrain mesh before placing
    /// objects.
    /// </summary>
    public void DisplayWorld ()
    {
        FindObjectOfType<ButtonConnector>().select(null);
        LevelSelectCamera.current.closeEnemy();

        foreach (Transform child in LevelParent)
            Destroy(child.gameObject);
        foreach (Transform child in DetailsParent)
            Destroy(child.gameObject);

        CampaignData.CampaignWorld world = campaignData.campaignWorlds[currentWorld];

        terrain.gameObject.SetActive(true);
        terrain.heightMap = world.heightMap;
        terrain.setPaintedTexture(world.colorMap);
        terrain.CreateVisualMesh();

        nextButton.position = world.nextButtonPos;
        previousButton.position = world.previousButtonPos;

        // Detail objects spawn through coroutines, so they can appear over later frames.
        foreach (CampaignData.DetailObject detailData in world.detailObjects)
            StartCoroutine (MapObjects.current.SpawnObject (detailData.objectName, detailData.position, detailData.rotation, detailData.color, DetailsParent));

        foreach (CampaignData.CampaignPoint pointData in world.campaignPoints)
        {
            GameObject gO = Instantiate(levelButton, LevelParent);
            gO.transform.position = pointData.position;
            LevelButton lB = gO.GetComponent<LevelButton>();
            lB.level = pointData.level;
            lB.display_card = pointData.monster;
        }

        // Two separate passes make every LevelButton run DoUpdate before any line renderer is
        // updated.
        foreach (LevelButton lB in FindObjectsOfType <LevelButton>())
            lB.DoUpdate();
        foreach (LevelButton lB in FindObjectsOfType <LevelButton>())
            lB.UpdateLineRenderer();

        // Previous is shown from the second world on and next up to the second-to-last; e.g. with
        // 3 worlds, index 2 hides next.
        previousButton.gameObject.SetActive(currentWorld > 0);
        nextButton.gameObject.SetActive(currentWorld < campaignData.campaignWorlds.Count - 1);

        // Fix camera zoom
        StartCoroutine (delayedFixZoom());
    }

    /// <summary>
    /// Waits for the end of the frame so the zoom is calculated after this frame's rebuild.
    /// </summary>
    public IEnumerator delayedFixZoom ()
    {
        yield return new WaitForEndOfFrame();
        LevelSelectCamera.current.CalculateZoom();
    }

    /// <summary>
    /// Clamped to the last world; e.g. with 3 worlds, index 2 stays 2.
    /// </summary>
    public void NextWorld ()
    {
        currentWorld++;
        if (currentWorld >= campaignData.campaignWorlds.Count)
            currentWorld = campaignData.campaignWorlds.Count - 1;

        DisplayWorld();
    }

    /// <summary>
    /// Clamped at 0 when already on the first world.
    /// </summary>
    public void PreviousWorld()
    {
        currentWorld--;
        if (currentWorld < 0)
            currentWorld = 0;

        DisplayWorld();
    }

    /// <summary>
    /// An exception while building the request leaves www null and falls through to the menu scene,
    /// as does a network or HTTP error.
    /// </summary>
    public IEnumerator LoadDefaultCampaing ()
    {
        CustomSceneManager.ShowLoadingScreen(true);

        UnityWebRequest www = null;
        try {
            www = UnityWebRequest.Get(NetworkController.current.serverListUrl + "campaign_progress.php?userid=" + Userdata.current.GetAuthenticationId());
        } catch {
            // ignored
        }

        if (www != null)
        {
            yield return www.SendWebRequest();

            if (!www.isNetworkError && !www.isHttpError)
            {
                // Both sections are cleared so they mirror the server, and
                // LoadCustomCampaingBackup then refills mapping. For each identifier=data line,
                // Split('=')[1] keeps only the text between the first and second '='.
                progressFile.SectionDelete ("mapping");
                progressFile.SectionDelete ("cloud");

                foreach (string str in www.downloadHandler.text.Split('\n'))
                {
                    if (str.Length > 0)
                    {
                        // Format is: identifier=data
                        progressFile.WriteValue("cloud", str.Split('=')[0], str.Split('=')[1]);
                    }
                }

                // Yielding the nested coroutine runs it to completion before the flush, so its
                // writes are saved as well.
                yield return LoadCustomCampaingBackup();

                progressFile.PerformFlush();

                yield return new WaitForEndOfFrame();

                // DisplayCampaigns runs only on success and hides the loading screen itself.
                DisplayCampaigns();
                yield break;
            }
        }

        CustomSceneManager.HideLoadingScreen();
        CustomSceneManager.LoadScene("menu", true, true);
    }

    /// <summary>
    /// Shows the loading screen but leaves hiding it to the caller. A line such as 7=forest=1.1 1.2
    /// sets cloud 7 and local forest to "1.1 1.2" and maps forest to 7.
    /// </summary>
    public IEnumerator LoadCustomCampaingBackup()
    {
        CustomSceneManager.ShowLoadingScreen(true);

        UnityWebRequest www = null;
        try {
            www = UnityWebRequest.Get(NetworkController.current.serverListUrl + "custom_campaign_progress.php?userid=" + Userdata.current.GetAuthenticationId());
        } catch {
            // ignored
        }

        if (www != null)
        {
            yield return www.SendWebRequest();

            if (!www.isNetworkError && !www.isHttpError)
            {
                foreach (string str in www.downloadHandler.text.Split('\n'))
                {
                    if (str.Length > 0)
                    {
                        // Format is: identifier=filename=progress

                        progressFile.WriteValue("cloud", str.Split('=')[0], str.Split('=')[2]);
                        progressFile.WriteValue("local", str.Split('=')[1], str.Split('=')[2]);
                        progressFile.WriteValue("mapping", str.Split('=')[1], str.Split('=')[0]);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Counts a world when at least one progress token starts with its 1-based number and a dot,
    /// e.g. "1.1 1.2 2.1" counts worlds 1 and 2. The percentage is the token count over all
    /// campaign points, truncated: 3 tokens against 8 points gives 37.
    /// </summary>
    public void loadProgress (SingleplayerCampaignEntry campaignEntry, string data, string identifier)
    {
        CampaignData campaign = CampaignData.FromJSON(data);

        string progress = progressFile.ReadValue ("cloud", identifier, "");
        int totalSteps = 0;

        List<int> worldsFinished = new List<int>();

        int w = 1;
        foreach (CampaignData.CampaignWorld world in campaign.campaignWorlds)
        {
            // Padding with spaces lets the first and last tokens match, and the leading space
            // keeps world 1 from matching a token such as 11.2.
            if ((" " + progress + " ").Contains(" " + w + "."))
                worldsFinished.Add(w);

            totalSteps += world.campaignPoints.Count;

            w++;
        }

        campaignEntry.percentageComplete = (int)(((float)progress.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Length / totalSteps) * 100.0f);
        campaignEntry.levelsCompleted = worldsFinished.Count;
    }

    /// <summary>
    /// Same calculation as loadProgress, but the campaign is read from its file and its progress
    /// through getCustomCampaignProgress; with no points, percentageComplete keeps its previous
    /// value.
    /// </summary>
    public void loadProgressCustom(SingleplayerCampaignEntry campaignEntry, string file)
    {
        string filename = file.Substring(campaign_dir.Length + 1);
        filename = filename.Substring(0, filename.Length - 9);

        CampaignData campaign = CampaignData.FromJSON(File.ReadAllText(file));
        string progress = getCustomCampaignProgress(filename);
        int totalSteps = 0;

        List<int> worldsFinished = new List<int>();

        int w = 1;
        foreach (CampaignData.CampaignWorld world in campaign.campaignWorlds)
        {
            if ((" " + progress + " ").Contains (" " + w + "."))
                worldsFinished.Add(w);

            totalSteps += world.campaignPoints.Count;

            w++;
        }

        if (totalSteps > 0) {
            campaignEntry.percentageComplete = (int)(((float)progress.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Length / totalSteps) * 100.0f);
        }
        campaignEntry.levelsCompleted = worldsFinished.Count;
    }

    /// <summary>
    /// A mapped file name reads the cloud entry of its identifier; otherwise the local entry is
    /// used, and an empty string is returned when neither exists.
    /// </summary>
    public string getCustomCampaignProgress(string name)
    {
        string progress;

        if (progressFile.ReadValue("mapping", name, "").Length == 0) {
            progress = progressFile.ReadValue("local", name, "");
        } else {
            progress = progressFile.ReadValue("cloud", progressFile.ReadValue("mapping", name, ""), "");
        }

        return progress;
    }

    /// <summary>
    /// Runs as a coroutine so a caller can wait for the upload to finish.
    /// </summary>
    public IEnumerator writeCustomCampaignProgress(string name, string progress)
    {
        string save_slot = progressFile.ReadValue("mapping", name, "");
        // Always saved locally first, then also uploaded when a slot is mapped. A mapped campaign's
        // progress is read from its cloud entry, so that entry is updated too.
        progressFile.WriteValue("local", name, progress);
        if (save_slot.Length > 0)
            progressFile.WriteValue("cloud", save_slot, progress);
        progressFile.PerformFlush();

        // The mapped identifier must be numeric for Convert.ToInt32; the upload starts only after
        // the local flush.
        if (save_slot.Length > 0)
            yield return backupCustomCloudSave(Convert.ToInt32(save_slot), name, progress);
    }

    /// <summary>
    /// Posts slot, name and progress; if building the request throws, nothing is sent and the
    /// coroutine ends quietly.
    /// </summary>
    IEnumerator backupCustomCloudSave (int slot, string name, string progress)
    {
        UnityWebRequest www = null;

        WWWForm body = new WWWForm ();
        body.AddField("slot", slot);
        body.AddField("name", name);
        body.AddField("progress", progress);

        try {
            www = UnityWebRequest.Post(NetworkController.current.serverListUrl + "update_cloud_save.php?userid=" + Userdata.current.GetAuthenticationId(), body);
        } catch {
            // ignored
        }

        if (www != null)
        {
            yield return www.SendWebRequest();
        }
    }

    /// <summary>
    /// Enabling posts the current progress with slot 0, and the file's mapping appears only after
    /// LoadCustomCampaingBackup re-reads the server list. Disabling posts an empty name and
    /// progress to the mapped slot and removes the mapping keys. The same reload then runs before
    /// the entry, the file and the loading screen are updated.
    /// </summary>
    public IEnumerator SetUploadState(SingleplayerCampaignEntry entry, string filename, bool enableCloudSave)
    {
        CustomSceneManager.ShowLoadingScreen(true);

        if (enableCloudSave)
        {
            yield return backupCustomCloudSave(0, filename, getCustomCampaignProgress(filename));
        } else
        {
            string save_slot = progressFile.ReadValue("mapping", filename, "");

            if (save_slot.Length > 0)
            {
                yield return backupCustomCloudSave(Convert.ToInt32(save_slot), "", "");

                progressFile.KeyDelete("mapping", filename);
                progressFile.KeyDelete("mapping", save_slot);
            }
        }

        yield return LoadCustomCampaingBackup();
        entry.setUploadState(enableCloudSave);

        progressFile.PerformFlush();

        CustomSceneManager.HideLoadingScreen();
    }

    /// <summary>
    /// Only reopens the list and hides the change button; the world selector is left as it is.
    /// </summary>
    public void ShowCampaignPanel ()
    {
        campaignPanel.gameObject.SetActive(true);
        changeCampaignButton.gameObject.SetActive(false);
    }
}
