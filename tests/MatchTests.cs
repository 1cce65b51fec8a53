using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static LobbyTests;

// The match in the game scene: turns, resources, hand and board, then units, cards played, the end and a reconnect.
public class MatchTests
{
    /// <summary>
    /// Bob is player two: id 2, team 1, playernum 1. Start derives Alice from this string by
    /// replacing fields.
    /// </summary>
    const string Bob = "{\"id\":2,\"steam_id\":-1,\"username\":\"Bob\",\"team\":1,\"playernum\":1,\"userlevel\":4,\"isReady\":true}";

    static ServerStandIn Start()
    {
        var server = Join();
        // Makes the local player id 1, which is Alice's id in the list sent next.
        Send(server, "UpdatePlayerIdPacket {\"playerId\":1}", () => ClientController.current.player_id == 1);
        // Alice is built from Bob's JSON: id 2 becomes 1, the name becomes Alice, and team and
        // playernum become 0. The list is then Alice followed by Bob.
        Send(server, "ClientListPacket {\"clients\":[" + Bob.Replace("\"id\":2", "\"id\":1").Replace("Bob", "Alice").Replace("\"team\":1,\"playernum\":1", "\"team\":0,\"playernum\":0") + "," + Bob + "]}",
            () => GameMenuController.userInfos.Length == 2);
        // An empty mapData string, with the condition expecting a layout of 61 cells.
        Send(server, "MapChangePacket {\"mapData\":\"\"}", () => MapManager.current.map_layout.Count == 61);
        Send(server, "StartGamePacket {\"playerAmount\":2}", () => GameMenuController.current.game_panel.gameObject.activeSelf);
        return server;
    }

    /// <summary>
    /// Sends the turn and then the phase. The phase number is compared with currentPlayerPhase as
    /// an int: 2 is PLAN_PHASE_1 and 3 is ATTACK_PHASE, as later conditions show.
    /// </summary>
    static void Phase(ServerStandIn server, int player, int phase)
    {
        Send(server, "SetPlayerTurnPacket {\"playerTurn\":1,\"playerNum\":" + player + "}", () => GameMenuController.current.currentPlayerNum == player);
        Send(server, "PhaseChangePacket {\"phase\":" + phase + "}", () => (int)GameMenuController.current.currentPlayerPhase == phase);
    }

    /// <summary>
    /// Builds the JSON position from the floats' default text, e.g. Pos(-2, -4) gives
    /// {"x":-2,"y":-4}.
    /// </summary>
    static string Pos(float x, float y) { return "{\"x\":" + x + ",\"y\":" + y + "}"; }

    /// <summary>
    /// isMainUnit is true only when main is set. The condition waits for a unit at the position,
    /// and the same lookup then returns it.
    /// </summary>
    static PlayerUnit Spawn(ServerStandIn server, int card, float x, float y, int owner, bool main = false)
    {
        Send(server, "SpawnUnitPacket {\"cardId\":" + card + ",\"position\":" + Pos(x, y) + ",\"owningPlayer\":" + owner + ",\"isMainUnit\":" + (main ? "true" : "false") + "}",
            () => PlayerUnit.getByPos(new Vector2(x, y)) != null);
        return PlayerUnit.getByPos(new Vector2(x, y));
    }

    /// <summary>
    /// True when the platform at (x, y) is active, which is how a cell is shown on the board.
    /// </summary>
    static bool Shown(float x, float y) { return MapManager.current.map_layout[new Vector2(x, y)].gameObject.activeSelf; }

    /// <summary>
    /// Counts log lines under a lock on the log. Used where the same packet is expected more than
    /// once.
    /// </summary>
    static int Seen(string text) { lock (Harness.ServerLog) return Harness.ServerLog.Count(l => l.Contains(text)); }

