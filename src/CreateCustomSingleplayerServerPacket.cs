/// <summary>
/// Bundles the cards, level, boss_monster, map and intelligence settings of a custom single-player
/// setup into one packet; boss_monster starts at -1 and the strings start empty, but the only
/// constructor overwrites all five fields.
/// </summary>
public class CreateCustomSingleplayerServerPacket : SerializablePacket
{
    public string cards = "";
    public string level = "";
    public int boss_monster = -1;
    public string map = "";
    public int intelligence;

    public CreateCustomSingleplayerServerPacket(string cards, string level, int boss_monster, string map, int intelligence)
    {
        this.cards = cards;
        this.level = level;
        this.boss_monster = boss_monster;
        this.map = map;
        this.intelligence = intelligence;
    }
}
