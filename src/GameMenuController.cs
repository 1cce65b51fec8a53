/*
 * Drives the lobby and in-game menus of a networked match and publishes itself as the static
 * current instance. Awake sends the player back to the menu scene when no game socket exists;
 * otherwise it starts reading packets and shows only the lobby panel. Lobby actions turn deck, map
 * and AI choices into packets or chat commands sent over NetworkController's game socket, while
 * in-game methods redraw phase, credits, energy and player order from ClientController state. The
 * round counter and removeAtRound feed checkRoundEffects, which expires timed objects, and the
 * unlock and stats screens show rewards after a match.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using System.IO;
using System;
using System.Linq;

public class GameMenuController : MonoBehaviour
{

    /// <summary>
    /// Maps a position in the aiSelection dropdown to the level string read from the server;
    /// loadAis fills it and addAiButton reads it.
    /// </summary>
    public Dictionary<int, string> aiSelectionToLevel = new Dictionary<int, string>();

    /// <summary>
    /// Current round number, compared with the values in removeAtRound to decide which objects
    /// expire.
    /// </summary>
    public int round = -1;
    public static GameMenuController current = null;
    public Phases currentPlayerPhase = Phases.DRAW_PHASE;
    /// <summary>
    /// Objects paired with the round at which checkRoundEffects destroys them; until then their
    /// child TextMesh shows the rounds left.
    /// </summary>
    public Dictionary<GameObject, int> removeAtRound = new Dictionary<GameObject, int>();
    public Dictionary<GameObject, Vector2> trap_effects = new Dictionary<GameObject, Vector2>();

    // Lobby Menu
    public Transform lobby_panel, game_panel, end_panel, settings_panel; // ref to menu panels to show and hide
    public Text selectedDeckName, selectedMapName; // Name of the current deck
    public Dropdown deckSelection, mapSelection, aiSelection; // Selection of decks
    public Transform pause_panel, chatbox_panel; // Ingame pause menu
    public Button chatbox_button; // Button to open chatbox
    public Transform chatbox_notification;

    // Phase Indicator
    public Transform phase_panel;

    // Display tiutle and subtitle
    public AnimatedText title_display, subtitle_display;

    //Display build points
    public Text build_credits_text;
    public Image build_credits_fill;

    public string reconnect_key = "";
    public Dictionary<int, int> realDeckIds = new Dictionary<int, int>();

    // Build Creditpanel
    public LoadingBar energyBar;

    //Millenium Coins Win Display
    public Text received_coins_display;
    public CardPack received_pack_display;
    public Transform received_pack_loading;
    public Text received_pack_text;

    public GameObject reactionBubblePrefab;

    // show whos turn it is in userInfo
    public int currentPlayerTurn;

    // Container holding all current Usernames
    public Text[] playerList;
    public int currentPlayerNum;

    // lock screen
    public Transform unlockScreen;
    public CardReveal cardUnlock, packUnlock;
    public Button showUnlockButton, closeUnlockButton;

    // gem/credits bar overlay
    public IconBar gemCredits;

    // card dropping
    public int maxCards = 8;
    public Transform worldCanvasCardDrag;
    public Transform dropCardPanel;
    public Text dropCardText;
    public Button dropCardButton;

    public GameObject readyButton;

    // maps
    public List<string> maps = new List<string>();
    private bool loadedMaps;
    /// <summary>
    /// Folder searched for .map files; mapSelected strips this name plus one separator, five
    /// characters, from each stored path.
    /// </summary>
    public static string map_dir = "maps";

    // stats
    public StatsPanel statsPanel;
    public Button statsButton;
    public Text expText;

    private void Awake()
    {
        // Without a live game socket there is nothing to show, so the menu scene is loaded instead
        // and current stays unset.
        if (NetworkController.current == null || NetworkController.current.gamesocket == null) CustomSceneManager.LoadScene("menu", true, true);
        else
        {
            current = this;
            // Starts an asynchronous read on the game socket's stream, with OnPacketReceive as
            // callback and the socket as its state object.
            NetworkController.current.gamesocket.stream.BeginRead(new byte[TcpSocket.transmission_bits], 0, 0, new AsyncCallback(NetworkController.current.OnPacketReceive), NetworkController.current.gamesocket);
            lobby_panel.gameObject.SetActive(true);
            game_panel.gameObject.SetActive(false);
            pause_panel.gameObject.SetActive(false);
            settings_panel.gameObject.SetActive(false);
            end_panel.gameObject.SetActive(false);
            received_coins_display.transform.parent.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Searches the scene for UserInfo components on every access, so each read inside a loop
    /// rescans.
    /// </summary>
    public static UserInfo[] userInfos
    {
        get { return FindObjectsOfType<UserInfo>(); }
    }

    // =========================================
    // LOBBY+PUBLIC MENUS ======================
    // =========================================

    public void selectedDeckIndexChanged(int index)
    {
        // The index is sent to the server and also stored as Userdata's last deck index.
        NetworkController.current.gamesocket.Send(new SelectDeckPacket(index));
        Userdata.current.lastDeckIndex = index;
    }

    public void DisconnectFromNetwork()
    {
        // close socket
        NetworkController.current.StopHost();
    }

    /// <summary>
    /// Builds the list once, guarded by loadedMaps in openMapSelection: a default entry at index 0
    /// that picks the server default and closes the window, then one entry per .map file.
    /// </summary>
    public void loadMapSelection()
    {
        // add default map
        MapEntry entry = Instantiate(Objects.current.mapEntry_object, Objects.current.mapEntry_parent).GetComponent<MapEntry>();
        entry.mapTitle.text = Translator.getMiscTranslation("default");
        entry.GetComponent<Button>().onClick.AddListener(() => {
            mapSelected(0);
            Objects.current.mapEntry_parent.parent.parent.parent.gameObject.SetActive(false);
        });

        // loop through all available maps
        if (Directory.Exists(map_dir))
        {
            string[] mapFiles = Directory.GetFiles(map_dir, "*.map", SearchOption.TopDirectoryOnly);
            foreach (var map in mapFiles)
            {
                this.maps.Add(map);
                // setup entry
                entry = GameObject.Instantiate(Objects.current.mapEntry_object, Objects.current.mapEntry_parent).GetComponent<MapEntry>();
                // Set after adding, so the first file gets index 1; mapSelected subtracts one to
                // address maps, leaving 0 for the default.
                entry.index = this.maps.Count;
                entry.LoadMapPreview(null);
            }
        }
    }

    /// <summary>
    /// Coroutine that fills aiSelection from the server's list: each line holds tab-separated
    /// level, name and IQ, shown as the name with its IQ and keyed by its dropdown position.
    /// </summary>
    public IEnumerator loadAis()
    {
        var www = UnityWebRequest.Get(NetworkController.current.serverListUrl + "ais.php");
        yield return www.SendWebRequest();

        // clear
        aiSelection.ClearOptions();
        aiSelectionToLevel.Clear();

        if (!www.isNetworkError && !www.isHttpError && www.downloadHandler.text.Length > 0)
        {
            yield return new WaitForEndOfFrame();
            int n = 0;
            // Empty lines, such as the one after a closing newline, are skipped.
            string[] aiLines = www.downloadHandler.text.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var aiLine in aiLines)
            {
                string[] aiData = aiLine.Split('\t'); // 0 level, 1 name, 2 iq

                // add to Dropdown
                aiSelection.options.Add(new Dropdown.OptionData(aiData[1] + " (IQ " + aiData[2] + ")"));
                aiSelectionToLevel.Add(n, aiData[0]);
                n++;
            }
        }

        // update text
        aiSelection.RefreshShownValue();
    }
    public void addAiButton() 
    {
        // Bots are added through a chat command that carries the level mapped from the selected
        // dropdown position.
        ChatController.current.Cmd_SendChatMessage(Userdata.current.username, "/addbot " + aiSelectionToLevel[aiSelection.value]);
    }
    public void kickAllAIs()
    {
        ChatController.current.Cmd_SendChatMessage(Userdata.current.username, "/kickbots");
    }

    // map selected
    public void mapSelected(int index)
    {
        // Index 0 is the default entry, for which an empty map string is sent.
        if (index == 0)
        {
            NetworkController.current.gamesocket.Send(new MapChangePacket(""));
            Userdata.current.lastMapName = "";
        }
        else
        {
            index--;
            // read contents
            string contents = File.ReadAllText(maps[index]);

            // send to server
            NetworkController.current.gamesocket.Send(new MapChangePacket(contents));
            // Strips the folder prefix and the four-character extension, e.g. maps/arena.map
            // becomes arena.
            Userdata.current.lastMapName = maps[index].Substring(5);
            Userdata.current.lastMapName = Userdata.current.lastMapName.Substring(0, Userdata.current.lastMapName.Length - 4);
        }
    }


    // =========================================
    // INGAME MENUS ============================
    // =========================================
    // Phases
    public void RequestNextTurnIfPhase(int phase)
    {
        // Only asks for the next turn when the given phase is the current one, so a call for any
        // other phase does nothing.
        if(phase == (int)currentPlayerPhase)
        RequestNextTurn();
    }
    public void RequestNextTurnIfPhaseIsHigher(int phase)
    {
        // Any phase at or after the current one triggers a single request.
        if (phase >= (int)currentPlayerPhase)
            RequestNextTurn();
    }
    public void RequestNextTurn()
    {
        NetworkController.current.gamesocket.Send(new RequestNextTurnPacket());
        // Phase buttons stay disabled until displayPhase re-enables them on this client's turn, so
        // no second request can be sent meanwhile.
        foreach(Button b in phase_panel.GetComponentsInChildren<Button>())
        {
            b.interactable = false;
        }
    }
    // Chat
    public void toggleChat()
    {
        if (chatbox_panel.gameObject.activeSelf)
        {
            chatbox_panel.gameObject.SetActive(false);
            chatbox_button.GetComponentInChildren<RectTransform>().localScale = new Vector3(1, 1, 1);
            ChatController.current.updateLayout();
        }
        else
        {
            chatbox_panel.gameObject.SetActive(true);
            // Opening the chat clears the unread notification.
            GameMenuController.current.chatbox_notification.gameObject.SetActive(false);
            // The button's x scale is mirrored to -1 while the chat is open and set back to 1 when
            // it closes.
            chatbox_button.GetComponentInChildren<RectTransform>().localScale = new Vector3(-1, 1, 1);
            ChatController.current.updateLayout();
        }
        
    }
    public void displayPhase(Phases phase)
    {
        // enable buttons only on own turn
        foreach (Button b in phase_panel.GetComponentsInChildren<Button>())
        {
            // Buttons are interactable only on this client's turn.
            if(!ClientController.isMyTurn)
                b.interactable = false;
            else
                b.interactable = true;
        }
        
        // dull all icons
        foreach(Image icon in phase_panel.GetComponentsInChildren<Image>())
        {
            // GetComponentsInChildren includes the panel's own Image, which is left untouched.
            if (icon.transform != phase_panel.transform)
            {
                icon.color = Color.gray;
                icon.GetComponent<RectTransform>().sizeDelta = new Vector2(50, 50);
            }
        }
        // light up current icon
        phase_panel.GetComponentsInChildren<Image>()[(int)phase].color = Color.white;
        phase_panel.GetComponentsInChildren<Image>()[(int)phase].GetComponent<RectTransform>().sizeDelta = new Vector2(60, 60);

        // title
        setTitle(null, Translator.getMiscTranslation(phase.ToString()));

        // mark button for next phase
        if(ClientController.isMyTurn && phase != Phases.END_PHASE)
        {
            // On this client's turn the following phase's icon is drawn lighter as the next step;
            // END_PHASE has no following icon, so it is skipped.
            phase_panel.GetComponentsInChildren<Image>()[(int)phase + 1].color = new Color(0.75f,0.75f,0.75f);

            // reset recording variables
            ClientController.current.unit_pos = new Vector2(float.MinValue, float.MinValue);
        }

    }

    public void updateBuildCreditDisplay()
    {
        build_credits_text.text = ClientController.current.build_credits + " / " + ClientController.current.max_build_credits;
        // The float cast avoids integer division: 3 of 10 credits gives a 0.3 fill.
        build_credits_fill.fillAmount = (float)ClientController.current.build_credits / ClientController.current.max_build_credits;
    }

    public void updateEnergyDisplay()
    {
        energyBar.setPercentage(ClientController.current.summon_energy, ClientController.current.summon_energy_max);
    }

    public void setTitle(string title, string subtitle)
    {
        // A null or empty argument leaves that line unchanged, so either line can be updated
        // alone.
        if (title != null && title.Length > 0) current.title_display.setText(title);
        if (subtitle != null && subtitle.Length > 0) current.subtitle_display.setText(subtitle);
    }

    public void startGame()
    {
        NetworkController.current.gamesocket.Send(new StartGamePacket());
    }

    // de/activate players in player progression gui
    public void updatePlayerOrderPanel()
    {
        for(int i = 0; i < playerList.Length; i++)
        {
            // Slots below the number of UserInfos are shown first; a slot whose index equals a
            // player's playernum then takes that player's name and team color.
            playerList[i].gameObject.SetActive(i < userInfos.Length);

            // get userinfo with corresponding playernum
            foreach (UserInfo info in userInfos) if (i == info.playernum) {
                    playerList[i].text = info.text.text;
                    playerList[i].gameObject.SetActive(true);
                    playerList[i].color = info.teamColor.colors.normalColor;
                }
        }
    }

    public void orderPlayerOrderPanel()
    {
        // put the current one first, then the next etc, then from 0 to current, 
        // but the ones that are deactivate, skip them but skip no space in between
        int highestOffset = -2;
        // Entries from the current player to the end come first, then those before the current
        // player, wrapping around.
        for (int i = currentPlayerNum; i < playerList.Length; i++)
        {
            if (playerList[i].gameObject.activeSelf)
            {
                Transition.addToObject(playerList[i].gameObject, Transition.Type.EASE,
                new Vector3(playerList[i].transform.localPosition.x, -(highestOffset * 35 + 3), playerList[i].transform.localPosition.z), 3f);
                highestOffset++;
            }
        }
        for (int i = 0; i < currentPlayerNum; i++)
        {
            if (playerList[i].gameObject.activeSelf)
            {
                Transition.addToObject(playerList[i].gameObject, Transition.Type.EASE,
                new Vector3(playerList[i].transform.localPosition.x, -(highestOffset * 35 + 3), playerList[i].transform.localPosition.z), 3f);
                highestOffset++;
            }
        }
    }


    private void OnApplicationPause(bool pauseStatus)
    {
        // Pausing the app drops the connection only while the lobby is shown; a pause during a
        // match keeps it.
        if (pauseStatus)
        {
            if (lobby_panel.gameObject.activeSelf)
            {
                DisconnectFromNetwork();
            }
        }
    }

    /// <summary>
    /// Entries due at or before round are destroyed and the rest show the rounds left, e.g. an
    /// entry due at 5 in round 3 shows 2.
    /// </summary>
    internal void checkRoundEffects()
    {
        // Keys are collected and removed after the loop because a Dictionary cannot be changed
        // while it is being enumerated.
        List<GameObject> remove = new List<GameObject>();
        foreach(var pair in removeAtRound)
        {
            if (pair.Value <= round){
                Destroy(pair.Key);
                remove.Add(pair.Key);
            }
            else
            {
                pair.Key.GetComponentInChildren<TextMesh>().text = "" + (pair.Value - round);
            }
        }
        foreach(var item in remove)
        {
            removeAtRound.Remove(item);
        }
    }

    // toggle pause panel ingame
    public void togglePausePanel()
    {
        pause_panel.gameObject.SetActive(!pause_panel.gameObject.activeSelf);
    }
    public void setSettingsPanel(bool new_state)
    {
        settings_panel.gameObject.SetActive(new_state);
        // Opening settings hides the pause panel; closing settings does not show it again.
        if (new_state)
        {
            pause_panel.gameObject.SetActive(false);
        }
    }

    // show card unlock gui
    // if pack_id is negative, shows no pack. if card_id is negative, shows no card
    public void showUnlockedScreen(int pack_id, bool pack_only_unlock, int card_id)
    {
        // close chat if needed
        if (chatbox_panel.gameObject.activeSelf)
        {
            toggleChat();
        }
        // activate
        unlockScreen.gameObject.SetActive(true);
        // An x scale of 0 hides a button and 1 shows it; the show button starts visible and the
        // close button hidden, and openUnlocks swaps them.
        showUnlockButton.transform.localScale = new Vector3(1,1,1);
        closeUnlockButton.transform.localScale = new Vector3(0,1,1);

        // reset displays
        if (pack_id < 0) {
            // A negative id destroys that reveal and nulls the field, which openUnlocks checks
            // before clicking it.
            Destroy(packUnlock.gameObject); 
            packUnlock = null;
        }
        else StartCoroutine(loadPackForDisplay(pack_id, pack_only_unlock));

        if (card_id < 0) {
            Destroy(cardUnlock.gameObject); 
            cardUnlock = null;
        }
        else
        {
            // A DeckCard holding only the card id is passed to render the unlocked card.
            Deck.DeckCard dc = new Deck.DeckCard();
            dc.card_id = card_id;
            cardUnlock.GetComponentInChildren<CardObjectInPackMenu>().updateElement(dc);
        }
    }

    /// <summary>
    /// Fetches pack data by id; the response is tab-separated, fields 1 and 2 go to CardPack.load,
    /// and field 1 is also written as the pack name when pack_only_unlock is set.
    /// </summary>
    private IEnumerator loadPackForDisplay(int id, bool pack_only_unlock)
    {
        var www = UnityWebRequest.Get(NetworkController.current.serverListUrl + "packs.php?pack_id=" + id);
        yield return www.SendWebRequest();
        if (www.isNetworkError || www.isHttpError)
        {
            MainMenuController.current.showErrorPanel("Error retrieving pack data: " + www.error);
        }
        else if (www.downloadHandler.text.Length > 0)
        {
            yield return new WaitForEndOfFrame();
            string[] pack = www.downloadHandler.text.Split('\t');
            // setup
            CardPack display = packUnlock.GetComponentInChildren<CardPack>();
            display.load(id, pack[1], pack[2], 0, "", 1, pack_only_unlock);
            if (pack_only_unlock) display.packname.text = pack[1];
        }
    }

    public void openUnlocks()
    {
        // Each reveal still present is opened by simulating a click on it.
        if (cardUnlock != null) cardUnlock.OnPointerClick(null);
        if (packUnlock != null) packUnlock.OnPointerClick(null);
        showUnlockButton.transform.localScale = new Vector3(0, 1, 1);
        closeUnlockButton.transform.localScale = new Vector3(1, 1, 1);
    }

    public void closeUnlockScreen()
    {
        unlockScreen.gameObject.SetActive(false);
    }

    public void dropCard()
    {
        // A negative selected_card means no card is chosen, so nothing is sent.
        if (ClientController.current.selected_card < 0) return;
        // Counted before the drop takes effect, so the minus one covers the card dropped now: with
        // 10 cards and maxCards 8, one more must go.
        int cards_to_discard = ClientController.current.cards.Count - maxCards - 1;
        NetworkController.current.gamesocket.Send(new DropCardPacket());
        // update text
        if(cards_to_discard > 0) {
            if (cards_to_discard == 1)
                dropCardText.text = String.Format(Translator.getMiscTranslation("card_hand_limit_reached.single"), cards_to_discard);
            else
                dropCardText.text = String.Format(Translator.getMiscTranslation("card_hand_limit_reached.multiple"), cards_to_discard);
        } else
        {
            // Once the hand is within the limit, the turn moves on only if the player is in the
            // START phase.
            RequestNextTurnIfPhase((int)Phases.START);
        }
    }

    public void openMapSelection()
    {
        // Visibility is toggled on a fixed ancestor of the entry container, so the depth of that
        // hierarchy must stay the same.
        Objects.current.mapEntry_parent.parent.parent.parent.gameObject.SetActive(true);
        // check for updating maplist
        if (!loadedMaps) {
            loadMapSelection();
            loadedMaps = true;
        }
    }

    public void closeMapSelection()
    {
        Objects.current.mapEntry_parent.parent.parent.parent.gameObject.SetActive(false);
    }

    public void openDeckSelection()
    {
        Objects.current.deckEntry_parent.parent.parent.parent.parent.gameObject.SetActive(true);
    }

    public void closeDeckSelection()
    {
        Objects.current.deckEntry_parent.parent.parent.parent.parent.gameObject.SetActive(false);
    }

    public void onRdyButton()
    {
        // deactivate button
        NetworkController.current.gamesocket.Send(new SetReadyStatusPacket(0, !ClientController.current.is_ready));
        readyButton.GetComponent<Button>().interactable = false;
    }

    internal void showStats(PlayerStatsPacket packet)
    {
        // The experience line is shown only for a positive gain; otherwise it is hidden and
        // emptied.
        if (packet.receivedExp > 0) {
            expText.transform.parent.gameObject.SetActive(true);
            expText.text = String.Format(Translator.getMiscTranslation("exp"), packet.receivedExp);
        }
        else
        {
            expText.transform.parent.gameObject.SetActive(false);
            expText.text = "";
        }
        statsPanel.UpdateValues(packet);
        // The stats button becomes usable only once a stats packet has arrived.
        statsButton.interactable = true;
    }
}