    [Fact]
    public void StartSwapsPanelsFillsTheOrderAndKeepsThePlayersBases()
    {
        Start();
        string canvas = Harness.Show("Canvas");
        Assert.Contains("Line(Clone)  \"The game is starting...\"", canvas);
        Assert.DoesNotContain("Lobby", canvas);
        // The order lists Alice first and Bob second, following playernum.
        Assert.Contains("Order\n      Player1  \"Alice\"\n      Player2  \"Bob\"\n    Phases", canvas);
        Assert.Contains("Energy\n      Fill\n      Text  \"0 / 0\"", canvas);
        // The second order entry takes team colour 1, Bob's team.
        Assert.Equal(MapManager.current.team_colors[1], GameMenuController.current.playerList[1].color);
        Assert.True(GameObject.Find("Sound Source").GetComponent<AudioSource>().isPlaying);
        // At the start only part of the board is shown: these cells, 12 active platforms in total,
        // as the next assert counts.
        Assert.True(Shown(-4, -4) && Shown(4, 4) && Shown(0, 0) && Shown(2, 2) && !Shown(-4, 4) && !Shown(4, -4) && !Shown(-2, -4));
        Assert.Equal(12, MapManager.current.map_layout.Values.Count(p => p.gameObject.activeSelf));
    }

    [Fact]
    public void TurnsAndPhasesDriveTitlesOrderAndButtons()
    {
        var server = Start();
        var unit = Spawn(server, 1, -3, -4, 0);
        // A fake attack record, so the test can see it cleared when the turn changes.
        unit.already_attacked.Add(Vector2.zero);
        // Passes the turn to Bob (player 1) in phase 2, so the local player is waiting.
        Phase(server, 1, 2);
        // 300 frames let the order list move before positions are compared.
        Harness.Frames(300);
        Assert.Contains("\"Bob\"", Harness.Show("Canvas/Title"));
        Assert.Equal(MapManager.current.team_colors[1], GameMenuController.current.title_display.color);
        // The player whose turn it is moves above the other in the order list.
        Assert.True(GameMenuController.current.playerList[1].transform.localPosition.y > GameMenuController.current.playerList[0].transform.localPosition.y);
        Assert.Empty(unit.already_attacked);
        Assert.Contains("\"Planning phase\"", Harness.Show("Canvas/Subtitle"));
        var icons = GameMenuController.current.phase_panel.GetComponentsInChildren<Image>();
        Assert.Equal((Color.white, Color.gray), (icons[2].color, icons[3].color));
        // On another player's turn the phase buttons cannot be clicked.
        Assert.Contains("EndPlanning is not interactable", Harness.Run("click Canvas/Game/Phases/EndPlanning"));

        // On the local player's turn in phase 1, the client asks for the next turn by itself.
        Phase(server, 0, 1);
        Assert.True(Harness.Until(() => Harness.ServerSaw("RequestNextTurnPacket")));
        Send(server, "PhaseChangePacket {\"phase\":2}", () => GameMenuController.current.currentPlayerPhase == Phases.PLAN_PHASE_1);
        // Of these two clicks only one adds a request, taking the count from one to two.
        Harness.Run("click Canvas/Game/Phases/EndAttack", "click Canvas/Game/Phases/EndPlanning");
        Assert.True(Harness.Until(() => Seen("RequestNextTurnPacket") == 2));
        Assert.Contains("EndTurn  [button disabled]", Harness.Show("Canvas/Game/Phases"));
        // EndTurn becomes enabled only once phase 3 arrives.
        Send(server, "PhaseChangePacket {\"phase\":3}", () => Harness.Show("Canvas/Game/Phases").Contains("EndTurn  [button]"));
        Harness.Run("click Canvas/Game/Phases/EndTurn");
        Assert.True(Harness.Until(() => Seen("RequestNextTurnPacket") == 3));
    }

    [Fact]
    public void ResourcesShowOnBarsTextsAndIcons()
    {
        var server = Start();
        // The maxima are sent first so the bars and gem icons have totals to compare against.
        Send(server, "SetMaxAmountPacket {\"maxEnergy\":1000,\"maxBlocks\":5,\"maxGems\":4}", () => ClientController.current.max_gem_credits == 4);
        Send(server, "SetEnergyPacket {\"energy\":200}", () => ClientController.current.summon_energy == 200);
        Send(server, "SetBlockPacket {\"blocks\":3}", () => ClientController.current.build_credits == 3);
        Send(server, "SetGemPacket {\"gems\":2}", () => ClientController.current.gem_credits == 2);
        string game = Harness.Show("Canvas/Game");
        Assert.Contains("Text  \"200 / 1000\"", game);
        Assert.Contains("Text  \"3 / 5\"", game);
        Assert.Contains("Gems\n    Gem(Clone)  (image gem)\n    Gem(Clone)  (image gem)\n    Gem(Clone)  (image empty gem)\n    Gem(Clone)  (image empty gem)\n", game);
        // The fill amounts are ratios: 200 / 1000 = 0.2 for energy and 3 / 5 = 0.6 for build
        // credits.
        Assert.Equal((0.2f, 0.6f), (GameMenuController.current.energyBar.fill.fillAmount, GameMenuController.current.build_credits_fill.fillAmount));
    }

