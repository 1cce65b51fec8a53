// Stand-in for the engine's Game scene file (lobby and match): the objects, prefabs and inspector values its code looks up.
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Kit;

public static class GameScene
{
    public static void Build()
    {
        var camera = Obj<Camera>("Main Camera");
        camera.tag = "MainCamera";
        camera.transform.position = new Vector3(0, 10, 0);
        camera.transform.eulerAngles = new Vector3(90, 0, 0);
        camera.gameObject.AddComponent<CameraController>();

        var game = Obj<ClientController>("Game").gameObject;
        var objects = game.AddComponent<Objects>();
        var mapController = game.AddComponent<MapController>();
        var map = Obj<MapManager>("Map");
        map.team_colors = new[] { new Color(0.9f, 0.2f, 0.2f), new Color(0.2f, 0.4f, 0.9f), new Color(0.2f, 0.8f, 0.3f), new Color(0.9f, 0.8f, 0.2f) };
        map.dirtMaterial = Material("dirt", new Color(0.55f, 0.4f, 0.25f));
        map.wireMaterial = Material("wire", Color.white);
        var platform = Prefab<Platform>("Platform");
        platform.gameObject.AddComponent<MeshRenderer>().sharedMaterial = map.dirtMaterial;
        platform.gameObject.AddComponent<BoxCollider>();
        Obj<SpriteRenderer>("Flag", platform.transform);
        map.platformPrefab = platform.gameObject;
        mapController.summonPlate = Prefab("SummonPlate");
        mapController.moveableMarker = Prefab<UnitSelectionMarker>("Moveable").gameObject;

        var cards = Obj<CardManager>("CardManager");
        cards.attackEffects = EffectPrefabs.Make();
        Pieces(objects);

        var canvas = Obj<CanvasScaler>("Canvas");
        var menu = canvas.gameObject.AddComponent<GameMenuController>();
        canvas.gameObject.AddComponent<ChatController>();

        menu.title_display = Text("Title", canvas.transform).gameObject.AddComponent<AnimatedText>();
        menu.subtitle_display = Text("Subtitle", canvas.transform).gameObject.AddComponent<AnimatedText>();
        Lobby(canvas.transform, menu, objects);
        Chat(canvas.transform, menu, objects);

        menu.game_panel = Obj("Game", canvas.transform).transform;
        Match(menu.game_panel, menu, objects, cards);
        cards.cardObject = CardView("CardPreview");
        cards.cardObject.transform.SetParent(canvas.transform, false);
        cards.cardObject.gameObject.SetActive(false);
        Obj<AudioSource>("Sound Source");
        menu.end_panel = Obj("End", canvas.transform).transform;
        End(menu.end_panel, menu);
        Unlock(canvas.transform, menu);
        var bubble = Prefab("Bubble");
        Obj<TextMeshProUGUI>("Text", bubble.transform);
        menu.reactionBubblePrefab = bubble;

        var note = Obj<Notification>("Notification", canvas.transform);
        note.image = Image("Image", note.transform);
        note.text = Text("Text", note.transform);
        note.showPos = Obj("NotificationShown", canvas.transform).transform;
        note.showPos.localPosition = new Vector3(0, 300, 0);
        note.hidePos = Obj("NotificationHidden", canvas.transform).transform;
        note.hidePos.localPosition = note.transform.localPosition = new Vector3(0, 500, 0);
        var info = Obj<MonsterInfo>("MonsterInfo", canvas.transform);
        info.panel = info.gameObject.AddComponent<Image>();
        info.attack = Text("Attack", info.transform);
        info.defense = Text("Defense", info.transform);
        info.attack_range = Text("AttackRange", info.transform);
        info.movement_range = Text("MovementRange", info.transform);
        info.attack_angle_image = Image("AttackAngles", info.transform);
        info.movement_angle_image = Image("MovementAngles", info.transform);

        Button("Menu", canvas.transform, "Menu", menu, "togglePausePanel");
        menu.pause_panel = Obj("Pause", canvas.transform).transform;
        Button("Resume", menu.pause_panel, "Resume", menu, "togglePausePanel");
        Button("Settings", menu.pause_panel, "Settings", menu, "setSettingsPanel", true);
        Button("Leave", menu.pause_panel, "Leave game", menu, "DisconnectFromNetwork");
        menu.settings_panel = Obj("Settings", canvas.transform).transform;
        Button("Back", menu.settings_panel, "Back", menu, "setSettingsPanel", false);
    }

