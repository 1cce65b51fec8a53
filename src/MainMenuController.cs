/*
 * Drives the main menu UI. On start it fills the name and profile area according to whether Steam
 * is initialized, then switches panels by hiding every child of this object except the loading
 * panel, the error panel and the one being shown. The multiplayer view downloads a tab-separated
 * server list in a coroutine, stores it in servers, and rebuilds the entry objects from that list,
 * while filtering only toggles entries that already exist. The error panel hides itself after a
 * delay: showErrorPanel sets error_dismiss_delay to 0, FixedUpdate counts it up, and -1 means
 * idle. PasswordJoin stores the target ip and port, and doJoinWithPassword uses them later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Steamworks;
using UnityEngine.Networking;
using SimpleFileBrowser;

public class MainMenuController : MonoBehaviour
{
    public Transform loadingPanel;
    public TMP_Text loadingPanel_Text;
    public Transform errorPanel;
    public Transform warningPanel;
    public Transform mainMenuPanel;
    public Transform multiplayerPanel;
    public Transform serverlistPanel;
    public InputField multiplayerServerFilter;
    public Transform multiplayerPanelLoadingIndicator;
    public InputField username_field;
    public Text logged_in_text;
    public GameObject serverEntryPrefab;
    public GameObject playerUnitPrefab;
    public Sprite phoneProfileImage;
    public Sprite nonSteamProfileImage;

    public Image profileImage;
    public Color[] colors;
    /// <summary>
    /// Seconds since the error panel was shown; any negative value stops the FixedUpdate timer and
    /// 0 starts it.
    /// </summary>
    public float error_dismiss_delay = 0;
    /// <summary>
    /// Set in Awake to the latest instance, so other code can reach the menu statically.
    /// </summary>
    public static MainMenuController current;

    //Host Server Panel
    public Transform host_panel;
    public InputField host_server_input;

    //JoinServer Panel
    public Transform join_password_panel;
    public InputField join_server_input;
    public Text serverStats;
    public Transform noServerFound;
    public Transform[] hideOnAndroid;
    public Transform searchIndicator;
    public Transform accountLinked;
    public Transform accountUnlinked;
    /// <summary>
    /// Handle of the running search-indicator coroutine, kept so each filter call can stop the
    /// previous one and restart the half-second display.
    /// </summary>
    Coroutine filerServerIndicatorCoroutine;
    /// <summary>
    /// Target remembered by PasswordJoin between opening the password panel and doJoinWithPassword.
    /// </summary>
    private string ip = "";
    private int port = 0;
    /// <summary>
    /// Filled by queryServerList and read by updateServerList.
    /// </summary>
    public List<ServerData> servers = new List<ServerData>();

    private void Awake()
    {
        current = this;
        // Runs in Awake, so the linked/unlinked indicator is set before the first frame; it reads
        // Userdata.current, which must already exist.
        checkLinkedStatus();
    }

    public void checkLinkedStatus()
    {
        if (Userdata.current.isTokenValid())
        {
            accountLinked.gameObject.SetActive(true);
            accountUnlinked.gameObject.SetActive(false);
        }
        else
        {
            accountLinked.gameObject.SetActive(false);
            accountUnlinked.gameObject.SetActive(true);
        }
    }

    void Start()
    {
        if (SteamManager.Initialized)
        {
            logged_in_text.text = Userdata.current.username;
            username_field.gameObject.SetActive(false);
            logged_in_text.gameObject.SetActive(true);
            // The userid is parsed as an unsigned 64-bit id, and UInt64.Parse throws if it is not
            // numeric.
            profileImage.sprite = SteamToggle.GetSteamSprite(UInt64.Parse(Userdata.current.userid));
        }
        else
        {

            profileImage.sprite = nonSteamProfileImage;
            username_field.text = Userdata.current.username;
            username_field.gameObject.SetActive(true);
            logged_in_text.gameObject.SetActive(false);
        }
        showPanel(mainMenuPanel);

        hideLoadingPanel();
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Backslash))
        {
            CustomSceneManager.LoadScene("development", true, true);
        }
    }

    private void FixedUpdate()
    {
        // The counter advances by one fixed step at a time; after about 15 seconds it passes 15,
        // hides the panel and drops to -1, so counting stops until the next error.
        if (error_dismiss_delay >= 0)
        {
            error_dismiss_delay += Time.fixedDeltaTime;
            if (error_dismiss_delay > 15)
            {
                hideErrorPanel();
                error_dismiss_delay = -1;
            }
        }
    }

    public void showLoadingPanel(string message)
    {
        CustomSceneManager.HideLoadingScreen();
        loadingPanel_Text.text = message;
        loadingPanel.gameObject.SetActive(true);
        // Showing the loading panel also closes any open error panel and stops its timer.
        hideErrorPanel();
    }

    public void hideLoadingPanel()
    {
        CustomSceneManager.HideLoadingScreen();
        loadingPanel.gameObject.SetActive(false);
    }

    public void hideErrorPanel()
    {
        errorPanel.gameObject.SetActive(false);
        error_dismiss_delay = -1;
    }

    public void hideWarningPanel()
    {
        warningPanel.gameObject.SetActive(false);
    }

    public void showErrorPanel(string errormessage)
    {
        CustomSceneManager.HideLoadingScreen();
        if (errorPanel != null)
        {
            errorPanel.gameObject.SetActive(true);
            errorPanel.GetComponentInChildren<TextMeshProUGUI>().text = errormessage;
            error_dismiss_delay = 0;
        }
    }

    public void showWarningPanel(string warningmessage)
    {
        CustomSceneManager.HideLoadingScreen();
        warningPanel.gameObject.SetActive(true);
        warningPanel.GetComponentInChildren<TextMeshProUGUI>().text = warningmessage;
    }

    /// <summary>
    /// Walks only the direct children of this transform. The loading and error panels are never
    /// hidden here, so they survive a panel switch. host_panel and join_password_panel are closed
    /// separately, even if one of them is passed as except; with null, every other child is hidden.
    /// </summary>
    public void hideAllPanelsExcept(Transform except)
    {
        foreach (Transform child in transform)
        {
            if (!child.Equals(loadingPanel) && !child.Equals(errorPanel) && !child.Equals(except))
                child.gameObject.SetActive(false);
        }
        host_panel.gameObject.SetActive(false);
        join_password_panel.gameObject.SetActive(false);
    }

    public void hideAllPanels()
    {
        hideAllPanelsExcept(null);
    }

    public void showPanel(Transform toShow)
    {
        hideAllPanelsExcept(toShow);
        toShow.gameObject.SetActive(true);
    }



    public void showMutliplayerPanel()
    {
        // Uses hideAllPanels and then activates the multiplayer panel. The stats text is cleared
        // until the refresh fills it again.
        hideAllPanels();
        multiplayerPanel.gameObject.SetActive(true);
        serverStats.text = "";
        RefreshServerList();

    }

    public void RefreshServerList()
    {

        // Started by method name, so no handle is kept and each call starts another request.
        StartCoroutine("queryServerList");
    }

    public IEnumerator queryServerList()
    {
        this.multiplayerPanelLoadingIndicator.gameObject.SetActive(true);

        using UnityWebRequest www = UnityWebRequest.Get(NetworkController.current.serverListUrl + "servers.php");
        yield return www.SendWebRequest();

        // Cleared only once the response has arrived, so the previous list stays in place while
        // the request is pending.
        this.servers.Clear();

        if (www.isNetworkError || www.isHttpError)
        {
            Debug.Log(www.error);
        }
        else
        {
            // One server per line, with tab-separated fields: name, ip, port, player count, and
            // "1" for a password. Lines of length 0 or 1 are skipped, such as a trailing empty
            // line. A line with fewer than five fields, or with a non-numeric port or count,
            // throws; that ends the coroutine before updateServerList runs.
            string[] serverDatensaetze = www.downloadHandler.text.Split('\n');

            foreach (string serverDatensatz in serverDatensaetze)
            {
                if (serverDatensatz.Length > 1)
                {
                    string[] serverDaten = serverDatensatz.Split('\t');
                    this.servers.Add(new ServerData(
                        serverDaten[0],
                        serverDaten[1],
                        int.Parse(serverDaten[2]),
                        int.Parse(serverDaten[3]),
                        serverDaten[4].Equals("1")
                        ));
                }
            }
        }
        // Also runs after a network or HTTP error, so the panel then shows zero servers and the
        // no-server notice.
        updateServerList();

        this.multiplayerPanelLoadingIndicator.gameObject.SetActive(false);
    }

    public void updateServerList()
    {
        join_password_panel.gameObject.SetActive(false);


        foreach (Transform child in this.serverlistPanel)
        {
            // Destroy takes effect at the end of the frame, so the new entries are added alongside
            // the old ones until then.
            GameObject.Destroy(child.gameObject);
        }

        foreach (ServerData snapshot in this.servers)
        {
            ServerEntry entry = GameObject.Instantiate(this.serverEntryPrefab, this.serverlistPanel).GetComponent<ServerEntry>();
            entry.setData(snapshot.servername, snapshot.ip, snapshot.port, snapshot.player_amount, snapshot.has_password);
            // Initial visibility uses a case-sensitive match on servername, while filterServerList
            // compares lowercased filter_string values.
            entry.gameObject.SetActive(snapshot.servername.Contains(multiplayerServerFilter.text));
        }
        // The translation is used as a format string, and {0} receives the total server count,
        // including entries hidden by the filter.
        this.serverStats.text = string.Format(Translator.getTranslation("canvas.multiplayerpanel.serverstatistics"),servers.Count.ToString());
        this.noServerFound.gameObject.SetActive(servers.Count == 0);
    }

    public void filterServerList()
    {
        foreach (Transform child in this.serverlistPanel)
        {
            var entry = child.gameObject.GetComponentInChildren<ServerEntry>();
            // Case-insensitive match: with the filter "ALP", an entry whose filter_string is
            // "Alpha" stays visible.
            child.gameObject.SetActive(entry.filter_string.ToLower().Contains(multiplayerServerFilter.text.ToLower()));
        }

        if (filerServerIndicatorCoroutine != null)
        {
            StopCoroutine(filerServerIndicatorCoroutine);
        }
        filerServerIndicatorCoroutine = StartCoroutine(filerServerIndicator());
    }

    IEnumerator filerServerIndicator()
    {
        searchIndicator.gameObject.SetActive(true);
        yield return new WaitForSeconds(0.5f);
        searchIndicator.gameObject.SetActive(false);
    }

    public void ExitApplication()
    {
        Application.Quit();
    }

    public void HostServer()
    {
        try
        {
            NetworkController.current.HostServer();
        }
        catch (Exception)
        {
            // Any exception from NetworkController.HostServer is caught and shown as a fixed
            // message in the error panel.
            this.showErrorPanel("Verbindung zum Master-Server fehlgeschlagen.");
        }
    }

    public void GotoSinglePlayer()
    {
        CustomSceneManager.LoadScene("singleplayer", true, true);
    }

    public void GotoMapEditor()
    {
        CustomSceneManager.LoadScene("mapeditor", true, true);
    }

    public void setUsername(InputField field)
    {
        Userdata.current.setUsername(field.text);
        Userdata.current.Save();
    }

    public void toggleHostPanel()
    {
        // Flips the host panel and focuses its input only when the panel has just been opened.
        host_panel.gameObject.SetActive(!host_panel.gameObject.activeSelf);
        if (host_panel.gameObject.activeSelf)
        {
            this.host_server_input.Select();
        }
    }

    /// <summary>
    /// Clears the previous password text and focuses the field, so typing can start at once.
    /// </summary>
    public void PasswordJoin(string ip, int port)
    {
        this.ip = ip;
        this.port = port;
        this.join_server_input.text = "";
        this.join_password_panel.gameObject.SetActive(true);
        this.join_server_input.Select();
    }

    void OnGUI()
    {
        // GetKey stays true while Enter is held and OnGUI can run several times per frame. The
        // empty-text branches do nothing, so Enter on an empty field is ignored.
        if (join_server_input.isFocused)
        {
            if (join_server_input.text == "")
            {

            }
            else if (Input.GetKey(KeyCode.Return) || Input.GetKey(KeyCode.KeypadEnter))
            {
                this.doJoinWithPassword();
                // Clearing the field makes the next OnGUI call take the empty branch, so holding
                // Enter does not join again.
                join_password_panel.GetComponentInChildren<InputField>().text = "";
                return;
            }
        }
        if (host_server_input.isFocused)
        {
            if (host_server_input.text == "")
            {

            }
            else if (Input.GetKey(KeyCode.Return) || Input.GetKey(KeyCode.KeypadEnter))
            {
                this.HostServer();
                // GetComponentInChildren also checks the object itself, so this clears
                // host_server_input and stops HostServer from repeating while Enter is held.
                host_server_input.GetComponentInChildren<InputField>().text = "";
            }
        }
    }

    public void doJoinWithPassword()
    {
        // An empty password is ignored; otherwise it joins with the ip and port stored by
        // PasswordJoin.
        if (join_server_input.text.Length > 0)
        {
            NetworkController.current.JoinServer(this.ip, this.port, join_server_input.text);
        }
    }

    public void closeJoinPanel()
    {
        this.join_password_panel.gameObject.SetActive(false);
    }
}