    [Fact]
    public void HandCardsAreShownAndSelected()
    {
        var server = Start();
        // The hand holds card ids 1, 2 and 4. Waiting for the last card's name means the whole
        // hand has been built.
        Send(server, "CardSyncPacket {\"cards\":[1,2,4]}", () => Harness.Show("Hand").Contains("Healing Rain"));
        Assert.Contains("Card(Clone)\n    Name  \"Fire Drake\"\n    Image  (image card 2)\n    Attack  \"4\"\n    Defense  \"5\"", Harness.Show("Hand"));
        Assert.Equal(new[] { 1, 2, 4 }, ClientController.current.cards);
        // Clicking the second card sends selectedCard 1, so the sent value is the zero-based
        // position in the hand.
        Harness.Run("click Hand/Card(Clone)#2");
        Assert.True(Harness.Until(() => Harness.ServerSaw("SetSelectedCardPacket {\"selectedCard\":1}")));
        Assert.Contains("Selected", Harness.Show("Hand/Card(Clone)#2"));
        // A selection pushed by the server moves the mark to the third card.
        Send(server, "SetSelectedCardPacket {\"selectedCard\":2}", () => Harness.Show("Hand/Card(Clone)#3").Contains("Selected"));
        Assert.DoesNotContain("Selected", Harness.Show("Hand/Card(Clone)#2"));
        Harness.Frames(10);
        // After 10 more frames the server's own selection has still not been sent back to it.
        Assert.False(Harness.ServerSaw("SetSelectedCardPacket {\"selectedCard\":2}"));
    }

    [Fact]
    public void TooManyCardsAreDroppedUntilTheHandFits()
    {
        var server = Start();
        Send(server, "CardSyncPacket {\"cards\":[1,2,4]}", () => ClientController.current.cards.Count == 3);
        Phase(server, 0, 0);
        // Three cards against a limit of 1 gives "Drop 2 cards.".
        Send(server, "TooMuchCardsInHandPacket {\"maxCards\":1}", () => Harness.Show("Canvas/Game").Contains("DropCard"));
        Assert.Contains("Drop 2 cards.", Harness.Show("Canvas/Game/DropCard"));
        // Drop with no card selected sends nothing.
        Harness.Run("click Canvas/Game/DropCard/Drop");
        Assert.False(Harness.ServerSaw("DropCardPacket"));
        // Selecting the first card makes Drop send a packet, and the count falls to 1.
        Harness.Run("click Hand/Card(Clone)", "click Canvas/Game/DropCard/Drop");
        Assert.True(Harness.Until(() => Harness.ServerSaw("DropCardPacket")));
        Assert.Contains("Drop 1 card.", Harness.Show("Canvas/Game/DropCard"));
        Send(server, "CardSyncPacket {\"cards\":[2,4]}", () => ClientController.current.cards.Count == 2);
        // Once the hand is synced to two cards, the next Drop click is followed by a
        // RequestNextTurnPacket. The panel goes away when phase 1 arrives.
        Harness.Run("click Canvas/Game/DropCard/Drop");
        Assert.True(Harness.Until(() => Harness.ServerSaw("RequestNextTurnPacket")));
        Send(server, "PhaseChangePacket {\"phase\":1}", () => !Harness.Show("Canvas/Game").Contains("DropCard"));
    }

