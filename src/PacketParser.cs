/*
 * Turns one received packet string back into an object: the text before the newline picks the
 * packet class, and JsonUtility reads the text after it into a new instance of that class. It
 * reverses Packet.ToString, which writes the type name, a newline and the JSON. Input that does
 * not split into exactly two parts, or whose type name has no case, yields null, so callers must
 * check the result before using it.
 */
using UnityEngine;

/// <summary>
/// Holds no state; its one static method can be called from any code that has a packet string.
/// </summary>
public class PacketParser
{

    /// <summary>
    /// Expects the text of one packet without the end-of-transmission marker, because
    /// TcpSocket.Receive splits on that marker before calling here. str must not be null, since
    /// Split is called on it directly.
    /// </summary>
    public static SerializablePacket parsePacket(string str)
    {
        // Splits on every newline. JsonUtility writes compact JSON and escapes newlines inside
        // strings, so a well-formed packet has exactly one newline, between name and body. For
        // example SetRoundPacket, a newline, then {"round":3} gives the two parts SetRoundPacket
        // and {"round":3}.
        string[] str_split = str.Split('\n');
        // Any other count means the text is not one packet: an empty string gives one part and A,
        // newline, B, newline, C gives three, and both reach the final return null.
        if(str_split.Length == 2)
        {
            // The type name must equal the class name exactly, as Packet.ToString writes it
            // through GetType.
            string typeName = str_split[0];
            // A switch on strings compares them ordinally and case-sensitively, so setroundpacket,
            // or a name with a trailing space or carriage return, falls to default.
            switch (typeName)
            {
                // Each case reads the JSON body into a fresh instance of the named class; JSON
                // keys with no matching public field are ignored, and Vector2 fields are read from
                // their x and y members. The cases run in alphabetical order of class name, which
                // makes a class without a case easy to spot.
                case "AiReactionPacket":
                    return JsonUtility.FromJson<AiReactionPacket>(str_split[1]);
                case "AttackUnitPacket":
                    return JsonUtility.FromJson<AttackUnitPacket>(str_split[1]);
                case "BossHealthPacket":
                    return JsonUtility.FromJson<BossHealthPacket>(str_split[1]);
                case "BuildPlatformPacket":
                    return JsonUtility.FromJson<BuildPlatformPacket>(str_split[1]);
                case "CardSyncPacket":
                    return JsonUtility.FromJson<CardSyncPacket>(str_split[1]);
                case "ChatMessagePacket":
                    return JsonUtility.FromJson<ChatMessagePacket>(str_split[1]);
                case "ClickedOnPlatformPacket":
                    return JsonUtility.FromJson<ClickedOnPlatformPacket>(str_split[1]);
                // The clients list is read element by element into Client objects, which relies on
                // the [Serializable] mark on Client.
                case "ClientListPacket":
                    return JsonUtility.FromJson<ClientListPacket>(str_split[1]);
                case "CreateCustomSingleplayerServerPacket":
                    return JsonUtility.FromJson<CreateCustomSingleplayerServerPacket>(str_split[1]);
                case "CreateMultiplayerServerPacket":
                    return JsonUtility.FromJson<CreateMultiplayerServerPacket>(str_split[1]);
                case "CreateSingleplayerServerPacket":
                    return JsonUtility.FromJson<CreateSingleplayerServerPacket>(str_split[1]);
                case "CustomCampaignCompletePacket":
                    return JsonUtility.FromJson<CustomCampaignCompletePacket>(str_split[1]);
                // Deck entries are read the same way and rely on the [Serializable] mark on Deck.
                case "DeckListPacket":
                    return JsonUtility.FromJson<DeckListPacket>(str_split[1]);
                case "DestroyPlatformPacket":
                    return JsonUtility.FromJson<DestroyPlatformPacket>(str_split[1]);
                // Packets without fields arrive with the body {} and still produce an instance, so
                // the type name alone carries their meaning.
                case "DisconnectPacket":
                    return JsonUtility.FromJson<DisconnectPacket>(str_split[1]);
                case "DisplayBossPacket":
                    return JsonUtility.FromJson<DisplayBossPacket>(str_split[1]);
                case "DropCardPacket":
                    return JsonUtility.FromJson<DropCardPacket>(str_split[1]);
                case "DropKickPacket":
                    return JsonUtility.FromJson<DropKickPacket>(str_split[1]);
                case "EndGamePacket":
                    return JsonUtility.FromJson<EndGamePacket>(str_split[1]);
                case "GiveCreditsPacket":
                    return JsonUtility.FromJson<GiveCreditsPacket>(str_split[1]);
                case "GivePackPacket":
                    return JsonUtility.FromJson<GivePackPacket>(str_split[1]);
                case "KillUnitPacket":
                    return JsonUtility.FromJson<KillUnitPacket>(str_split[1]);
                case "MapChangePacket":
                    return JsonUtility.FromJson<MapChangePacket>(str_split[1]);
                case "MoveUnitPacket":
                    return JsonUtility.FromJson<MoveUnitPacket>(str_split[1]);
                case "OverrideUnitValuePacket":
                    return JsonUtility.FromJson<OverrideUnitValuePacket>(str_split[1]);
                case "PhaseChangePacket":
                    return JsonUtility.FromJson<PhaseChangePacket>(str_split[1]);
                case "PlayAttackEffectPacket":
                    return JsonUtility.FromJson<PlayAttackEffectPacket>(str_split[1]);
                case "PlayerJoinedPacket":
                    return JsonUtility.FromJson<PlayerJoinedPacket>(str_split[1]);
                case "PlayerQuitPacket":
                    return JsonUtility.FromJson<PlayerQuitPacket>(str_split[1]);
                case "PlayerStatsPacket":
                    return JsonUtility.FromJson<PlayerStatsPacket>(str_split[1]);
                case "ReadyButtonPacket":
                    return JsonUtility.FromJson<ReadyButtonPacket>(str_split[1]);
                case "RemoveCardEffectPacket":
                    return JsonUtility.FromJson<RemoveCardEffectPacket>(str_split[1]);
                case "RequestNextTurnPacket":
                    return JsonUtility.FromJson<RequestNextTurnPacket>(str_split[1]);
                case "RequestPackDataPacket":
                    return JsonUtility.FromJson<RequestPackDataPacket>(str_split[1]);
                case "SelectDeckPacket":
                    return JsonUtility.FromJson<SelectDeckPacket>(str_split[1]);
                case "ServerInfoPacket":
                    return JsonUtility.FromJson<ServerInfoPacket>(str_split[1]);
                case "SetBlockPacket":
                    return JsonUtility.FromJson<SetBlockPacket>(str_split[1]);
                case "SetEnergyPacket":
                    return JsonUtility.FromJson<SetEnergyPacket>(str_split[1]);
                case "SetGemPacket":
                    return JsonUtility.FromJson<SetGemPacket>(str_split[1]);
                case "SetLobbySettingsAvailablePacket":
                    return JsonUtility.FromJson<SetLobbySettingsAvailablePacket>(str_split[1]);
                case "SetMaxAmountPacket":
                    return JsonUtility.FromJson<SetMaxAmountPacket>(str_split[1]);
                case "SetPlatformOwnerPacket":
                    return JsonUtility.FromJson<SetPlatformOwnerPacket>(str_split[1]);
                case "SetPlayerTurnPacket":
                    return JsonUtility.FromJson<SetPlayerTurnPacket>(str_split[1]);
                case "SetReadyStatusPacket":
                    return JsonUtility.FromJson<SetReadyStatusPacket>(str_split[1]);
                case "SetReconnectKeyPacket":
                    return JsonUtility.FromJson<SetReconnectKeyPacket>(str_split[1]);
                case "SetRoundPacket":
                    return JsonUtility.FromJson<SetRoundPacket>(str_split[1]);
                case "SetSelectedCardPacket":
                    return JsonUtility.FromJson<SetSelectedCardPacket>(str_split[1]);
                case "SetSingleplayerPacket":
                    return JsonUtility.FromJson<SetSingleplayerPacket>(str_split[1]);
                case "SetTitlePacket":
                    return JsonUtility.FromJson<SetTitlePacket>(str_split[1]);
                case "ShowUnlockPacket":
                    return JsonUtility.FromJson<ShowUnlockPacket>(str_split[1]);
                case "SpawnUnitPacket":
                    return JsonUtility.FromJson<SpawnUnitPacket>(str_split[1]);
                case "StartGamePacket":
                    return JsonUtility.FromJson<StartGamePacket>(str_split[1]);
                case "TeamChangePacket":
                    return JsonUtility.FromJson<TeamChangePacket>(str_split[1]);
                case "TooMuchCardsInHandPacket":
                    return JsonUtility.FromJson<TooMuchCardsInHandPacket>(str_split[1]);
                case "TrapActivatedPacket":
                    return JsonUtility.FromJson<TrapActivatedPacket>(str_split[1]);
                case "UnitHealthPacket":
                    return JsonUtility.FromJson<UnitHealthPacket>(str_split[1]);
                case "UpdateHostPacket":
                    return JsonUtility.FromJson<UpdateHostPacket>(str_split[1]);
                case "UpdatePlayerIdPacket":
                    return JsonUtility.FromJson<UpdatePlayerIdPacket>(str_split[1]);
                case "UpdatePlayerNumPacket":
                    return JsonUtility.FromJson<UpdatePlayerNumPacket>(str_split[1]);
                case "UpdateUnitPacket":
                    return JsonUtility.FromJson<UpdateUnitPacket>(str_split[1]);
                case "UsedCardPacket":
                    return JsonUtility.FromJson<UsedCardPacket>(str_split[1]);
                // An unknown type name gives null; a new packet class needs a matching case here,
                // or every message of that class parses to null.
                default:
                    return null;
            }
        }
        // Reached when the split count is not two; it returns the same null as an unknown name, so
        // callers cannot tell the two apart.
        return null;
    }
}