    static void Lobby(Transform canvas, GameMenuController menu, Objects objects)
    {
        var lobby = Obj("Lobby", canvas).transform;
        menu.lobby_panel = lobby;
        objects.userinfo_parent = Obj("Players", lobby).transform;
        objects.userinfo_object = PlayerRow();

        var deck = Obj("Deck", lobby).transform;
        menu.selectedDeckName = Text("SelectedDeck", deck, "No deck");
        Button("ChooseDeck", deck, "Choose deck", menu, "openDeckSelection");
        var mapSettings = Obj("MapSettings", lobby, false).transform;
        menu.mapSelection = Obj<Dropdown>("MapSelection", mapSettings);
        menu.selectedMapName = Text("SelectedMap", mapSettings, "Default");
        Button("ChooseMap", mapSettings, "Choose map", menu, "openMapSelection");
        var aiSettings = Obj("AiSettings", lobby, false).transform;
        menu.aiSelection = Dropdown("AiSelection", aiSettings);
        Button("AddAi", aiSettings, "Add AI", menu, "addAiButton");
        Button("KickAis", aiSettings, "Kick all AIs", menu, "kickAllAIs");

        menu.readyButton = Button("Ready", lobby, "Not ready", menu, "onRdyButton").gameObject;
        var start = Button("Start", lobby, "Start game", menu, "startGame");
        start.interactable = false;
        start.gameObject.SetActive(false);
        objects.start_button = start.transform;

        // The selection windows are the third ancestor of the map entries' parent and the fourth of the decks'.
        // The deck window starts open: a deck list fills it only while it is active.
        var deckWindow = Obj("DeckWindow", lobby).transform;
        Button("Close", deckWindow, "Close", menu, "closeDeckSelection");
        objects.deckEntry_parent = Obj("Decks", Obj("Viewport", Obj("Scroll", Obj("Panel", deckWindow).transform).transform).transform).transform;
        var deckEntry = Prefab<Image>("DeckEntry");
        deckEntry.gameObject.AddComponent<Button>();
        Text("Name", deckEntry.transform);
        Text("Cards", deckEntry.transform);
        Image("Hero", deckEntry.transform);
        objects.deckEntry_object = deckEntry.gameObject;

        var mapWindow = Obj("MapWindow", lobby, false).transform;
        Button("Close", mapWindow, "Close", menu, "closeMapSelection");
        objects.mapEntry_parent = Obj("Maps", Obj("Viewport", Obj("Scroll", mapWindow).transform).transform).transform;
        var mapEntry = Prefab<MapEntry>("MapEntry");
        mapEntry.gameObject.AddComponent<Button>();
        mapEntry.mapImage = Image("Preview", mapEntry.transform);
        mapEntry.mapTitle = Text("Title", mapEntry.transform);
        objects.mapEntry_object = mapEntry.gameObject;
    }

    static void Match(Transform panel, GameMenuController menu, Objects objects, CardManager cards)
    {
        var order = Obj("Order", panel).transform;
        menu.playerList = new Text[4];
        for (int i = 0; i < 4; i++)
            menu.playerList[i] = Text("Player" + (i + 1), order);

        // Index 0 of the panel's Images is its own; phase n's icon is index n.
        menu.phase_panel = Obj<Image>("Phases", panel).transform;
        foreach (var phase in new[] { "Draw", "Plan", "Attack", "Plan2", "End" })
            Image(phase, menu.phase_panel, Blank(phase.ToLower() + " phase"));
        Button("EndPlanning", menu.phase_panel, "End planning", menu, "RequestNextTurnIfPhase", (int)Phases.PLAN_PHASE_1);
        Button("EndAttack", menu.phase_panel, "End attack", menu, "RequestNextTurnIfPhase", (int)Phases.ATTACK_PHASE);
        Button("EndTurn", menu.phase_panel, "End turn", menu, "RequestNextTurnIfPhaseIsHigher", (int)Phases.PLAN_PHASE_2);

        menu.energyBar = Obj<LoadingBar>("Energy", panel);
        menu.energyBar.fill = Image("Fill", menu.energyBar.transform);
        menu.energyBar.text = Text("Text", menu.energyBar.transform);
        var credits = Obj("BuildCredits", panel).transform;
        menu.build_credits_text = Text("Text", credits);
        menu.build_credits_fill = Image("Fill", credits);
        menu.gemCredits = Obj<IconBar>("Gems", panel);
        menu.gemCredits.icon = Image("Gem", menu.gemCredits.transform);
        menu.gemCredits.icon.gameObject.SetActive(false);
        menu.gemCredits.lit = Blank("gem");
        menu.gemCredits.unlit = Blank("empty gem");

        cards.cardPanel = Obj("Hand", panel).transform;
        objects.card_object = CardView("Card").gameObject;
        Runtime.KeepAsTemplate(objects.card_object);
        menu.dropCardPanel = Obj("DropCard", panel, false).transform;
        menu.dropCardText = Text("Text", menu.dropCardPanel);
        menu.dropCardButton = Button("Drop", menu.dropCardPanel, "Drop selected card", menu, "dropCard");
        Obj<MiniMap>("MiniMap", panel);
    }