    [Fact]
    public void BoardHelpersFollowPhasesAndPlatformPackets()
    {
        var server = Start();
        // An own unit at (-3,-4) and an enemy unit at (3,4), followed by the local player's
        // planning phase.
        Spawn(server, 1, -3, -4, 0);
        Spawn(server, 2, 3, 4, 1);
        Phase(server, 0, 2);
        // In planning, cells near the own unit are shown and distant ones stay hidden.
        Assert.True(Shown(-2, -4) && Shown(-4, -2) && Shown(-1, -2) && !Shown(-4, 4) && !Shown(0, 3));
        Assert.Equal(3, Object.FindObjectsOfType<Platform>().Count(p => p.transform.Find("SummonPlate(Clone)") != null));
        // Only the own unit gets the Moveable marker.
        Assert.Contains("Moveable(Clone)", Harness.Show("Goblin Scout"));
        Assert.DoesNotContain("Moveable", Harness.Show("Fire Drake"));
        Assert.Equal(MapManager.current.wireMaterial.color, MapManager.current.map_layout[new Vector2(-2, -4)].GetComponent<MeshRenderer>().materials[0].color);

        // A click on a shown cell sends its position with floats written as -2.0.
        Harness.Run("mouse -2 -4 left", "wait 0.05");
        Assert.True(Harness.Until(() => Harness.ServerSaw("ClickedOnPlatformPacket {\"position\":{\"x\":-2.0,\"y\":-4.0}}")));
        Send(server, "BuildPlatformPacket {\"position\":" + Pos(-2, -4) + "}", () => MapManager.current.map_layout[new Vector2(-2, -4)].isBuilt);
        Send(server, "SetPlatformOwnerPacket {\"position\":" + Pos(0, 0) + ",\"owningPlayer\":1}", () => MapManager.current.map_layout[Vector2.zero].captured_by_player == 1);
        Assert.Equal(MapManager.current.team_colors[1], MapManager.current.map_layout[Vector2.zero].GetComponentInChildren<SpriteRenderer>().color);

        // Phase 3 hides the planning cells again. The next assert shows the built cell at (-2,-4)
        // staying visible, and the selection markers and summon plates are removed.
        Send(server, "PhaseChangePacket {\"phase\":3}", () => !Shown(-4, -2));
        Assert.True(Shown(-2, -4));
        Assert.Empty(Object.FindObjectsOfType<UnitSelectionMarker>());
        Assert.DoesNotContain("SummonPlate", Harness.Show("Map"));
        Send(server, "DestroyPlatformPacket {\"position\":" + Pos(-2, -4) + "}", () => !Shown(-2, -4));
        // Owner -1 takes the owner colour away, leaving the cell's material white.
        Send(server, "SetPlatformOwnerPacket {\"position\":" + Pos(0, 0) + ",\"owningPlayer\":-1}", () => MapManager.current.map_layout[Vector2.zero].GetComponent<MeshRenderer>().materials[0].color == Color.white);
    }

    [Fact]
    public void UnitsAreSpawnedMovedChangedAndKilled()
    {
        var server = Start();
        // Main units for both players. Only main units get the crown and life points that the next
        // asserts check.
        Spawn(server, 0, -4, -4, 0, true);
        var drake = Spawn(server, 2, 4, 4, 1, true);
        var scout = Spawn(server, 1, -3, -4, 0);
        Assert.Contains("Knight Commander\n  Image  (sprite card 0)\n  Summon\n    Sparks\n  Markers\n  Crown(Clone)  (sprite crown)\n    Life  (sprite life point)", Harness.Show("Knight Commander"));
        // The enemy unit is tinted with team colour 1 and the new scout's summon particles are
        // playing.
        Assert.Equal((MapManager.current.team_colors[1], 5, true), (drake.GetComponentInChildren<SpriteRenderer>().color, drake.health, scout.GetComponentInChildren<ParticleSystem>().isPlaying));
        Assert.Null(scout.GetComponentInChildren<BossLife>());

        Send(server, "MoveUnitPacket {\"fromPosition\":" + Pos(-3, -4) + ",\"toPosition\":" + Pos(-3, -3) + "}", () => scout.position == new Vector2(-3, -3));
        Send(server, "UpdateUnitPacket {\"position\":" + Pos(-3, -3) + ",\"canMoveIn\":2}", () => scout.canMoveIn == 2);
        // The override changes the range on this unit's card only. The shared card in CardManager
        // keeps range 1.
        Send(server, "OverrideUnitValuePacket {\"position\":" + Pos(-3, -3) + ",\"value_name\":\"attackRange\",\"value\":3}", () => scout.getUnitCard().attackRange == 3);
        Assert.Equal(1, CardManager.current.all_cards[1].attackRange);
        // Setting the health to 1 shows a floating "- 2".
        Send(server, "UnitHealthPacket {\"unitPosition\":" + Pos(-3, -3) + ",\"health\":1}", () => scout.health == 1);
        Assert.Contains("Number(Clone)  \"- 2\"", Harness.Show());
        Send(server, "PlayAttackEffectPacket {\"position\":" + Pos(4, 4) + ",\"angle\":90}", () => GameObject.Find("FIRE(Clone)") != null);
        Assert.Equal(90f, GameObject.Find("FIRE(Clone)").transform.eulerAngles.y, 3);
        // With boss health 2, the life point at index 2 turns gray while index 1 stays green.
        Send(server, "BossHealthPacket {\"palyerId\":1,\"bossHealth\":2}", () => drake.GetComponentInChildren<BossLife>().lifePoints[2].color == Color.gray);
        Assert.Equal(Color.green, drake.GetComponentInChildren<BossLife>().lifePoints[1].color);
        Send(server, "AiReactionPacket {\"playerId\":1,\"messageKey\":\"TAUNT\"}", () => Harness.Show().Contains("Text  \"Is that all you have?\""));
        // The speech bubble floats 1.5 above the reacting player's unit at (4,4).
        Assert.Equal(new Vector3(4, 1.5f, 4), GameObject.Find("Bubble(Clone)").transform.position);
        // 260 frames later the bubble is gone.
        Harness.Frames(260);
        Assert.Null(GameObject.Find("Bubble(Clone)"));
        // The drake compares equal to null once Unity has destroyed it.
        Send(server, "KillUnitPacket {\"position\":" + Pos(4, 4) + "}", () => drake == null);
        Assert.Contains("DyingUnit(Clone)\n  Image  (sprite card 2)", Harness.Show());
        // After his main unit dies, Bob no longer appears in the order list.
        Assert.DoesNotContain("Bob", Harness.Show("Canvas/Game/Order"));
    }

