using UnityEngine.Networking;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using SimpleFileBrowser;

public class MapEditorController : MonoBehaviour
{

    /// <summary>
    /// Single live instance: Awake sets it, and any later controller that finds it already set
    /// destroys its own GameObject before touching any UI.
    /// </summary>
    public static MapEditorController current;
    
    /// <summary>
    /// Path this map or campaign was loaded from or last saved to, or empty for new or shared
    /// content; saveMap deletes that file when saving under a different name and then stores the
    /// new path here.
    /// </summary>
    public string original_file_name = "";

    /// <summary>
    /// Chooses which branch Update and saveMap run; only MAP and CAMPAIGN have save branches, and
    /// CONFIGURE is the state before anything is created or loaded.
    /// </summary>
    public MapEditorMode mapEditorMode = MapEditorMode.CONFIGURE;
    public enum MapEditorMode
    {
        CONFIGURE, MAP, CAMPAIGN, 
    }

    /// <summary>
    /// While true, Update returns before any cell painting in non-campaign modes; the terrain,
    /// object and campaign tools set it, and useMapTool and the load paths clear it.
    /// </summary>
    public bool viewOnly = true;
    /// <summary>
    /// State a left click paints onto a cell; a click on a cell already in this state makes that
    /// cell the leader spawn for this state instead.
    /// </summary>
    public PlatformState currentBuildState = PlatformState.B;
    /// <summary>
    /// One entry per grid cell, rebuilt by GenerateMap; save and load both address cells by their
    /// world x and z positions.
    /// </summary>
    public List<EditorPlatform> platforms = new List<EditorPlatform>();
    /// <summary>
    /// Index into MapObjects.current.skyboxes, written to and read from the map JSON under
    /// "skybox".
    /// </summary>
    public int skybox = 1;
    
    /// <summary>
    /// Relative folder names; file names are cut from Directory.GetFiles results by dropping the
    /// folder name plus one separator, so "maps/Arena.map" minus 5 characters gives "Arena.map",
    /// and minus the 4-character extension gives "Arena".
    /// </summary>
    string map_dir = "maps";
    string campaign_dir = "campaign";

    /// <summary>
    /// Fixed campaign terrain size; makeNewCampaign copies these into width and height and sets
    /// border to 0.
    /// </summary>
    public int singleplayer_width = 60;
    public int singleplayer_height = 45;

    /// <summary>
    /// Grid size in cells and the extra margin; the terrain is (width + border) by (height +
    /// border) units.
    /// </summary>
    private int width;
    private int height;
    private int border;

    /// <summary>
    /// Set by every cell edit, cleared by a successful save or a load; showCreatePanel asks for
    /// confirmation while it is true.
    /// </summary>
    public bool hasChangedSomething;

    public Transform mapHolder;
    public Transform loadingPanel;
    public GameObject mapEntryToLoad;
    public Transform mapEntryList;
    public GameObject campaignEntryToLoad;
    public Transform campaignEntryList;
    public Transform savingPanel;
    public Transform deletePanel;
    public Transform newOverridePanel;
    public Transform overrideWithLoadPanel;
    public Transform createPanel;
    public Transform pausePanel;

    public GameObject platformPrefab;

    public Material emptyField;
    public Material playerBase;
    public Material buildField;
    public Material decoField;

    public Transform mapObjectParent;

    public GameObject crownObject;
    public GameObject flagObject;

    public Text errorText;
    public Text successText;
    public Text mapNameDisplay;
    public InputField mapNameField;

    public InputField editMapNameField;

    public Slider widthSlider;
    public Slider heightSlider;
    public Slider borderSlider;

    public Transform borderPreview;

    public LowPolyEditor detailedMap;
    public Transform terrainTool;
    public Transform terrainToolPanel;
    public Transform mapTool;
    public Transform mapToolPanel;
    public Transform objectTool;
    public Transform objectToolPanel;
    public Transform mapSettingsButton;

    public Slider sliderToolStrength;
    public Slider sliderToolSize;
    public Slider sliderMaxHeight;

    public Color[] team_colors;

    /// <summary>
    /// Path chosen in showDeleteConfirmDialog and deleted by ConfirmDelete, so the dialog must be
    /// shown before confirming.
    /// </summary>
    private string file_to_delete = "";

    public Transform sharePanel;
    public Transform shareConfirm;
    public Transform shareInProgress;
    public Transform shareCompleted;

    public InputField shareCode;

    public InputField maxEnergy;
    public InputField energyPerRound;
    public InputField maxBuildCredits;
    public ListEditor buildCreditsPerRound;
    public InputField cardStartAmount;
    public InputField maxCardsInHand;
    public ListEditor drawCardsPerRound;
    public Slider maxSpawnGems;

    public Slider valueR;
    public Slider valueG;
    public Slider valueB;
    public Image displayColor;

    public ActiveButtonHighlighter skyboxHighlighter;

    public CollapseBox MapSettingsBox;
    public CollapseBox EnergySettingsBox;
    public CollapseBox BuildSettingsBox;
    public CollapseBox CardSettingsBox;
    public CollapseBox EnvironmentSettingsBox;
    public CollapseBox CapaignSettingsBox;
    public CollapseBox WorldsSettingsBox;

    public Button SaveButton;

    public Slider mapColorR;
    public Slider mapColorG;
    public Slider mapColorB;
    public Image mapColor;
    public Toggle mapColorToggle;

    public Transform createCampaignPanel;
    public Transform editLevelPanel;
    public Transform levelButtonsParent;
    public InputField campaignName;
    public Transform campaignTool;
    public Transform campaignToolPanel;
    /// <summary>
    /// Selects what a normal click does with the campaign tool: open a level, remove one, add one,
    /// or pick up and drop one.
    /// </summary>
    public CampaignBuildState campaignBuildState;
    public GameObject levelSelectionButton;
    public Transform levelSelectionBuildPreview;
    /// <summary>
    /// Level button whose settings the level editor and deck editor read and write; Update sets it
    /// on a CONFIGURE click before ShowLevelEditor runs.
    /// </summary>
    public PrevieLevelButton selectedPreviewButton;
    /// <summary>
    /// Object following the cursor in MOVE state; its box colliders stay disabled until it is
    /// dropped so the raycast hits what lies beneath it.
    /// </summary>
    public Transform selectedObjectToMove;

    public Dropdown worldBranchSelect;
    public Dropdown branchLevelSelect;
    public Dropdown monsterSelect;
    public InputField intelligenceField;
    public Dropdown mapSelect;
    
    public Transform nextButton;
    public Transform previousButton;

    public CampaignData campaignData;
    public int currentCampaignWorldIndex;
    public ListEditor worldListEditor;
    public Image campaignPreviewImage;
    public InputField editCampaignNameField;
    public InputField editWorldNameField;
    public Transform levelDeckEditorPanel;
    public Dropdown monsterForDeck;
    public InputField monsterForDeckAmount;
    public Transform levelDeckEditorCardPanel;
    public GameObject levelCardEntry;

    public enum CampaignBuildState
    {
        CONFIGURE,
        REMOVE,
        ADD,
        MOVE
    }

    /// <summary>
    /// Maps a dropdown option index to a card id; makeNewCampaign fills monsterSelect and
    /// monsterForDeck with the same options in the same order, so one mapping serves both
    /// dropdowns.
    /// </summary>
    private Dictionary<int, int> monsterIdMapping = new Dictionary<int, int>();

    /// <summary>
    /// Height above the hit point at which a moved object hovers; set per object kind when it is
    /// picked up.
    /// </summary>
    private Vector3 selectedObjectToMoveOffset = Vector3.zero;

    /// <summary>
    /// Keeps only the first controller, hides UI that needs a created or loaded map, and wires the
    /// name fields and world list to campaign state.
    /// </summary>
    private void Awake() {
        if (current != null) {
            Destroy(gameObject);
            return;
        }

        current = this;

        // Terrain, border preview, settings button and save button stay hidden until makeTerrain
        // or UpdateSettingsPanel shows them.
        detailedMap.gameObject.SetActive(false);
        borderPreview.gameObject.SetActive(false);
        mapSettingsButton.gameObject.SetActive(false);
        SaveButton.gameObject.SetActive(false);
        UpdateMapColorToggle();

        hideToolPanels();
        hideAllPanels();

        {
            editMapNameField.onEndEdit.AddListener((string a) => {
                mapNameDisplay.text = editMapNameField.text;
            });
        }

        {
            // Renaming the campaign updates the header and the data object at once, so saveMap's
            // file name (from this field) and the stored name agree.
            editCampaignNameField.onEndEdit.AddListener((string a) => {
                mapNameDisplay.text = editCampaignNameField.text;
                campaignData.CampaignName = editCampaignNameField.text;
            });
        }

        {
            // Writes the new name into the list editor only; SaveWorld later copies list entries
            // into campaignData.campaignWorlds.
            editWorldNameField.onEndEdit.AddListener((string a) => {
                worldListEditor.elements[currentCampaignWorldIndex] = editWorldNameField.text;
                worldListEditor.UpdateElement();
            });
        }

        {
            worldListEditor.whenItemClicked.AddListener(( int index ) => {
                SwitchToWorld(index);
            });
        }

        {
            // The list editor has already added its element when this fires; AddWorld pads
            // campaignWorlds to match and switches to the new world.
            worldListEditor.whenItemAdded.AddListener(( int index ) => {
                AddWorld();
            });
        }

        {
            worldListEditor.whenItemDeleted.AddListener(( int index ) => {
                DeleteWorld(index);
            });
        }
    }

