/*
 * Keeps the player's identity and settings for the whole session in one persistent instance
 * reached through current. Awake loads values from settings.ini and takes the name and id from
 * Steam when that is enabled and reachable. Save writes most settings back and also runs on
 * destroy. Each scene load reapplies the UI scale twice: once immediately and once at the end of
 * the frame.
 */
using System;
using System.Text.RegularExpressions;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Data;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Steamworks;

public class Userdata : MonoBehaviour {
    public static Userdata current;
    public string username = "Unnamed";
    public string userid = "";
    public string token = "";
    public string language = "en-US";
    public int userlevel = 1;
    public int volume_music = 1;
    public int volume_sound = 1;
    public int healthBarSize = 1;
    public float camMovementSpeed = 1F;
    public float camZoomSpeed = 1F;
    public float uiScale = 1F;
    public string last_update = "";
    public string singleplayer_level = "0";
    public string lastMapName = "";

    INIFile ini;
    public bool showedRevolution;
    public int lastDeckIndex;

    /// <summary>
    /// Returns an empty string when the Steam call throws InvalidOperationException.
    /// </summary>
    public string steamId {
        get {
            try {
                return SteamUser.GetSteamID().ToString();
            } catch (InvalidOperationException) {
                return "";
            }
        }
    }

    void Awake() {
        //Force only one Instance
        if (current != null) {
            // A duplicate removes its component and returns before it touches settings or the
            // scene event.
            Destroy(this);
            return;
        }
        // Only the surviving instance subscribes, so each scene load triggers one rescale.
        SceneManager.sceneLoaded += OnSceneLoaded;
        ini = new INIFile("settings.ini");

        current = this;
        if (SteamToggle.isOn) {
            try {
                username = SteamFriends.GetPersonaName();
                userid = SteamUser.GetSteamID().ToString();
            } catch (InvalidOperationException) {
                username = ini.GetOption("username", "Unnamed");
                userid = SystemInfo.deviceUniqueIdentifier;
            }
        } else {
            username = ini.GetOption("username", "Unnamed");
            userid = SystemInfo.deviceUniqueIdentifier;
        }
        //Username could contain exotic characters that does not render anymore
        username = Regex.Replace(username, @"[^\u0000-\u007F]", string.Empty);

        userlevel = ini.GetOption("userlevel", 1);

        language = ini.GetOption("language", "en-US");

        volume_music = ini.GetOption("volume_music", 1);
        volume_sound = ini.GetOption("volume_sound", 1);

        uiScale = ini.GetOption("ui_scale", SettingsPanel.GetMaxFactorForResolution(0,0));
        // Clamps the saved scale to the maximum factor returned for the current resolution, so a
        // saved 2.0 against a maximum of 1.5 becomes 1.5.
        if (uiScale > SettingsPanel.GetMaxFactorForResolution(0,0)) uiScale = SettingsPanel.GetMaxFactorForResolution(0,0); //prevent ui size problems when lowering the resoulution

        healthBarSize = ini.GetOption("healthBarSize", 1);
        camMovementSpeed = ini.GetOption("camMovementSpeed", 1F);
        camZoomSpeed = ini.GetOption("camZoomSpeed", 1F);
        showedRevolution = ini.GetOption("showedRevolution", false);
        last_update = ini.GetOption("lastupdate", "");
        
        lastMapName = ini.GetOption("lastMapName", "");
        lastDeckIndex = ini.GetOption("lastDeckIndex", 0);
        token = ini.GetOption("token", "");
        // Keeps this object alive across scene loads so the settings persist.
        DontDestroyOnLoad(gameObject);
    }

    // Start is called before the first frame update
    void Start() {
        
    }

    public void Save() {
        // A duplicate destroyed in Awake never created ini, so its OnDestroy save does nothing.
        if (ini == null) return;
        ini.SetOption("volume_music", volume_music);
        ini.SetOption("volume_sound", volume_sound);
        ini.SetOption("lastupdate", last_update);
        ini.SetOption("showedRevolution", showedRevolution);
        ini.SetOption("language", language);
        ini.SetOption("healthBarSize", healthBarSize);
        ini.SetOption("ui_scale", uiScale);
        ini.SetOption("camMovementSpeed", camMovementSpeed);
        ini.SetOption("camZoomSpeed", camZoomSpeed);
        ini.SetOption("lastMapName", lastMapName);
        ini.SetOption("lastDeckIndex", lastDeckIndex);
        ini.SetOption("token", token);
    }

    void OnDestroy() {
        Save();
    }

    public void setUsername(string username) {
        // Empty or unchanged names are ignored. A new name is written to settings straight away,
        // because Save does not store the username.
        if (username.Length == 0 || this.username == username) return;
        this.username = username;
        ini.SetOption("username", username);
    }

    public void setMusicVolume(Slider slider) {
        // Slider values are truncated, so 0.9 stores 0.
        volume_music = (int)slider.value;
    }

    public void setSoundVolume(Slider slider) {
        volume_sound = (int)slider.value;
    }

    public bool isTokenValid() {
        // Reads current rather than this instance, and any non-empty token counts as valid.
        return (current.token != null && current.token.Length > 0);
    }

    /// <summary>
    /// Uses the token when one is present; otherwise it uses the Steam or device id set in Awake.
    /// </summary>
    public string GetAuthenticationId() {
        if (isTokenValid()) {
            return token;
        }
        return userid;
    }

    public void OnSceneLoaded(Scene scene, LoadSceneMode mode) {
        SettingsPanel.updateUiScale();
        // Rescales now and again at the end of the frame, through the coroutine below.
        StartCoroutine(ScaleUIDelayed());
    }

    public IEnumerator ScaleUIDelayed() {
        yield return new WaitForEndOfFrame();
        SettingsPanel.updateUiScale();
    }
}