    [Fact]
    public void OwnUnitsTakeMoveAndAttackOrdersByTheirMarkers()
    {
        var server = Start();
        var scout = Spawn(server, 1, -3, -3, 0);
        Spawn(server, 2, 4, 4, 1);
        Phase(server, 0, 2);
        // Clicking the enemy and then the own unit leaves the info panel on the scout, with attack
        // 2.
        Harness.Run("mouse 4 4 left", "mouse -3 -3 left");
        Assert.Equal("Attack  \"2\"", Harness.Show("MonsterInfo/Attack").Trim());
        // The move targets around (-3,-3) appear as named pointers in this order.
        Assert.Equal(new[] { "Target -2,-2", "Target -3,-4", "Target -4,-4", "Target -4,-3" },
            scout.GetComponentsInChildren<TargetPointer>().Select(t => t.name));
        // Clicking a pointer sends the move request and clears all pointers, even before the
        // server answers.
        Harness.Run("click Target -2,-2");
        Assert.True(Harness.Until(() => Harness.ServerSaw("MoveUnitPacket {\"fromPosition\":{\"x\":-3.0,\"y\":-3.0},\"toPosition\":{\"x\":-2.0,\"y\":-2.0}}")));
        Assert.Empty(Object.FindObjectsOfType<TargetPointer>());

        // With canMoveIn 1 the scout loses Moveable, and clicking it shows no pointers.
        Send(server, "UpdateUnitPacket {\"position\":" + Pos(-3, -3) + ",\"canMoveIn\":1}", () => scout.canMoveIn == 1);
        Assert.DoesNotContain("Moveable", Harness.Show("Goblin Scout"));
        Harness.Run("mouse -3 -3 left");
        Assert.Empty(Object.FindObjectsOfType<TargetPointer>());
        Send(server, "PhaseChangePacket {\"phase\":3}", () => GameMenuController.current.currentPlayerPhase == Phases.ATTACK_PHASE);
        // The scout is still at (-3,-3) on the client because the move was never confirmed. The
        // attack is sent from there.
        Harness.Run("mouse -3 -3 left", "click Target -3,-4");
        Assert.True(Harness.Until(() => Harness.ServerSaw("AttackUnitPacket {\"fromPosition\":{\"x\":-3.0,\"y\":-3.0},\"toPosition\":{\"x\":-3.0,\"y\":-4.0}}")));
        Harness.Run("mouse -3 -3 left");
        // After the attack on (-3,-4), reselecting leaves only one target.
        Assert.Equal(new[] { "Target -4,-3" }, scout.GetComponentsInChildren<TargetPointer>().Select(t => t.name));
    }