    // The unit, its crown, the dying unit and the effects on the board.
    static void Pieces(Objects objects)
    {
        var unit = Prefab<PlayerUnit>("Unit");
        var box = unit.gameObject.AddComponent<BoxCollider>();
        box.center = new Vector3(0, 0.5f, 0);
        box.size = new Vector3(0.8f, 1, 0.8f);
        Obj<SpriteRenderer>("Image", unit.transform).gameObject.AddComponent<AlwaysToCam>();
        var summon = Obj<SummonParticle>("Summon", unit.transform);
        summon.spawnEffect = new[] { Obj<ParticleSystem>("Sparks", summon.transform) };
        var circle = Obj<AngleCircle>("Markers", unit.transform);
        var target = Obj<TargetPointer>("Target", circle.transform, false);
        target.gameObject.AddComponent<Button>().onClick.AddPersistentListener(target, "OnClick");
        circle.marker = target.gameObject;
        objects.unitObject = unit.gameObject;

        var crown = Prefab<BossLife>("Crown");
        crown.gameObject.AddComponent<SpriteRenderer>().sprite = Blank("crown");
        crown.lifePoints = new SpriteRenderer[5];
        for (int i = 0; i < 5; i++)
            (crown.lifePoints[i] = Obj<SpriteRenderer>("Life", crown.transform)).sprite = Blank("life point");
        objects.crownObject = crown.gameObject;
        var dying = Prefab<DestroyAfter>("DyingUnit");
        dying.time_to_destroy = 1;
        Obj<SpriteRenderer>("Image", dying.transform);
        objects.dyingUnitObject = dying.gameObject;

        objects.cardEffect = Prefab("CardEffect");
        Obj<SpriteRenderer>("Image", objects.cardEffect.transform);
        Obj<TextMesh>("Rounds", objects.cardEffect.transform);
        var range = Prefab<RangeMarker>("Range");
        (range.markerBarrier = Obj<SpriteRenderer>("Barrier", range.transform).gameObject).GetComponent<SpriteRenderer>().sprite = Blank("barrier");
        objects.rangeEffect = range.gameObject;
        var number = Prefab<DamageNumber>("Number");
        number.text = number.gameObject.AddComponent<TextMesh>();
        objects.numberEffect = number.gameObject;
    }

    static void End(Transform end, GameMenuController menu)
    {
        Text("Result", end).gameObject.AddComponent<AnimatedText>();
        Text("Win", end, "Victory!");
        menu.received_coins_display = Text("Coins", Obj("CoinReward", end).transform);
        var pack = Obj("PackReward", end, false).transform;
        menu.received_pack_loading = Text("Loading", pack, "Loading pack...").transform;
        menu.received_pack_display = MenuScene.Pack(Obj("Pack", pack));
        menu.received_pack_text = Text("Text", pack);
        menu.expText = Text("Text", Obj("Exp", end, false).transform);

        menu.statsPanel = Obj<StatsPanel>("Stats", end, false);
        var stats = menu.statsPanel.transform;
        menu.statsPanel.monstersLost = Text("MonstersLost", stats);
        menu.statsPanel.monstersKilled = Text("MonstersKilled", stats);
        menu.statsPanel.cardsPlayed = Text("CardsPlayed", stats);
        menu.statsPanel.otherBossesDamaged = Text("OtherBossesDamaged", stats);
        menu.statsPanel.ownBossHealth = Text("OwnBossHealth", stats);
        menu.statsPanel.damageDealt = Text("DamageDealt", stats);
        menu.statsPanel.damageTaken = Text("DamageTaken", stats);
        Button("Close", stats, "Close", menu.statsPanel, "HidePanel");
        menu.statsButton = Button("ShowStats", end, "Statistics", menu.statsPanel, "ShowPanel");
        menu.statsButton.interactable = false;
    }

