/*
 * Shows one player's row in the lobby: name, level, avatar, ready state, team and colour slot.
 * setClientInfo fills the row from server values and sets up the host-only controls. The team and
 * playernum setters send a packet on the game socket, store the value, then refresh the UI.
 * setClientInfo writes the backing fields directly, so the values it receives are not sent back.
 * The avatar comes from the Steam API, or else from a coroutine that reads the player's Steam
 * community profile XML and then downloads the image.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using System.Xml;
using System.IO;

public class UserInfo : MonoBehaviour
{
    /// <summary>
    /// Stays -1 until setClientInfo runs; it is compared with ClientController.current.player_id to
    /// tell whether this row is the local player's.
    /// </summary>
    public int player_id = -1;
    public Image boss_image;
    public Text boss_name;
    public Image panel;
    public Image image;
    public Text text;
    public Text level;
    public Button rdyButton;
    public Text rdyTick;
    public Text notRdyCross;
    public Button teamColor;
    public Button kickButton;
    public Dropdown teamDropdown;

    public Sprite androidDefault;
    public Sprite pcDefault;
    
    public bool isReady = false;

    /// <summary>
    /// Writing this field directly sends no packet and does not refresh the dropdown.
    /// </summary>
    public int _team;
    public int team
    {
        get
        {
            return _team;
        }
        set
        {
            // Assigning the dropdown in updateTeam fires onValueChanged, but _team already holds
            // the new value by then, so the listener sends nothing.
            NetworkController.current.gamesocket.Send(new TeamChangePacket(player_id, value));
            _team = value;
            updateTeam();
        }
    }

    public int _playernum;
    public int playernum
    {
        get
        {
            return _playernum;
        }
        set
        {
            // The new value becomes an index into MapManager.current.team_colors in
            // updatePlayerColor, so it must be within that array's range.
            NetworkController.current.gamesocket.Send(new UpdatePlayerNumPacket(player_id, value));
            _playernum = value;
            updatePlayerColor();
        }
    }

    ulong _steamid;
    public ulong steamid
    {
        get
        {
            return _steamid;
        }
        set
        {
            // Each assignment starts a new avatar load.
            _steamid = value;
            updateImage();
        }

    }

    /// <summary>
    /// The sign of steam_id picks the avatar. A positive id loads the Steam avatar, or the PC
    /// default when Steam isn't initialised. Zero shows the Android default. A negative id leaves
    /// the image and its child Text as they were.
    /// </summary>
    public void setClientInfo(int id, long steam_id, string username, int team, int playernum, int userlevel)
    {
        player_id = id;
        text.text = username;
        level.text = "Level: " + userlevel;
        if (steam_id > 0)
        {
            if (SteamManager.Initialized)
            {
                steamid = (ulong)steam_id;
            } else
            {
                image.sprite = pcDefault;
            }
            image.color = Color.white;
            Destroy(image.GetComponentInChildren<Text>().gameObject);
        }
        else if (steam_id == 0)
        {
            image.sprite = androidDefault;
            image.color = Color.white;
            Destroy(image.GetComponentInChildren<Text>().gameObject);
        }
        // Assigning the dropdown here happens before its listener is added, so the server's team
        // is shown without being sent back.
        this._playernum = playernum;
        this._team = team;
        teamDropdown.value = team;

        updatePlayerColor();
        setButtonVisible(false);
        if (ClientController.current.isSinglePlayer)
        {
            teamDropdown.gameObject.SetActive(false);
            teamColor.gameObject.SetActive(true);
            teamColor.interactable = false;
            kickButton.gameObject.SetActive(false);
        } else
        {
            teamDropdown.gameObject.SetActive(true);
            teamColor.gameObject.SetActive(true);
            // Only the host sees the kick button, and never on their own row.
            kickButton.gameObject.SetActive(ClientController.current.isHost && !(ClientController.current.player_id == player_id));
            teamDropdown.interactable = ClientController.current.isHost;
            teamColor.interactable = ClientController.current.isHost;
            if (ClientController.current.isHost)
            {
                teamDropdown.onValueChanged.AddListener(delegate
                {
                    // The host check is repeated when the event fires, so a dropdown change is
                    // only sent while this client is still host (this.team: the parameter hides it);
                    // a team the server set (updateTeam) equals _team and is not sent back.
                    if (ClientController.current.isHost && teamDropdown.value != _team)
                    {
                        this.team = teamDropdown.value;
                    }
                });
            }
        }
    }

    /// <summary>
    /// Shows a tick when ready and a cross otherwise, and tints the panel translucent green or red
    /// (alpha 0.4). On the local player's row it also enables the menu's ready button and sets its
    /// translated label.
    /// </summary>
    public void setButtonVisible(bool visible)
    {
        rdyButton.gameObject.SetActive(false);
        rdyTick.gameObject.SetActive(isReady);
        notRdyCross.gameObject.SetActive(!isReady);
        panel.color = isReady ? new Color(0f, 1f, 0f, 0.4f) : new Color(1f, 0f, 0f, 0.4f);

        //enable the readbutton if this is the player
        if (player_id == ClientController.current.player_id)
        {
            GameMenuController.current.readyButton.GetComponent<Button>().interactable = true;
            GameMenuController.current.readyButton.GetComponentInChildren<Text>().text = Translator.getTranslation(isReady ? "ready" : "unready");
        }

        if (visible)
        {
            ColorBlock colors = rdyButton.colors;
            if (isReady)
            {
                colors.normalColor = Color.green;
                colors.highlightedColor = Color.green;

                rdyTick.gameObject.SetActive(true);
            }
            else
            {
                colors.normalColor = Color.white;
                colors.highlightedColor = new Color(245, 245, 245);
                rdyTick.gameObject.SetActive(false);
            }
        }
    }

    public void onRdyButton()
    {
        // The new status is the opposite of ClientController.current.is_ready, the client's own
        // flag, whichever row's button was pressed.
        NetworkController.current.gamesocket.Send(new SetReadyStatusPacket(0, !ClientController.current.is_ready));
    }

    public void updateImage()
    {
        // A null or zero-sized texture means Steam has no avatar ready, so the web lookup is used
        // instead. On success the anchors stretch the image to fill its parent.
        Texture2D avatarTexture = SteamToggle.GetSteamImageAsTexture2D(steamid);
        if (avatarTexture != null) //if not null
        {
            //empty image
            if (avatarTexture.width == 0 || avatarTexture.height == 0)
            {
                StartCoroutine(updateImageViaWeb(steamid));
                return;
            }
            image.sprite = Sprite.Create(avatarTexture, new Rect(0.0f, 0.0f, avatarTexture.width, avatarTexture.height), new Vector2(0.5f, 0.5f), 100.0f);
            image.GetComponent<RectTransform>().anchorMin = Vector2.zero;
            image.GetComponent<RectTransform>().anchorMax = Vector2.one;
            image.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
        }
        else
        {
            StartCoroutine(updateImageViaWeb(steamid));
        }
    }

    /// <summary>
    /// Makes two requests in turn: the profile XML, then the image at the avatarMedium URL. The
    /// parameter hides the steamid property.
    /// </summary>
    public IEnumerator updateImageViaWeb(ulong steamid)
    {
        UnityWebRequest webRequest = UnityWebRequest.Get("https://steamcommunity.com/profiles/" + steamid +"/?xml=1");

        yield return webRequest.SendWebRequest();

        // A failed profile request keeps the default image.
        if (webRequest.isNetworkError || webRequest.isHttpError)
        {
            webRequest.Dispose();
            yield break;
        }

        XmlDocument doc = new XmlDocument();
        // With a null resolver, external resources named in the downloaded XML are not fetched
        // while parsing.
        doc.XmlResolver = null;


        doc.LoadXml(webRequest.downloadHandler.text);
        webRequest.Dispose();
        // Takes the first avatarMedium node. A profile without one (private or unknown) keeps the
        // default image.
        XmlNode avatar = doc.SelectNodes("profile/avatarMedium").Item(0);
        if (avatar == null)
            yield break;
        string url = avatar.InnerText;
        webRequest = UnityWebRequestTexture.GetTexture(url);
        yield return webRequest.SendWebRequest();
        //set players image for one lobby menu
        Texture2D avatarTexture = ((DownloadHandlerTexture)webRequest.downloadHandler).texture;
        webRequest.Dispose();
        image.sprite = Sprite.Create(avatarTexture, new Rect(0.0f, 0.0f, avatarTexture.width, avatarTexture.height), new Vector2(0.5f, 0.5f), 100.0f);
        image.GetComponent<RectTransform>().anchorMin = Vector2.zero;
        image.GetComponent<RectTransform>().anchorMax = Vector2.one;
        image.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
    }

    public void updateTeam()
    {
        // The guard skips the assignment when the dropdown already shows the team, so
        // onValueChanged is not raised for nothing.
        if (teamDropdown.value != team)
        {
            teamDropdown.value = team;
        }
    }

    public void updatePlayerColor()
    {
        ColorBlock colors = teamColor.colors;
        // All five button states get the same colour, so the slot colour also shows while the
        // button is disabled for non-hosts.
        colors.normalColor = MapManager.current.team_colors[playernum];
        colors.highlightedColor = MapManager.current.team_colors[playernum];
        colors.pressedColor = MapManager.current.team_colors[playernum];
        colors.disabledColor = MapManager.current.team_colors[playernum];
        colors.selectedColor = MapManager.current.team_colors[playernum];
        teamColor.colors = colors;
    }

    public void toggleThroughTeamColor()
    {
        // Cycles through 0 to count-1, where count is the number of UserInfo rows in the scene.
        // With 3 rows, 2 wraps to 0 and 1 goes to 2. Each step goes through the setter, so it
        // sends a packet.
        if (playernum + 1 >= FindObjectsOfType<UserInfo>().Length)
        {
            playernum = 0;
            return;
        }
        playernum++;
    }

    public void kickPlayer()
    {
        // Asks the server to drop the player this row belongs to.
        NetworkController.current.gamesocket.Send(new DropKickPacket(player_id));
    }

}