    [Fact]
    public void PlayedCardsNotifyAndLeaveRoundBoundEffects()
    {
        var server = Start();
        Send(server, "SetRoundPacket {\"round\":4}", () => GameMenuController.current.round == 4);
        // A summon notification names the player and the card.
        Send(server, "UsedCardPacket {\"playerNum\":1,\"cardId\":2,\"position\":" + Pos(1, 1) + "}", () => Harness.Show("Canvas/Notification").Contains("Bob summoned Fire Drake"));
        Assert.Contains("Image  (image card 2)", Harness.Show("Canvas/Notification"));
        // Hovering the notification shows a preview of the card, and leaving removes it.
        Harness.Run("hover Canvas/Notification");
        Assert.Contains("CardPreview\n  Name  \"Fire Drake\"", Harness.Show("Canvas/CardPreview"));
        Harness.Run("leave Canvas/Notification");
        Assert.DoesNotContain("CardPreview", Harness.Show("Canvas"));

        Send(server, "UsedCardPacket {\"playerNum\":1,\"cardId\":4,\"position\":" + Pos(0, 1) + "}", () => Harness.Show("Canvas/Notification").Contains("Bob used Healing Rain"));
        // The trap effect is counted in trap_effects, and the notification still shows the earlier
        // Healing Rain.
        Send(server, "UsedCardPacket {\"playerNum\":1,\"cardId\":6,\"position\":" + Pos(1, 0) + "}", () => GameMenuController.current.trap_effects.Count == 1);
        Assert.Contains("Bob used Healing Rain", Harness.Show("Canvas/Notification"));
        // Two frames let the effect objects appear before the scene is read.
        Harness.Frames(2);
        string effects = Harness.Show();
        // Played in round 4, Healing Rain shows 2 rounds left. The trap's counter is empty and
        // shows a barrier range instead.
        Assert.Contains("CardEffect(Clone)\n  Image  (sprite card 4)\n  Rounds  \"2\"", effects);
        Assert.Contains("CardEffect(Clone)\n  Image  (sprite card 6)\n  Rounds  \"\"\n  Range(Clone)\n    Barrier(Clone)  (sprite barrier)", effects);
        Send(server, "TrapActivatedPacket {\"playerNum\":0,\"cardId\":5,\"position\":" + Pos(-1, 0) + "}", () => Harness.Show("Canvas/Notification").Contains("Frost Snare of Alice was triggered"));
        Assert.Contains("Image  (sprite card 5)\n  Rounds  \"2\"", Harness.Show());

        Send(server, "SetRoundPacket {\"round\":5}", () => GameMenuController.current.round == 5);
        // In round 5 both counted effects show 1.
        Assert.Equal(2, Harness.Show().Split("Rounds  \"1\"").Length - 1);
        Send(server, "RemoveCardEffectPacket {\"position\":" + Pos(1, 0) + "}", () => GameMenuController.current.trap_effects.Count == 0);
        // Round 6 empties removeAtRound, and one frame later no effect object is left.
        Send(server, "SetRoundPacket {\"round\":6}", () => GameMenuController.current.removeAtRound.Count == 0);
        Harness.Frames(1);
        Assert.DoesNotContain("CardEffect", Harness.Show());
    }