    // The unlock screen: a pack and a card lying face down until revealed.
    static void Unlock(Transform canvas, GameMenuController menu)
    {
        menu.unlockScreen = Obj("Unlock", canvas, false).transform;
        var sound = Obj<AudioSource>("RevealSound", menu.unlockScreen);
        menu.packUnlock = Obj<CardReveal>("PackReveal", menu.unlockScreen);
        MenuScene.Pack(Obj("Pack", menu.packUnlock.transform));
        menu.cardUnlock = Obj<CardReveal>("CardReveal", menu.unlockScreen);
        MenuScene.Card(Obj("Card", menu.cardUnlock.transform));
        foreach (var reveal in new[] { menu.packUnlock, menu.cardUnlock })
        {
            reveal.back = Image("Back", reveal.transform, Blank("card back")).gameObject;
            reveal.revealSound = sound;
        }
        menu.showUnlockButton = Button("Reveal", menu.unlockScreen, "Reveal", menu, "openUnlocks");
        menu.closeUnlockButton = Button("Close", menu.unlockScreen, "Close", menu, "closeUnlockScreen");
    }

    static CardObject CardView(string name)
    {
        var card = Obj<CardObject>(name);
        card.cardName = Text("Name", card.transform);
        card.image = Image("Image", card.transform);
        card.attack = Text("Attack", card.transform);
        card.defense = Text("Defense", card.transform);
        card.selectedMarker = Text("Selected", card.transform, "selected").gameObject;
        card.selectedMarker.SetActive(false);
        return card;
    }

    static GameObject PlayerRow()
    {
        var row = Prefab<UserInfo>("PlayerRow");
        row.panel = row.gameObject.AddComponent<Image>();
        row.image = Image("Avatar", row.transform, Blank("avatar"));
        Text("Placeholder", row.image.transform, "?");
        row.pcDefault = Blank("pc avatar");
        row.androidDefault = Blank("phone avatar");
        row.text = Text("Name", row.transform);
        row.level = Text("Level", row.transform);
        row.teamDropdown = Dropdown("Team", row.transform, "Team 1", "Team 2", "Team 3", "Team 4");
        row.teamColor = Button("Colour", row.transform, null, row, "toggleThroughTeamColor");
        row.rdyButton = Button("ReadyToggle", row.transform, null, row, "onRdyButton");
        row.rdyTick = Text("Ready", row.transform, "ready");
        row.notRdyCross = Text("NotReady", row.transform, "not ready");
        row.kickButton = Button("Kick", row.transform, "Kick", row, "kickPlayer");
        row.boss_image = Image("Boss", row.transform);
        row.boss_image.enabled = false;
        row.boss_name = Text("BossName", row.transform);
        return row.gameObject;
    }

    static void Chat(Transform canvas, GameMenuController menu, Objects objects)
    {
        menu.chatbox_button = Button("ChatButton", canvas, "Chat", menu, "toggleChat");
        menu.chatbox_notification = Text("ChatNotification", canvas, "New message").transform;
        menu.chatbox_notification.gameObject.SetActive(false);
        menu.chatbox_panel = Obj("ChatBox", canvas).transform;
        objects.chat_parent = Obj("Messages", menu.chatbox_panel).transform;
        objects.chat_object = Prefab<Text>("Line").gameObject;
        objects.chatbox_object = Obj<ChatInputField>("Input", menu.chatbox_panel);
        objects.chatbox_object.input = objects.chatbox_object.gameObject.AddComponent<InputField>();
    }
}