    /// <summary>
    /// Focus as seen in the previous frame; Return is handled only if the share code field was
    /// being edited then, so it loads the code typed there and not a Return pressed elsewhere.
    /// </summary>
    private bool wasShareCodeFocused = false;
    
    private void Update() {

        
        if (wasShareCodeFocused && shareCode.text != "" && Input.GetKeyDown(KeyCode.Return)) {
            loadFromShareCode();
        }
        wasShareCodeFocused = shareCode.isFocused;

        // Campaign mode handles only level buttons and never paints cells; everything inside
        // requires the campaign tool panel to be open.
        if (mapEditorMode == MapEditorMode.CAMPAIGN) {
            if (campaignToolPanel.gameObject.activeSelf) {

                {
                    Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                    RaycastHit hit;
                    
                    // In ADD state the preview sits 1 unit above the surface under the cursor, and
                    // a click outside menus places a new level button where the preview stands.
                    if (levelSelectionBuildPreview.gameObject.activeSelf) {
                        
                        if (Physics.Raycast(ray, out hit)) {
                            levelSelectionBuildPreview.position = hit.point + new Vector3(0, 1, 0);
                        }

                        if (TouchHelper.isNormalClick && campaignBuildState == CampaignBuildState.ADD) {
                            if (!TouchHelper.isOverMenuItem)
                            {
                                GameObject new_preview_button = Instantiate(levelSelectionButton, levelButtonsParent);
                                new_preview_button.transform.position = levelSelectionBuildPreview.position;
                            }
                        }

                    } else if (selectedObjectToMove != null) {
                        if (Physics.Raycast(ray, out hit)) {
                            selectedObjectToMove.position = hit.point + selectedObjectToMoveOffset;
                        }
                    }
                }

                // Because && binds tighter than ||, a held right mouse button removes any level
                // button under the cursor whatever the build state, while a normal click removes
                // one only in REMOVE state.
                if (TouchHelper.isNormalClick && campaignBuildState == CampaignBuildState.REMOVE || (Input.GetMouseButton(1) && campaignToolPanel.gameObject.activeSelf)) {
                    if (!TouchHelper.isOverMenuItem)
                    {
                        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                        RaycastHit hit;

                        if (Physics.Raycast(ray, out hit))
                        {
                            if (hit.collider.GetComponentInParent<PrevieLevelButton>() != null)
                            {

                                Destroy(hit.collider.GetComponentInParent<PrevieLevelButton>().gameObject);
                            }
                        }
                    }
                }

                // A normal click in CONFIGURE state on a level button selects it and opens the
                // level editor filled from its values.
                if (TouchHelper.isNormalClick && campaignBuildState == CampaignBuildState.CONFIGURE)
                {
                    if (!TouchHelper.isOverMenuItem)
                    {
                        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                        RaycastHit hit;

                        if (Physics.Raycast(ray, out hit))
                        {
                            if (hit.collider.GetComponentInParent<PrevieLevelButton>() != null)
                            {
                                selectedPreviewButton = hit.collider.GetComponentInParent<PrevieLevelButton>();
                                ShowLevelEditor();
                            }
                        }
                    }
                }

                // MOVE works as two clicks: the first picks up a level button or map button, the
                // second drops whatever is being carried at its current position.
                if (TouchHelper.isNormalClick && campaignBuildState == CampaignBuildState.MOVE)
                {
                    if (!TouchHelper.isOverMenuItem)
                    {
                        if (selectedObjectToMove != null)
                        {
                            // Next and previous button positions are stored on every drop, since
                            // either of them may be the object just moved.
                            campaignData.campaignWorlds[currentCampaignWorldIndex].nextButtonPos = nextButton.position;
                            campaignData.campaignWorlds[currentCampaignWorldIndex].previousButtonPos = previousButton.position;

                            foreach (BoxCollider col in selectedObjectToMove.GetComponentsInChildren<BoxCollider>())
                            {
                                col.enabled = true;
                            }
                            // Every level button redraws its line renderer because a moved button
                            // changes the lines ending at it.
                            foreach (PrevieLevelButton plb in FindObjectsOfType<PrevieLevelButton>())
                            {
                                plb.UpdateLineRenderer();
                            }
                            selectedObjectToMove = null;
                        } else {

                            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                            RaycastHit hit;

                            if (Physics.Raycast(ray, out hit))
                            {
                                if (hit.collider.GetComponentInParent<PrevieLevelButton>()) {
                                    selectedObjectToMove = hit.collider.GetComponentInParent<PrevieLevelButton>().transform;
                                    // Level buttons hover 1 unit above the hit point and map
                                    // buttons 0.2, matching the heights used while placing them.
                                    selectedObjectToMoveOffset = new Vector3(0, 1, 0);
                                } else if (hit.collider.GetComponentInParent<MapButton>()) {
                                    selectedObjectToMove = hit.collider.GetComponentInParent<MapButton>().transform;
                                    selectedObjectToMoveOffset = new Vector3(0, 0.2f, 0);
                                }
                                if (selectedObjectToMove != null) {
                                    // Colliders are turned off so following raycasts pass through
                                    // the carried object and land on the terrain below.
                                    foreach (BoxCollider col in selectedObjectToMove.GetComponentsInChildren<BoxCollider>())
                                    {
                                        col.enabled = false;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            
        } else {
            if (viewOnly) {
                return;
            }

            // Set when this frame's click changes a cell's state, so that click only paints it.
            bool painted = false;
            {
                // Left click or held left button paints the current state onto the cell under the
                // cursor, so dragging paints a stroke.
                if (TouchHelper.isNormalClick || Input.GetMouseButton(0))
                {
                    if (!TouchHelper.isOverMenuItem)
                    {
                        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                        RaycastHit hit;


                        if (Physics.Raycast(ray, out hit))
                        {
                            EditorPlatform platform = hit.transform.gameObject.GetComponent<EditorPlatform>();
                            if (platform != null)
                            {
                                // True only when the cell's state actually changed this frame, for
                                // example UB to P1B; a cell already at P1B gives false.
                                painted = platform.platformState != currentBuildState;
                                platform.platformState = currentBuildState;
                                platform.UpdateBlock();
                                hasChangedSomething = true;
                            }
                        }
                    }
                }
            }

            {
                // A single click on a cell that already had the current state, and was not
                // repainted this frame, makes it the leader spawn for that state; so the first
                // click on a UB cell paints it and a second click marks it.
                if (TouchHelper.isNormalClick)
                {
                    if (!TouchHelper.isOverMenuItem)
                    {
                        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                        RaycastHit hit;

                        if (Physics.Raycast(ray, out hit))
                        {
                            EditorPlatform platform = hit.transform.gameObject.GetComponent<EditorPlatform>();

                            if (platform != null)
                            {
                                if (platform.platformState == currentBuildState && !painted)
                                {
                                    // Clears the leader flag on every other cell of the same
                                    // state, keeping at most one leader spawn per state.
                                    foreach (EditorPlatform other in platforms)
                                    {
                                        if (other.platformState == currentBuildState && other.isLeaderSpawn)
                                        {
                                            other.isLeaderSpawn = false;
                                            other.UpdateBlock();
                                        }
                                    }

                                    platform.isLeaderSpawn = true;
                                    platform.UpdateBlock();
                                    // Clears any earlier error, such as a missing start point
                                    // reported by saveMap.
                                    showError("");
                                    hasChangedSomething = true;
                                }
                            }
                        }
                    }
                }
            }

            {
                // Held right button erases cells to UB; it is skipped while any touch is active so
                // touch input does not erase.
                if (Input.GetMouseButton(1))
                {
                    if (!TouchHelper.isOverMenuItem && Input.touchCount == 0)
                    {
                        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                        RaycastHit hit;

                        if (Physics.Raycast(ray, out hit))
                        {
                            EditorPlatform platform = hit.transform.gameObject.GetComponent<EditorPlatform>();
                            if (platform != null)
                            {
                                platform.platformState = PlatformState.UB;
                                platform.UpdateBlock();
                                hasChangedSomething = true;
                            }
                        }
                    }
                }
            }
        }
    }

    private void OnGUI()
    {
    }

    /// <summary>
    /// Reads the create panel sliders, truncating to whole cells, and rebuilds the grid. With width
    /// 21 and border 10 the preview x scale is 2.1 + 1.0 = 3.1.
    /// </summary>
    public void updatedCreateMapValues()
    {
        
        width = (int)widthSlider.value;
        height = (int)heightSlider.value;
        border = (int)borderSlider.value;

        borderPreview.localScale = new Vector3((width / 10f + border / 10f), 0, (height / 10f + border / 10f));

        GenerateMap();
    }

    /// <summary>
    /// Clears every map object and cell, then lays out width by height cells centered on
    /// mapHolder's origin. Destroy only takes effect at the end of the frame, so the child loops
    /// can run while destroying.
    /// </summary>
    void GenerateMap()
    {


        foreach (Transform child in mapObjectParent)
        {
            GameObject.Destroy(child.gameObject);
        }

        foreach (Transform child in mapHolder)
        {
            GameObject.Destroy(child.gameObject);
        }
        platforms.Clear();

        // Zero width or height leaves an empty grid and hides the preview; hideCreatePanel relies
        // on this to clear the scene.
        if (width == 0 || height == 0)
        {
            borderPreview.gameObject.SetActive(false);
            return;
        }
        else
        {
            borderPreview.gameObject.SetActive(true);
        }

        // Odd sizes put the extra cell on the positive side: width 5 gives halfWidth 2 and
        // halfWidthUp 3, so i runs from -2 to 2; width 4 runs from -2 to 1.
        int halfWidth = width / 2;
        int halfHeight = height / 2;

        int halfWidthUp = (width / 2 + width % 2);
        int halfHeightUp = (height / 2 + height % 2);

        for (int i = -halfWidth; i < halfWidthUp; i++)
        {
            for (int j = -halfHeight; j < halfHeightUp; j++)
            {
                GameObject platformClone = Instantiate(platformPrefab, mapHolder);
                // Cells are placed by local position, but saveMap writes and loadMap matches world
                // positions, so keys stay aligned only while mapHolder keeps the transform it had
                // when the map was saved.
                platformClone.transform.localPosition = new Vector3(i, 0, j);

                platforms.Add(platformClone.GetComponent<EditorPlatform>());
            }
        }

        borderPreview.localScale = new Vector3((width / 10f + border / 10f), 0, (height / 10f + border / 10f));
    }

    /// <summary>
    /// Overload with no result, for callers such as UI buttons that only trigger the save.
    /// </summary>
    public void saveMap(bool forceSave)
    {
        saveMap(forceSave, false);
    }

    /// <summary>
    /// Builds the map or campaign text for the current mode and returns it, or returns null after
    /// showing an error or the overwrite panel. With codeOnly the text is returned without touching
    /// disk or checking for existing files.
    /// </summary>
    public string saveMap(bool forceSave, bool codeOnly = false) {
        showError("");

        string content = "";
        string filename = "";

        if (mapEditorMode == MapEditorMode.MAP) {
            bool hasFirstPlayer = false;
            bool hasSecondPlayer = false;
            bool hasThirdPlayer = false;
            bool hasFourthPlayer = false;

            bool hasFirstLeader = false;
            bool hasSecondLeader = false;
            bool hasThirdLeader = false;
            bool hasFourthLeader = false;

            JSONObject mapJson = new JSONObject(JSONObject.Type.OBJECT);
            
            // Header fields first; width, height and border are what loadMap uses to rebuild the
            // grid before it places cells.
            mapJson.AddField("map_version",1f);
            mapJson.AddField("name",editMapNameField.text);
            mapJson.AddField("width",width);
            mapJson.AddField("height",height);
            mapJson.AddField("border",border);

            // Empty settings fields get defaults written back into the UI, so the saved values and
            // the visible ones agree; loadMap uses the same defaults for missing keys.
            if (maxEnergy.text.Length == 0) {
                maxEnergy.text = "1000";
            }
            if (energyPerRound.text.Length == 0)
            {
                energyPerRound.text = "200";
            }
            if (maxBuildCredits.text.Length == 0)
            {
                maxBuildCredits.text = "5";
            }
            if (buildCreditsPerRound.elements.Count == 0)
            {
                buildCreditsPerRound.SetData("5", "4", "3", "2", "1");
            }
            if (maxCardsInHand.text.Length == 0)
            {
                maxCardsInHand.text = "8";
            }
            if (drawCardsPerRound.elements.Count == 0)
            {
                drawCardsPerRound.SetData("1");
            }
            if (cardStartAmount.text.Length == 0)
            {
                cardStartAmount.text = "6";
            }

            mapJson.AddField("max_energy", maxEnergy.text);
            mapJson.AddField("energy_per_round", energyPerRound.text);
            mapJson.AddField("max_build_credits", maxBuildCredits.text);
            // List editors are stored as comma-joined strings, such as "5,4,3,2,1", and loadMap
            // splits them back on commas.
            mapJson.AddField("build_credtis_per_round", string.Join(",",buildCreditsPerRound.elements));
            mapJson.AddField("max_gem_credits", maxSpawnGems.value.ToString());
            mapJson.AddField("max_cards_in_hand", maxCardsInHand.text);
            mapJson.AddField("draw_cards_per_round", string.Join(",", drawCardsPerRound.elements));
            mapJson.AddField("cards_at_start", cardStartAmount.text);
            mapJson.AddField("skybox", skybox);

            // Each object is stored under its GameObject name as space-separated position and
            // euler angles, plus an RGB hex token only when its color is not white, for example
            // "1.5 0 2 0 90 0 FF0000".
            JSONObject objects_field = new JSONObject(JSONObject.Type.ARRAY);
            mapJson.AddField("objects", objects_field);

            foreach (MapObject map_object in mapObjectParent.GetComponentsInChildren<MapObject>())
            {
                objects_field.AddField(map_object.gameObject.name,
                    map_object.transform.position.x + " " +
                    map_object.transform.position.y + " " +  
                    map_object.transform.position.z + " " +
                    map_object.transform.eulerAngles.x + " " +
                    map_object.transform.eulerAngles.y + " " +
                    map_object.transform.eulerAngles.z + (map_object.GetColor() != Color.white ? " " + ColorUtility.ToHtmlStringRGB(map_object.GetColor()) : "")
                );

            }

            // Cells are keyed by "x,z" with the state name as value and "\t1" appended for a
            // leader spawn, such as "3,-2" with "P2B\t1"; UB cells are left out because a freshly
            // generated grid already holds them.
            JSONObject platforms_field = new JSONObject(JSONObject.Type.ARRAY);
            mapJson.AddField("platforms", platforms_field);

            foreach (EditorPlatform platform in platforms)
            {
                if (platform.platformState != PlatformState.UB) {
                    platforms_field.AddField( platform.transform.position.x + "," + platform.transform.position.z,
                        platform.platformState.ToString() + (platform.isLeaderSpawn ? "\t1" : ""));
                    
                    // Records, per player base state, whether any cell exists and whether one of
                    // them is that player's leader spawn.
                    if (platform.platformState == PlatformState.P1B)
                    {
                        hasFirstPlayer = true;
                        if (platform.isLeaderSpawn)
                        {
                            hasFirstLeader = true;
                        }
                    }
                    else if (platform.platformState == PlatformState.P2B)
                    {
                        hasSecondPlayer = true;
                        if (platform.isLeaderSpawn)
                        {
                            hasSecondLeader = true;
                        }
                    }
                    else if (platform.platformState == PlatformState.P3B)
                    {
                        hasThirdPlayer = true;
                        if (platform.isLeaderSpawn)
                        {
                            hasThirdLeader = true;
                        }
                    }
                    else if (platform.platformState == PlatformState.P4B)
                    {
                        hasFourthPlayer = true;
                        if (platform.isLeaderSpawn)
                        {
                            hasFourthLeader = true;
                        }
                    }
                }
            }

            // Every player owning cells needs a start point; players are checked 1 to 4 and only
            // the first one missing is reported.
            if (hasFirstPlayer && !hasFirstLeader)
            {
                showError("Please set a start point for player 1.");
                return null;
            }
            if (hasSecondPlayer && !hasSecondLeader)
            {
                showError("Please set a start point for player 2.");
                return null;
            }
            if (hasThirdPlayer && !hasThirdLeader)
            {
                showError("Please set a start point for player 3.");
                return null;
            }
            if (hasFourthPlayer && !hasFourthLeader)
            {
                showError("Please set a start point for player 4.");
                return null;
            }

            int playercount = 0;
            if (hasFirstPlayer)
            {
                playercount++;
            }

            if (hasSecondPlayer)
            {
                playercount++;
            }

            if (hasThirdPlayer)
            {
                playercount++;
            }

            if (hasFourthPlayer)
            {
                playercount++;
            }

            // At least two distinct players must own base cells. For example, P1B and P3B alone
            // count as two.
            if (playercount < 2)
            {
                showError("Please add at least 2 players.");
                return null;
            }

            // Terrain height and color textures are embedded as base64 PNG so the map stays a
            // single text file.
            mapJson.AddField("map", System.Convert.ToBase64String(detailedMap.heightmap.EncodeToPNG()));
            mapJson.AddField("color_map", System.Convert.ToBase64String(detailedMap.colormap.EncodeToPNG()));



            if (!Directory.Exists(map_dir))
            {
                Directory.CreateDirectory(map_dir);
            }

            // Pretty-printed JSON, named after the editable map name field rather than the name
            // the map was loaded under.
            content = mapJson.Print(true);
            filename = map_dir + "/" + editMapNameField.text + ".map";

        } else if (mapEditorMode == MapEditorMode.CAMPAIGN) {
            
            // Copies the shown world out of the scene first, so the serialized campaign includes
            // edits made since the last world switch.
            SaveWorld();

            if (!Directory.Exists(campaign_dir))
            {
                Directory.CreateDirectory(campaign_dir);
            }


            // Collects each distinct non-empty map name referenced by a level in any world.
            List<string> usedMaps = new List<string>();
            foreach (CampaignData.CampaignWorld campaignWorld in campaignData.campaignWorlds)
            {
                foreach (CampaignData.CampaignPoint campaignPoint in campaignWorld.campaignPoints)
                {
                    if (campaignPoint.map.Length > 0 && !usedMaps.Contains(campaignPoint.map)) {
                        usedMaps.Add(campaignPoint.map);
                    }
                }
            }
            
            // Drops embedded maps no level refers to, walking backwards so RemoveAt does not shift
            // entries not yet visited.
            for (int i = campaignData.campaignMaps.Count - 1; i >= 0; i--) {
                if (!usedMaps.Contains(campaignData.campaignMaps[i].name)) {
                    campaignData.campaignMaps.RemoveAt(i);
                }
            }

            // Embedded copies are refreshed from map_dir when the file exists and otherwise kept
            // as stored; names not embedded yet are read from disk, so their file must exist.
            foreach (string usedMap in usedMaps) {
                bool already_exists = false;
                foreach (CampaignData.CampaignMap campaignMap in campaignData.campaignMaps) {
                    if (usedMaps.Contains(campaignMap.name) && campaignMap.name == usedMap) {
                        
                        if (File.Exists(map_dir + "/" + usedMap + ".map")) // it may be a default map
                        {
                            campaignMap.map = File.ReadAllText(map_dir + "/" + usedMap + ".map");
                        }

                        already_exists = true;
                        break;
                    }
                }
                if (!already_exists) {
                    campaignData.campaignMaps.Add(new CampaignData.CampaignMap(usedMap, File.ReadAllText(map_dir + "/" + usedMap + ".map")));
                }
            }
            

            // Campaign files are named after the campaign name field, and the header shows that
            // name so the success message matches.
            content = campaignData.GetJSON(true);
            filename = campaign_dir + "/" + editCampaignNameField.text + ".campaign";
            mapNameDisplay.text = editCampaignNameField.text;

        }

        // Returning here skips the overwrite check and the write, which is how startShareMap
        // obtains validated text.
        if (codeOnly)
        {
            return content;
        }


        // An existing file without forceSave shows the overwrite panel and returns null; calling
        // again with forceSave true deletes and rewrites the file.
        if (File.Exists(filename))
        {
            if (!forceSave)
            {
                showSavingPanel();
                return null;
            }
            else
            {
                File.Delete(filename);
            }
        }

        // Deleting the file this map or campaign was loaded from or last saved to (none for a new
        // or shared one) makes a rename act as a move. If the name is unchanged, the path equals
        // filename, and the file was already handled above.
        if (original_file_name != null && original_file_name.Length > 0 && File.Exists(original_file_name))
        {
            File.Delete(original_file_name);
        }

        original_file_name = filename;

        // Content is split on '\n' and written line by line, so line breaks on disk follow the
        // platform's newline.
        File.WriteAllLines(filename, content.Split('\n'));
        hasChangedSomething = false;
        showSuccess(mapNameDisplay.text + " has been saved!");

        hideSavingPanel();

        return content;
    }
    
    /// <summary>
    /// Loads a map from a file path, or from JSON text when is_code is true, then switches to the
    /// map tool. Runs as a coroutine and spawns one object per frame.
    /// </summary>
    public IEnumerator loadMap(string map, bool is_code = false)
    {
        mapEditorMode = MapEditorMode.MAP;
        string mapname = "No name loaded";
        string filename = "";
        original_file_name = "";
        if (!is_code)
        {
            // Strips the folder and 4-character extension for the create field: "maps/Arena.map"
            // becomes "Arena". Only file loads record original_file_name, so shared maps save as
            // new files.
            filename = map.Substring((map_dir + "/").Length);
            filename = filename.Substring(0, filename.Length - 4);
            original_file_name = map;
        }
        

        // Text that is not a JSON object is treated as the older line-based format handled in the
        // else branch.
        JSONObject mapJson = new JSONObject(is_code ? map : File.ReadAllText(map));

        string base64Image = "";

        if (mapJson.type == JSONObject.Type.OBJECT)
        {
            mapJson.GetField(out mapname, "name", mapname);
            // Width defaults to 21 while height and border keep their current values when the keys
            // are missing.
            mapJson.GetField(out width, "width", 21);
            mapJson.GetField(out height, "height", height);
            mapJson.GetField(out border, "border", border);

            string str = "";

            mapJson.GetField(out str, "max_energy", "1000");
            maxEnergy.text = str;

            mapJson.GetField(out str, "energy_per_round", "200");
            energyPerRound.text = str;

            
            mapJson.GetField(out str, "max_build_credits", "5");
            maxBuildCredits.text = str;

            mapJson.GetField(out str, "build_credtis_per_round", "5,4,3,2,1");
            buildCreditsPerRound.SetData( str.Split(','));

            mapJson.GetField(out str, "max_gem_credits", "10");
            // The stored gem value is parsed as an integer before going to the slider.
            maxSpawnGems.value = int.Parse(str);

            mapJson.GetField(out str, "cards_at_start", "6");
            cardStartAmount.text = str;

            mapJson.GetField(out str, "max_cards_in_hand", "8");
            maxCardsInHand.text = str;

            mapJson.GetField(out str, "draw_cards_per_round", "1");
            drawCardsPerRound.SetData(str.Split(','));

            mapJson.GetField(out skybox, "skybox", 1);
            setSkybox(skybox);

            // Must follow reading width and height so the grid gets the saved size; it also
            // destroys the objects and cells of the previous map.
            GenerateMap();

            JSONObject platforms_field = mapJson.GetField("platforms");
            foreach (string platform_key in platforms_field.keys)
            {
                string[] platform_coords = platform_key.Split(',');

                if (platform_coords.Length == 2)
                {

                    // Keys that do not split into exactly two comma parts are skipped; int.Parse
                    // throws on non-integer coordinates.
                    Vector2 platform_pos = new Vector2(int.Parse(platform_coords[0]), int.Parse(platform_coords[1]));

                    // The cell is rebuilt from "x,z\tSTATE[\t1]", the same line layout the older
                    // format stores, so FromString handles both.
                    platforms_field.GetField(out string platform_value, platform_key, "UB");


                    foreach (EditorPlatform platform in platforms)
                    {
                        if (platform.transform.position.x == platform_pos.x && platform.transform.position.z == platform_pos.y)
                        {
                            platform.FromString(platform_key + "\t" + platform_value);
                        }
                    }
                }
            }
            
            // Objects are read by position in the list, pairing each value with the key at the
            // same index.
            JSONObject object_array = mapJson.GetField("objects");
            if (object_array != null)
            {

                for (int i = 0; i < object_array.Count; i++)
                {
                    string value = object_array.list[i].str;
                    string key = object_array.keys[i];
                    // Both '.' and ',' become the current culture's decimal separator before
                    // parsing, so positions written under either convention parse here: "1.5"
                    // becomes "1,5" under a comma culture. Tokens are split on spaces, which keeps
                    // this from merging numbers.
                    string[] tokens = value.Replace(".", System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator).Replace(",", System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator).Split(' ');
                    Color color = Color.white;

                    // A seventh token is the optional hex color; the '#' saveMap omits is added
                    // back for the parser.
                    if (tokens.Length > 6)
                    {
                        ColorUtility.TryParseHtmlString("#" + tokens[6], out color);
                    }

                    StartCoroutine(MapObjects.current.SpawnObject(key, new Vector3(float.Parse(tokens[0]), float.Parse(tokens[1]), float.Parse(tokens[2])),
                                                                        new Vector3(float.Parse(tokens[3]), float.Parse(tokens[4]), float.Parse(tokens[5])),
                                                                        color));
                    // Waits a frame after starting each spawn, spreading object creation over
                    // frames.
                    yield return new WaitForEndOfFrame();
                }
            }


            mapJson.GetField(out base64Image, "map", "");
            if (base64Image.Length > 0)
            {
                // A 1×1 texture is created and LoadImage resizes it to the PNG's real size;
                // without saved data the texture stays 1×1.
                detailedMap.heightmap = new Texture2D(1, 1);
                detailedMap.heightmap.LoadImage(System.Convert.FromBase64String(base64Image));
                detailedMap.heightmap.Apply();
            }
            else
            {
                detailedMap.heightmap = new Texture2D(1, 1);
            }

            mapJson.GetField(out base64Image, "color_map", "");
            if (base64Image.Length > 0)
            {
                detailedMap.colormap = new Texture2D(1, 1);
                detailedMap.colormap.LoadImage(System.Convert.FromBase64String(base64Image));
                detailedMap.colormap.Apply();
            }
            else
            {
                detailedMap.colormap = new Texture2D(1, 1);
            }
        } else {

            // The older format has no header, so the grid uses a fixed 21 by 21 with border 10,
            // and each line with a tab is one cell: "x,z\tSTATE...".
            width = 21;
            height = 21;
            border = 10;

            GenerateMap();

            string[] rows = File.ReadAllLines(map);
            foreach (string row in rows)
            {

                string[] data = row.Split('\t');
                if (data.Length > 1)
                {

                    data = data[0].Split(',');

                    Vector2 pos = new Vector2(int.Parse(data[0]), int.Parse(data[1]));


                    foreach (EditorPlatform platform in platforms)
                    {
                        if (platform.transform.position.x == pos.x && platform.transform.position.z == pos.y)
                        {
                            platform.FromString(row);
                        }
                    }
                }
            }

            // The older format has no name field, so the name comes from the file name with its
            // 4-character extension removed.
            mapname = map.Substring((map_dir + "/").Length);
            mapname = mapname.Substring(0, mapname.Length - 4);

            detailedMap.heightmap = new Texture2D(1, 1);
            detailedMap.colormap = new Texture2D(1, 1);
        }

        yield return new WaitForEndOfFrame();

        // Shared maps have no file name, so the stored map name fills the create field.
        if (is_code)
        {
            mapNameField.text = mapname;
        } else {
            mapNameField.text = filename;
        }
        
        mapNameDisplay.text = mapname;
        editMapNameField.text = mapname;
        // After loading, only the edit field can rename the map; the create field is locked until
        // showCreatePanel unlocks it.
        editMapNameField.interactable = true;
        mapNameField.interactable = false;
        hasChangedSomething = false;
        viewOnly = false;
        borderPreview.gameObject.SetActive(false);
        
        // Terrain is built after the textures are assigned, since makeTerrain sizes it from width
        // plus border and GenerateTerrain works from detailedMap's maps.
        UpdateSettingsPanel();
        hideLoadingPanel();
        makeTerrain();
        
        useMapTool();
    }

    /// <summary>
    /// Error and success texts are exclusive: showing one clears the other, and an empty message
    /// clears both visible messages.
    /// </summary>
    public void showError(string msg)
    {
        successText.text = "";
        errorText.text = msg;
    }

    public void showSuccess(string msg)
    {
        successText.text = msg;
        errorText.text = "";
    }

    /// <summary>
    /// Rebuilds both file lists from disk each time it opens, creating the folders first so
    /// GetFiles finds an existing directory.
    /// </summary>
    public void showLoadingPanel()
    {
        hideAllPanels();

        if (!Directory.Exists(map_dir))
        {
            Directory.CreateDirectory(map_dir);
        }

        if (!Directory.Exists(campaign_dir))
        {
            Directory.CreateDirectory(campaign_dir);
        }
        loadingPanel.gameObject.SetActive(true);

        
        foreach (Transform map_entry in mapEntryList)
        {
            Destroy(map_entry.gameObject);
        }

        foreach (Transform campaign_entry in campaignEntryList)
        {
            Destroy(campaign_entry.gameObject);
        }

        {
            string[] mapFiles = Directory.GetFiles(map_dir, "*.map", SearchOption.TopDirectoryOnly);
            foreach (string file in mapFiles)
            {

                string mapname = file.Substring((map_dir + "/").Length);
                mapname = mapname.Substring(0, mapname.Length - 4);

                GameObject mapEntry = Instantiate(mapEntryToLoad, mapEntryList);
                mapEntry.GetComponentInChildren<Text>().text = mapname;

                // Button 0 of each entry loads and button 1 deletes, following the prefab's child
                // order. Each iteration has its own file variable, so each closure keeps its own
                // path.
                mapEntry.GetComponentsInChildren<Button>()[0].onClick.AddListener(delegate
                {
                    StartCoroutine(loadMap(file));
                });

                mapEntry.GetComponentsInChildren<Button>()[1].onClick.AddListener(delegate
                {
                    showDeleteConfirmDialog(file);
                });
                StartCoroutine(mapEntry.GetComponent<MapEntry>().LoadMapPreview_IE(file));
            }

            string[] campaignFiles = Directory.GetFiles(campaign_dir, "*.campaign", SearchOption.TopDirectoryOnly);
            foreach (string file in campaignFiles) {
                
                string campaign_name = file.Substring((campaign_dir + "/").Length);
                // Removes the 9-character ".campaign" extension, so "campaign/Tour.campaign" lists
                // as "Tour".
                campaign_name = campaign_name.Substring(0, campaign_name.Length - 9);

                GameObject campaignEntry = Instantiate(campaignEntryToLoad, campaignEntryList);
                campaignEntry.GetComponentInChildren<Text>().text = campaign_name;

                campaignEntry.GetComponentsInChildren<Button>()[0].onClick.AddListener(delegate
                {
                    loadCampaign(file);
                });

                campaignEntry.GetComponentsInChildren<Button>()[1].onClick.AddListener(delegate
                {
                    showDeleteConfirmDialog(file);
                });

                StartCoroutine(campaignEntry.GetComponent<CampaignEntry>().LoadCampaignPreview_IE(file));
            }
        }
    }

    public void hideDeleteConfirmDialog()
    {
        deletePanel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Stores the path for ConfirmDelete and shows the file name without its extension inside the
    /// translated confirmation text through string.Format.
    /// </summary>
    public void showDeleteConfirmDialog(string file)
    {
        hideAllPanels();
        file_to_delete = file;
        deletePanel.gameObject.SetActive(true);

        string file_name = Path.GetFileName(file_to_delete);
        if (file_name.EndsWith(".map"))
        {
            file_name = file_name.Substring(0, file_name.Length - 4);
        }
        else if (file_name.EndsWith(".campaign"))
        {
            file_name = file_name.Substring(0, file_name.Length - 9);
        }

        deletePanel.GetComponentInChildren<Text>().text = string.Format(Translator.getTranslation("canvas.deletepanel.text"), file_name);
    }

    /// <summary>
    /// Deletes the file chosen in showDeleteConfirmDialog; the loading lists are rebuilt only the
    /// next time showLoadingPanel runs.
    /// </summary>
    public void ConfirmDelete()
    {
        File.Delete(file_to_delete);
        hideDeleteConfirmDialog();
    }

    public void hideLoadingPanel()
    {
        loadingPanel.gameObject.SetActive(false);
    }

    public void showSavingPanel()
    {
        hideAllPanels();

        savingPanel.gameObject.SetActive(true);
    }

    public void hideSavingPanel()
    {
        savingPanel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Starts an empty map on the grid already built from the create panel: every cell becomes UB
    /// without leader flag and every object is removed. Name comes from the create field, and no
    /// file is linked until the first save.
    /// </summary>
    public void makeNewMap()
    {
        mapEditorMode = MapEditorMode.MAP;
        original_file_name = "";
        foreach (EditorPlatform platform in platforms)
        {
            platform.platformState = PlatformState.UB;
            platform.isLeaderSpawn = false;
            platform.UpdateBlock();
        }

        foreach (Transform map_object in mapObjectParent)
        {
            GameObject.Destroy(map_object.gameObject);
        }

        viewOnly = false;

        hideAllPanels();
        mapNameDisplay.text = mapNameField.text;
        editMapNameField.text = mapNameField.text;

        UpdateSettingsPanel();
        makeTerrain();

        useMapTool();
        
    }

    public void showNewConfirmDialog()
    {
        hideAllPanels();
        newOverridePanel.gameObject.SetActive(true);
    }

    public void hideNewConfirmDialog()
    {
        newOverridePanel.gameObject.SetActive(false);
    }

    public void showLoadConfirmDialog()
    {
        hideAllPanels();
        overrideWithLoadPanel.gameObject.SetActive(true);
    }

    public void hideLoadConfirmDialog()
    {
        overrideWithLoadPanel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Opens the size and name panel for a new map; with unsaved changes and force false it shows
    /// the discard confirmation and stops. Grid preview is rebuilt from the sliders' current
    /// values.
    /// </summary>
    public void showCreatePanel(bool force = false)
    {
        hideAllPanels();


        if (hasChangedSomething)
        {
            if (!force)
            {
                showNewConfirmDialog();
                return;
            }
            hideNewConfirmDialog();
        }
        
        mapNameDisplay.text = "";
        mapNameField.interactable = true;

        viewOnly = true;
        detailedMap.gameObject.SetActive(false);
        mapNameField.text = "Unnamed";
        createPanel.gameObject.SetActive(true);

        updatedCreateMapValues();
    }

    /// <summary>
    /// Zeroing the size makes GenerateMap leave an empty grid and hide the border preview.
    /// </summary>
    public void hideCreatePanel()
    {
        createPanel.gameObject.SetActive(false);
        width = 0;
        height = 0;
        GenerateMap();
    }

    /// <summary>
    /// Terrain covers grid plus border on each axis: width 21 with border 10 gives 31 units.
    /// </summary>
    public void makeTerrain()
    {
        detailedMap.width = width + border;
        detailedMap.length = height + border;

        detailedMap.gameObject.SetActive(true);
        detailedMap.GenerateTerrain();

        borderPreview.gameObject.SetActive(false);
        pausePanel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Closes six panels; the pause, load-override and campaign panels keep their current state.
    /// </summary>
    public void hideAllPanels()
    {
        loadingPanel.gameObject.SetActive(false);
        savingPanel.gameObject.SetActive(false);
        newOverridePanel.gameObject.SetActive(false);
        createPanel.gameObject.SetActive(false);
        sharePanel.gameObject.SetActive(false);
        deletePanel.gameObject.SetActive(false);
    }

    public void goToMainMenu()
    {
        CustomSceneManager.LoadScene("menu", true, true);
    }

    public void togglePausePanel()
    {
        pausePanel.gameObject.SetActive(!pausePanel.gameObject.activeSelf);
    }

    /// <summary>
    /// Fades every map object to 30% alpha and disables its collider so raycasts reach the cells
    /// beneath, shows empty cells again, and enables painting through viewOnly false.
    /// </summary>
    public void useMapTool()
    {
        hideToolPanels();
        mapTool.gameObject.SetActive(true);
        mapToolPanel.gameObject.SetActive(true);

        foreach (MapObject map_object in GameObject.FindObjectsOfType<MapObject>())
        {
            map_object.GetComponent<BoxCollider>().enabled = false;
            foreach( Material material in map_object.GetComponent<MeshRenderer>().materials ) {
                material.color = new Color(material.color.r, material.color.g, material.color.b, 0.3f);
                StandardShaderUtils.ChangeRenderMode(material, StandardShaderUtils.BlendMode.Fade);
            }
        }

        // Empty cells hidden by the terrain tool are reactivated here so they can be painted.
        foreach (EditorPlatform platform in platforms)
        {
            platform.GetComponent<BoxCollider>().enabled = true;
            if (platform.platformState == PlatformState.UB)
            {
                platform.gameObject.SetActive(true);
            }
        }

        detailedMap.enabled = false;
        detailedMap.RemoveMarker();
        previousButton.GetComponent<BoxCollider>().enabled = false;
        nextButton.GetComponent<BoxCollider>().enabled = false;

        viewOnly = false;
        borderPreview.gameObject.SetActive(false);
    }

    /// <summary>
    /// Hides empty cells and turns off cell colliders so terrain brushing hits the terrain;
    /// viewOnly stops Update from painting meanwhile.
    /// </summary>
    public void useTerrainTool()
    {
        hideToolPanels();
        terrainTool.gameObject.SetActive(true);
        terrainToolPanel.gameObject.SetActive(true);

        foreach (EditorPlatform platform in platforms)
        {
            platform.GetComponent<BoxCollider>().enabled = false;
            if (platform.platformState == PlatformState.UB)
            {
                platform.gameObject.SetActive(false);
            }
        }

        viewOnly = true;
        detailedMap.enabled = true;
        UpdateMapColorToggle();
        previousButton.GetComponent<BoxCollider>().enabled = false;
        nextButton.GetComponent<BoxCollider>().enabled = false;

        borderPreview.gameObject.SetActive(true);
    }

    /// <summary>
    /// Makes objects opaque and clickable again; cells keep colliders on, and viewOnly stops
    /// painting while objects are edited.
    /// </summary>
    public void useObjectTool()
    {
        hideToolPanels();
        objectTool.gameObject.SetActive(true);
        objectToolPanel.gameObject.SetActive(true);

        foreach (MapObject map_object in GameObject.FindObjectsOfType<MapObject>())
        {
            map_object.GetComponent<BoxCollider>().enabled = true;
            foreach (Material material in map_object.GetComponent<MeshRenderer>().materials)
            {
                material.color = new Color(material.color.r, material.color.g, material.color.b, 1f);
                StandardShaderUtils.ChangeRenderMode(material, StandardShaderUtils.BlendMode.Opaque);
            }
        }

        foreach (EditorPlatform platform in platforms)
        {
            if (platform.gameObject != null)
            {
                platform.GetComponent<BoxCollider>().enabled = true;
            }
        }

        detailedMap.enabled = false;
        detailedMap.RemoveMarker();
        previousButton.GetComponent<BoxCollider>().enabled = false;
        nextButton.GetComponent<BoxCollider>().enabled = false;

        viewOnly = true;
        borderPreview.gameObject.SetActive( mapEditorMode == MapEditorMode.CAMPAIGN );
    }

    /// <summary>
    /// Finishes editing of any selected object before hiding every tool and panel, so no object
    /// stays in edit mode once its tool is hidden.
    /// </summary>
    private void hideToolPanels()
    {
        if (MapObject.current_selected != null) {
            MapObject.current_selected.EndEditing();
        }

        terrainTool.gameObject.SetActive(false);
        terrainToolPanel.gameObject.SetActive(false);

        mapTool.gameObject.SetActive(false);
        mapToolPanel.gameObject.SetActive(false);

        objectTool.gameObject.SetActive(false);
        objectToolPanel.gameObject.SetActive(false);

        campaignTool.gameObject.SetActive(false);
        campaignToolPanel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Pushes slider values to the terrain brush; maximum height is only editable while strength is
    /// non-zero.
    /// </summary>
    public void updateTool()
    {
        detailedMap.setToolSize((int)sliderToolSize.value);
        detailedMap.setToolStrength(sliderToolStrength.value);
        detailedMap.setMaxHeight((int)sliderMaxHeight.value);
        sliderMaxHeight.interactable = !(sliderToolStrength.value == 0);
    }

    public void setMaxHeightSlider(int maxHeight)
    {
        sliderMaxHeight.value = maxHeight;
    }

    public void showSharePanel()
    {
        hideAllPanels();
        shareConfirm.gameObject.SetActive(true);
        shareCompleted.gameObject.SetActive(false);
        shareInProgress.gameObject.SetActive(false);
        sharePanel.gameObject.SetActive(true);
    }

    /// <summary>
    /// Validates and serializes through saveMap without writing a file; a null result means an
    /// error is already shown, so the panel closes.
    /// </summary>
    public void startShareMap()
    {
        string map = saveMap(false, true);
        if (map == null) // error in validation
        {
            
            hideSharePanel();
            return;
        }

        StartCoroutine(shareMap(map));
    }

    /// <summary>
    /// Posts the map text and shows the returned code. A response starting with "done" has its
    /// first 5 characters dropped and is upper-cased; other responses are shown as they are. On a
    /// network or HTTP error the error is only logged, and the completed view still appears.
    /// </summary>
    public IEnumerator shareMap(string map_str)
    {
        shareConfirm.gameObject.SetActive(false);
        shareInProgress.gameObject.SetActive(true);

        //save map on server
        WWWForm postData = new WWWForm();
        postData.AddField("map_code", map_str);

        // The share endpoint is built from the network controller's server URL with the user's
        // authentication id as a query parameter.
        UnityWebRequest www = UnityWebRequest.Post(NetworkController.current.serverListUrl + "sharemap.php?userid=" + Userdata.current.GetAuthenticationId(), postData);
        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
        {
            Debug.Log(www.error);
        }
        else
        {
            if (www.downloadHandler.text.StartsWith("done")) {
                shareCompleted.GetComponentInChildren<InputField>(true).text = www.downloadHandler.text.Substring(5).ToUpper();
            } else {
                shareCompleted.GetComponentInChildren<InputField>(true).text = www.downloadHandler.text;
            }
            
        }
        www.Dispose();

        shareInProgress.gameObject.SetActive(false);
        shareCompleted.gameObject.SetActive(true);
    }

    public void loadFromShareCode()
    {
        StartCoroutine(loadFromShareCode_Async());
    }

    /// <summary>
    /// Fetches a map by share code; on a "done" response the text after its first 5 characters is
    /// loaded as JSON, otherwise the response replaces the typed code.
    /// </summary>
    public IEnumerator loadFromShareCode_Async()
    {
        UnityWebRequest www = UnityWebRequest.Get(NetworkController.current.serverListUrl + "sharemap.php?share_code=" + shareCode.text);
        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
        {
            Debug.Log(www.error);
        }
        else
        {

            if (www.downloadHandler.text.StartsWith("done")) {
                StartCoroutine(loadMap(www.downloadHandler.text.Substring(5), true));
                shareCode.text = "";
            } else {
                shareCode.text = www.downloadHandler.text;
            }
            
        }
        www.Dispose();
    }

    public void hideSharePanel()
    {
        sharePanel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Updates the stored index, the highlighted button and the camera's skybox; the index must be
    /// valid for MapObjects.current.skyboxes.
    /// </summary>
    public void setSkybox( int index )
    {
        skybox = index;
        skyboxHighlighter.HighlightButton(index);
        Camera.main.GetComponent<Skybox>().material = MapObjects.current.skyboxes[index];
    }

    public void enableTransform(Transform transform)
    {
        transform.gameObject.SetActive(true);
    }

    public void disableTransform(Transform transform)
    {
        transform.gameObject.SetActive(false);
    }

    /// <summary>
    /// Sliders run 0–255 and colors 0–1, so 128 becomes about 0.502; the result is also used by
    /// MapObjects for new objects.
    /// </summary>
    public void updateColor() {
        Color c = new Color(valueR.value / 255,valueG.value / 255,valueB.value / 255);
        displayColor.color = c;
        MapObjects.current.current_color = c;
    }

    /// <summary>
    /// Sets the sliders from an image's color, the inverse of the conversion above.
    /// </summary>
    public void updateColor(Image image) {
        valueR.value = image.color.r * 255;
        valueG.value = image.color.g * 255;
        valueB.value = image.color.b * 255;
    }

    /// <summary>
    /// Cycles map or campaign tool, then object tool, then terrain tool, then back to the mode's
    /// own tool; the ADD preview is hidden on every switch.
    /// </summary>
    public void SelectNextTool()
    {

        levelSelectionBuildPreview.gameObject.SetActive(false);

        if (mapTool.gameObject.activeSelf || campaignTool.gameObject.activeSelf)
        {
            useObjectTool();
        } else if (objectTool.gameObject.activeSelf)
        {
            useTerrainTool();
        }
        else if (terrainTool.gameObject.activeSelf)
        {
            if (mapEditorMode == MapEditorMode.CAMPAIGN)
            {
                useCampaignTool();
            }
            else
            {
                useMapTool();
            }
        }
    }

    public void showCreateCampaignPanel()
    {
        createCampaignPanel.gameObject.SetActive(true);
    }

    public void HideCreateCampaignPanel()
    {
        createCampaignPanel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Parameterless entry that builds a new campaign from the typed name.
    /// </summary>
    public void makeNewCampaign()
    {
        makeNewCampaign(null);
    }

    /// <summary>
    /// With null, creates a campaign named from campaignName holding one world; with data, shows
    /// that loaded campaign. Either way the map scene is cleared, the fixed campaign terrain is
    /// built, world 0 is loaded and the dropdowns are refilled.
    /// </summary>
    public void makeNewCampaign(CampaignData campaignData = null)
    {

        // An empty name with no data does nothing, leaving the create panel open.
        if (campaignName.text.Length == 0 && campaignData == null) {
            return;
        }

        if (campaignData == null)
        {
            campaignData = new CampaignData(campaignName.text);
            original_file_name = "";
            campaignData.campaignWorlds.Add(new CampaignData.CampaignWorld());
            campaignData.campaignWorlds[0].WorldName = "World";
        }

        foreach (MapObject map_object in mapObjectParent.GetComponentsInChildren<MapObject>()) {
            Destroy(map_object.gameObject);
        }

        foreach (Transform child in mapHolder)
        {
            Destroy(child.gameObject);
        }
        platforms.Clear();

        mapEditorMode = MapEditorMode.CAMPAIGN;
        width = singleplayer_width;
        height = singleplayer_height;
        border = 0;
        makeTerrain();
        HideCreateCampaignPanel();
        UpdateSettingsPanel();

        useTerrainTool();
        borderPreview.localScale = new Vector3((width / 10f + border / 10f), 0, (height / 10f + border / 10f));
        nextButton.gameObject.SetActive(true);
        previousButton.gameObject.SetActive(true);



        // The parameter shadows the field, so every use above refers to the parameter and only
        // from here does the field hold it.
        this.campaignData = campaignData;

        worldListEditor.Clear();

        foreach (CampaignData.CampaignWorld campaignWorld in campaignData.campaignWorlds)
        {
            worldListEditor.AddItemWithoutNotify(campaignWorld.WorldName);
        }

        currentCampaignWorldIndex = 0;

        // Needs CampaignImage to be set, as the sprite is cut from its full width and height.
        campaignPreviewImage.sprite = Sprite.Create(campaignData.CampaignImage, new Rect(0, 0, campaignData.CampaignImage.width, campaignData.CampaignImage.height), new Vector2(0.5f, 0.5f));
        editCampaignNameField.text = campaignData.CampaignName;
        mapNameDisplay.text = campaignData.CampaignName;
        LoadWorld();

        monsterSelect.options.Clear();
        monsterForDeck.options.Clear();
        monsterIdMapping.Clear();

        // Only hero and monster cards are offered; each key in monsterIdMapping is the option
        // count before adding, so keys run 0, 1, 2 and match option indexes.
        foreach (var id_card in CardManager.current.all_cards)
        {
            if (id_card.Value.cardType == CardType.HERO || id_card.Value.cardType == CardType.MONSTER )
            {
                monsterIdMapping.Add(monsterSelect.options.Count, id_card.Key);
                monsterSelect.options.Add(new Dropdown.OptionData(id_card.Value.CardName, id_card.Value.MonsterImage));
                monsterForDeck.options.Add(new Dropdown.OptionData(id_card.Value.CardName, id_card.Value.MonsterImage));
            }
        }

        monsterForDeck.RefreshShownValue();

        // Option 0 is the translated default and means no map, then maps on disk, then embedded
        // maps missing from disk so levels using them can still be selected.
        mapSelect.options.Clear();
        mapSelect.options.Add(new Dropdown.OptionData(Translator.getMiscTranslation("default")));
        foreach (string file in Directory.Exists(map_dir) ? Directory.GetFiles(map_dir, "*.map", SearchOption.TopDirectoryOnly) : new string[0])
        {
            string mapname = file.Substring((map_dir + "/").Length);
            mapname = mapname.Substring(0, mapname.Length - 4);
            mapSelect.options.Add(new Dropdown.OptionData(mapname));
        }

        foreach (CampaignData.CampaignMap campaignMap in campaignData.campaignMaps)
        {
            if (mapSelect.options.FindIndex((Dropdown.OptionData option) =>
            {
                return option.text == campaignMap.name;

            }) < 0) {
                mapSelect.options.Add(new Dropdown.OptionData(campaignMap.name));
            }
            
        }


    }

    /// <summary>
    /// Makes objects opaque, enables colliders on next and previous buttons so MOVE can pick them
    /// up, and shows the level preview only in ADD state.
    /// </summary>
    public void useCampaignTool()
    {
        hideToolPanels();
        campaignTool.gameObject.SetActive(true);
        campaignToolPanel.gameObject.SetActive(true);

        foreach (MapObject map_object in GameObject.FindObjectsOfType<MapObject>())
        {
            map_object.GetComponent<BoxCollider>().enabled = true;
            foreach (Material material in map_object.GetComponent<MeshRenderer>().materials)
            {
                material.color = new Color(material.color.r, material.color.g, material.color.b, 1f);
                StandardShaderUtils.ChangeRenderMode(material, StandardShaderUtils.BlendMode.Opaque);
            }
        }

        previousButton.GetComponent<BoxCollider>().enabled = true;
        nextButton.GetComponent<BoxCollider>().enabled = true;

        detailedMap.enabled = false;
        detailedMap.RemoveMarker();

        viewOnly = true;
        borderPreview.gameObject.SetActive(mapEditorMode == MapEditorMode.CAMPAIGN);

        levelSelectionBuildPreview.gameObject.SetActive(campaignBuildState == CampaignBuildState.ADD); 
    }

    /// <summary>
    /// Takes an int so UI events can pass the enum value; the preview is shown only for ADD.
    /// </summary>
    public void SetCampaignBuildState(int campaignBuildState)
    {
        this.campaignBuildState = (CampaignBuildState)campaignBuildState;

        levelSelectionBuildPreview.gameObject.SetActive(this.campaignBuildState == CampaignBuildState.ADD);

    }

    /// <summary>
    /// Fills the level editor from the selected button; a level of two dot-separated parts, such as
    /// "2.3", selects the options whose texts equal each part, and any other form selects option 0.
    /// FindIndex returns -1 when no option matches.
    /// </summary>
    public void ShowLevelEditor()
    {
        string[] splits = selectedPreviewButton.level.Split('.');
        if (splits.Length == 2)
        {

            worldBranchSelect.value = worldBranchSelect.options.FindIndex((Dropdown.OptionData option) =>
            {
                return option.text == splits[0];

            });

            branchLevelSelect.value = branchLevelSelect.options.FindIndex((Dropdown.OptionData option) =>
            {
                return option.text == splits[1];

            });

        }
        else
        {
            worldBranchSelect.value = 0;
            branchLevelSelect.value = 0;
        }

        worldBranchSelect.RefreshShownValue();
        branchLevelSelect.RefreshShownValue();

        intelligenceField.text = selectedPreviewButton.intelligence.ToString();

        if (selectedPreviewButton.mapname.Length > 0) {
            mapSelect.value = mapSelect.options.FindIndex((Dropdown.OptionData option) =>
            {
                return option.text == selectedPreviewButton.mapname;
            });
        } else {
            mapSelect.value = 0;
        }

        mapSelect.RefreshShownValue();
        
        // Reverse lookup of the button's card id; when no option matches, the dropdown keeps its
        // previous value.
        for (int i = 0; i < monsterSelect.options.Count; i++)
        {
            if (monsterIdMapping[i] == selectedPreviewButton.display_card)
            {
                monsterSelect.value = i;
                break;
            }
        }


        editLevelPanel.gameObject.SetActive(true);
        CloseDeckEditor();
    }

    public void CloseLevelEditor()
    {
        editLevelPanel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Writes the editor values back to the selected button. Option 0 of mapSelect stores an empty
    /// map name, and int.Parse throws on intelligence text that is not an integer, after the
    /// earlier fields are already written.
    /// </summary>
    public void SaveLevelEditor()
    {
        selectedPreviewButton.level = worldBranchSelect.options[worldBranchSelect.value].text + "." + branchLevelSelect.options[branchLevelSelect.value].text;
        selectedPreviewButton.display_card = monsterIdMapping[monsterSelect.value];

        if (mapSelect.value > 0) {
            selectedPreviewButton.mapname = mapSelect.options[mapSelect.value].text;
        } else {
            selectedPreviewButton.mapname = "";
        }
        
        selectedPreviewButton.intelligence = int.Parse(intelligenceField.text);
        selectedPreviewButton.DoUpdate();

        editLevelPanel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Copies the scene into the current world: texture references, next and previous positions,
    /// the list name, every level button and every map object. Must run before LoadWorld replaces
    /// the scene.
    /// </summary>
    public void SaveWorld()
    {
        
        campaignData.campaignWorlds[currentCampaignWorldIndex].colorMap = detailedMap.colormap;
        campaignData.campaignWorlds[currentCampaignWorldIndex].heightMap = detailedMap.heightmap;

        campaignData.campaignWorlds[currentCampaignWorldIndex].nextButtonPos = nextButton.position;
        campaignData.campaignWorlds[currentCampaignWorldIndex].previousButtonPos = previousButton.position;

        campaignData.campaignWorlds[currentCampaignWorldIndex].WorldName = worldListEditor.elements[currentCampaignWorldIndex];


        // Points are rebuilt from every level button in the scene, so buttons destroyed earlier in
        // the same frame could still be picked up.
        campaignData.campaignWorlds[currentCampaignWorldIndex].campaignPoints.Clear();
        foreach (PrevieLevelButton plb in FindObjectsOfType<PrevieLevelButton>())
        {
            campaignData.campaignWorlds[currentCampaignWorldIndex].campaignPoints.Add(new CampaignData.CampaignPoint(plb.transform.position, plb.level, plb.display_card, plb.intelligence, plb.mapname, plb.cards));
        }

        campaignData.campaignWorlds[currentCampaignWorldIndex].detailObjects.Clear();
        foreach (MapObject map_object in mapObjectParent.GetComponentsInChildren<MapObject>())
        {
            campaignData.campaignWorlds[currentCampaignWorldIndex].detailObjects.Add(new CampaignData.DetailObject(map_object.gameObject.name, map_object.transform.position, map_object.transform.eulerAngles, map_object.GetColor()));
        }
    }

    /// <summary>
    /// Replaces the scene with the current world's saved content: destroys level buttons and
    /// objects, assigns textures, regenerates terrain, recreates buttons and starts object spawns.
    /// </summary>
    public void LoadWorld()
    {
        foreach (PrevieLevelButton plb in FindObjectsOfType<PrevieLevelButton>())
        {
            Destroy(plb.gameObject);
        }

        foreach (MapObject map_object in mapObjectParent.GetComponentsInChildren<MapObject>())
        {
            Destroy(map_object.gameObject); 
        }


        detailedMap.colormap = campaignData.campaignWorlds[currentCampaignWorldIndex].colorMap;
        detailedMap.heightmap = campaignData.campaignWorlds[currentCampaignWorldIndex].heightMap;

        nextButton.position = campaignData.campaignWorlds[currentCampaignWorldIndex].nextButtonPos;
        previousButton.position = campaignData.campaignWorlds[currentCampaignWorldIndex].previousButtonPos;


        detailedMap.GenerateTerrain();

        foreach (CampaignData.CampaignPoint campaignPoint in campaignData.campaignWorlds[currentCampaignWorldIndex].campaignPoints)
        {
            GameObject new_preview_button = Instantiate(levelSelectionButton, levelButtonsParent);
            new_preview_button.transform.position = campaignPoint.position;
            PrevieLevelButton plb = new_preview_button.GetComponent<PrevieLevelButton>();
            plb.level = campaignPoint.level;
            plb.display_card = campaignPoint.monster;
            plb.mapname = campaignPoint.map;
            plb.intelligence = campaignPoint.intelligence;
            plb.cards = campaignPoint.deck;
            plb.DoUpdate();
        }


        {
            foreach (CampaignData.DetailObject detailObject in campaignData.campaignWorlds[currentCampaignWorldIndex].detailObjects)
            {
                StartCoroutine(MapObjects.current.SpawnObject(detailObject.objectName, detailObject.position, detailObject.rotation, detailObject.color));
            }
        }

        // Sets the field without firing its events.
        editWorldNameField.SetTextWithoutNotify(worldListEditor.elements[currentCampaignWorldIndex]);
    }

    /// <summary>
    /// Saves the shown world before changing the index, since LoadWorld discards the scene;
    /// selecting the shown world does nothing.
    /// </summary>
    public void SwitchToWorld(int index)
    {
        if (currentCampaignWorldIndex == index) return;

        SaveWorld();
        currentCampaignWorldIndex = index;
        LoadWorld();
    }

    /// <summary>
    /// Pads campaignWorlds with empty worlds until it matches the list editor, then shows the last
    /// one: with 2 worlds and a list of 3, one is added and world 2 is shown.
    /// </summary>
    public void AddWorld()
    {
        for (int i = campaignData.campaignWorlds.Count; i < worldListEditor.Count; i++) {
            campaignData.campaignWorlds.Add(new CampaignData.CampaignWorld());
        }

        SwitchToWorld(worldListEditor.Count - 1);
    }

    /// <summary>
    /// Removes a world while keeping the index on a valid world. Unsaved edits of the deleted world
    /// are dropped; showing world 2 of 3 and deleting it loads world 1 first.
    /// </summary>
    public void DeleteWorld(int index)
    {

        if (currentCampaignWorldIndex == index && currentCampaignWorldIndex > 0)
        {
            currentCampaignWorldIndex--;
            LoadWorld();
        }


        // Indices after the removed world shift down, so currentCampaignWorldIndex follows them;
        // world 0 deleted while shown is replaced by the world that moves into its place.
        campaignData.campaignWorlds.RemoveAt(index);
        if (currentCampaignWorldIndex > index) currentCampaignWorldIndex--;
        else if (currentCampaignWorldIndex == index) LoadWorld();
    }

    /// <summary>
    /// Loads a campaign from a path, or from JSON text when is_code is true; only file loads record
    /// original_file_name.
    /// </summary>
    public void loadCampaign(string campaign, bool is_code = false)
    {
        original_file_name = "";
        if (!is_code)
        {
            original_file_name = campaign;
        }

        campaignData = CampaignData.FromJSON(is_code ? campaign : File.ReadAllText(campaign));

        makeNewCampaign(campaignData);

        hideLoadingPanel();

    }
    
    public void ShowDeckEditor()
    {
        levelDeckEditorPanel.gameObject.SetActive(true);
        UpdateLevelCards();
        
    }

    public void CloseDeckEditor()
    {
        levelDeckEditorPanel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Rebuilds the deck list from the button's card string, entries like "12x3,7x1" as card id and
    /// amount; parts not splitting into two on 'x' are skipped, and each id must exist in
    /// all_cards.
    /// </summary>
    public void UpdateLevelCards()
    {
        foreach (Transform level_card_entry in levelDeckEditorCardPanel)
        {
            Destroy(level_card_entry.gameObject);
        }

        foreach (string card_string in selectedPreviewButton.cards.Split(','))
        {
            string[] amountSplits = card_string.Split('x');
            if (amountSplits.Length == 2)
            {
                GameObject new_level_entry = Instantiate(levelCardEntry, levelDeckEditorCardPanel);
                Card card = CardManager.current.all_cards[int.Parse(amountSplits[0])];

                new_level_entry.GetComponentInChildren<Text>().text = card.CardName + " x " + amountSplits[1];
                new_level_entry.GetComponentsInChildren<Image>()[1].sprite = card.MonsterImage;
                // Each iteration has its own amountSplits, so each remove button removes its own
                // card.
                new_level_entry.GetComponentInChildren<Button>().onClick.AddListener(delegate
                {
                    RemoveCardFromLevel(int.Parse(amountSplits[0]));
                });
            }
        }

    }

    /// <summary>
    /// Appends the chosen card with the typed amount, or does nothing if the card is already
    /// listed: "12x3" plus card 7 amount 2 gives "12x3,7x2". Matching on id plus 'x' keeps card 2
    /// from matching "12x3".
    /// </summary>
    public void AddCardToLevel()
    {
        int cardId = monsterIdMapping[monsterForDeck.value];
        foreach ( string card_entry in selectedPreviewButton.cards.Split(','))
        {
            if (card_entry.StartsWith(cardId + "x"))
            {
                return;
            }
        }

        string card_string = "";

        if (selectedPreviewButton.cards.Length > 0)
        {
            card_string += ",";
        }

        card_string += cardId + "x" + int.Parse(monsterForDeckAmount.text);

        selectedPreviewButton.cards += card_string;
        UpdateLevelCards();
    }

    /// <summary>
    /// Removes the entry for the given id: from "12x3,7x2,5x1" removing 7 matches ",7x2," and
    /// leaves "12x3,5x1".
    /// </summary>
    public void RemoveCardFromLevel( int id ) {
        foreach (string card_entry in selectedPreviewButton.cards.Split(','))
        {
            if (card_entry.StartsWith(id + "x"))
            {
                // The more specific patterns are tried first, so one comma goes with the entry
                // and the list stays well formed.
                selectedPreviewButton.cards = selectedPreviewButton.cards.Replace("," + card_entry + ",",",").Replace("," + card_entry,"").Replace(card_entry + ",","").Replace(card_entry, "");
                UpdateLevelCards();
                break;
            }
        }
    }

    /// <summary>
    /// Lets the user pick a jpg or png; the first chosen file becomes the campaign image and
    /// preview, with LoadImage resizing the 1×1 texture.
    /// </summary>
    public void ShowCampaignImageDialog()
    {
        FileBrowser.SetFilters(false, new FileBrowser.Filter("", ".jpg", ".png"));

        FileBrowser.ShowLoadDialog((string[] paths) => {
            Texture2D texture = new Texture2D(1,1);
            texture.LoadImage(File.ReadAllBytes(paths[0]));
            campaignData.CampaignImage = texture;
            campaignPreviewImage.sprite = Sprite.Create(campaignData.CampaignImage, new Rect(0, 0, campaignData.CampaignImage.width, campaignData.CampaignImage.height), new Vector2(0.5f, 0.5f));
        },
        null,
        FileBrowser.PickMode.Files, false, null, null, Translator.getTranslation("load_campaign_image"), Translator.getTranslation("select"));
    }

    /// <summary>
    /// Converts the 0–255 sliders to a color and hands it to the terrain as its forced color.
    /// </summary>
    public void UpdateMapColor() {
        mapColor.color = new Color(mapColorR.value / 255, mapColorG.value / 255, mapColorB.value / 255);
        detailedMap.forcedColor = mapColor.color;
    }

    /// <summary>
    /// With the toggle off, the terrain uses the forced color and the color controls become
    /// interactable; with it on, both are disabled.
    /// </summary>
    public void UpdateMapColorToggle()
    {
        
        if (mapColor.GetComponentInParent<CollapseBox>() != null)
        {
            mapColor.GetComponentInParent<CollapseBox>().interactable = !mapColorToggle.isOn;
        }

        detailedMap.useForcedColor = !mapColorToggle.isOn;

    }

    /// <summary>
    /// Shows settings and save buttons and collapses every settings box, then shows the map boxes
    /// only in MAP mode and the campaign and world boxes only in CAMPAIGN mode.
    /// </summary>
    public void UpdateSettingsPanel()
    {
        mapSettingsButton.gameObject.SetActive(true);
        SaveButton.gameObject.SetActive(true);

        MapSettingsBox.SetCollapsed(true);
        EnergySettingsBox.SetCollapsed(true);
        BuildSettingsBox.SetCollapsed(true);
        CardSettingsBox.SetCollapsed(true);
        EnvironmentSettingsBox.SetCollapsed(true);
        CapaignSettingsBox.SetCollapsed(true);
        WorldsSettingsBox.SetCollapsed(true);

        MapSettingsBox.gameObject.SetActive(mapEditorMode == MapEditorMode.MAP);
        EnergySettingsBox.gameObject.SetActive(mapEditorMode == MapEditorMode.MAP);
        BuildSettingsBox.gameObject.SetActive(mapEditorMode == MapEditorMode.MAP);
        CardSettingsBox.gameObject.SetActive(mapEditorMode == MapEditorMode.MAP);
        EnvironmentSettingsBox.gameObject.SetActive(mapEditorMode == MapEditorMode.MAP);

        CapaignSettingsBox.gameObject.SetActive(mapEditorMode == MapEditorMode.CAMPAIGN);
        WorldsSettingsBox.gameObject.SetActive(mapEditorMode == MapEditorMode.CAMPAIGN);
    }
}