    [Fact]
    public void EndOfGameShowsResultStatsRewardsAndUnlocks()
    {
        var server = Start();
        // endState 0 hides the energy, build credit and hand displays.
        Send(server, "EndGamePacket {\"endState\":0,\"winningPlayers\":\"\"}", () => !Harness.Show("Canvas/Game").Contains("Energy"));
        Assert.DoesNotContain("BuildCredits", Harness.Show("Canvas/Game"));
        Assert.DoesNotContain("Hand", Harness.Show("Canvas/Game"));
        // The chat is opened here so the test can see it stay open on the end panel and close for
        // the unlock.
        Harness.Run("click Canvas/ChatButton");
        // endState 1 shows the winner and Victory!, and hides the game panel.
        Send(server, "EndGamePacket {\"endState\":1,\"winningPlayers\":\"Bob\"}", () => GameMenuController.current.end_panel.gameObject.activeSelf);
        Assert.Contains("End\n    Result  \"Winner: Bob\"\n    Win  \"Victory!\"", Harness.Show("Canvas"));
        Assert.Contains("ChatBox", Harness.Show("Canvas"));
        Assert.False(GameMenuController.current.game_panel.gameObject.activeSelf);
        // endState 2 shows Draw and no Win line.
        Send(server, "EndGamePacket {\"endState\":2,\"winningPlayers\":\"\"}", () => Harness.Show("Canvas/End/Result").Contains("Draw"));
        Assert.DoesNotContain("Win", Harness.Show("Canvas/End"));

        Send(server, "PlayerStatsPacket {\"monstersLost\":2,\"monstersKilled\":3,\"cardsPlayed\":9,\"otherBossesDamaged\":1,\"ownBossHealth\":4,\"damageDealt\":12345,\"damageTaken\":678,\"receivedExp\":150}",
            () => Harness.Show("Canvas/End").Contains("+ 150 EXP"));
        Harness.Run("click Canvas/End/ShowStats");
        // Damage is shown with a thousands separator: 12345 becomes "12,345".
        Assert.Contains("DamageDealt  \"12,345\"", Harness.Show("Canvas/End/Stats"));
        Send(server, "GiveCreditsPacket {\"receivedCoins\":25}", () => Harness.Show("Canvas/End").Contains("Coins  \"+ 25\""));
        // pack_id -1 shows the loading text until the real pack arrives.
        Send(server, "GivePackPacket {\"pack_id\":-1,\"pack_name\":\"\",\"pack_image\":\"\"}", () => Harness.Show("Canvas/End").Contains("Loading  \"Loading pack...\""));
        string image = System.IO.File.ReadAllText(System.IO.Path.Combine(server.wwwDir, "packs.php@pack_id=2")).Split('\t')[2];
        Send(server, "GivePackPacket {\"pack_id\":2,\"pack_name\":\"Trap Pack\",\"pack_image\":\"" + image + "\"}", () => Harness.Show("Canvas/End").Contains("Text  \"+1\""));
        Assert.Contains("Pack\n    Name  \"Trap Pack\"\n    Image  (image Trap Pack)", Harness.Show("Canvas/End/PackReward"));

        Send(server, "ShowUnlockPacket {\"unlockedPackId\":2,\"unlockedCardId\":3}", () => Harness.Show("Canvas/Unlock").Contains("Name  \"Trap Pack\""));
        string unlock = Harness.Show("Canvas/Unlock");
        Assert.Contains("Card\n      Name  \"Stone Golem\"\n      Image  (image card 3)\n    Back  (image card back)", unlock);
        // The chat box is closed while the unlock panel is open.
        Assert.DoesNotContain("ChatBox", Harness.Show("Canvas"));
        // Reveal takes away the card back, and Close removes the whole panel.
        Harness.Run("click Canvas/Unlock/Reveal");
        Assert.DoesNotContain("Back", Harness.Show("Canvas/Unlock"));
        Harness.Run("click Canvas/Unlock/Close");
        Assert.DoesNotContain("Unlock", Harness.Show("Canvas"));
    }

    [Fact]
    public void ADroppedConnectionIsResumedWithTheReconnectKey()
    {
        var server = Start();
        Send(server, "SetReconnectKeyPacket {\"reconnectKey\":\"k42\"}", () => GameMenuController.current.reconnect_key == "k42");
        server.Stop();
        server.Start();
        // Chat messages are sent up to ten times, 100 ms apart, until the server logs a reconnect
        // with key k42 and last packet 0.
        for (int i = 0; i < 10 && !Harness.ServerSaw("reconnects: key k42, last packet 0"); i++)
        {
            Harness.Run("set Canvas/ChatBox/Input ping", "key Return");
            Thread.Sleep(100);
        }
        Assert.True(Harness.Until(() => Harness.ServerSaw("reconnects: key k42, last packet 0")));
        // The message whose send failed is sent again on the new connection.
        Assert.True(Harness.Until(() => { lock (Harness.ServerLog) return Harness.ServerLog.SkipWhile(l => !l.Contains("reconnects: key k42")).Any(l => l.Contains("\"message\":\"ping\"")); }));
        // After the reconnect, packets flow both ways: a message arrives and a new one is sent.
        Send(server, "ChatMessagePacket {\"sender\":\"Bob\",\"message\":\"back\"}", () => Harness.Show("Messages").Contains("Bob: back"));
        Harness.Run("set Canvas/ChatBox/Input again", "key Return");
        Assert.True(Harness.Until(() => Harness.ServerSaw("\"message\":\"again\"")));
    }
}
