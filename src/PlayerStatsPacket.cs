/// <summary>
/// Gathers eight int counters of one player's match results, from monsters lost and killed to
/// damage taken and experience received, into one packet.
/// </summary>
public class PlayerStatsPacket : SerializablePacket
{
    public int monstersLost;
    public int monstersKilled;
    public int cardsPlayed;
    public int otherBossesDamaged;
    public int ownBossHealth;
    public int damageDealt;
    public int damageTaken;
    public int receivedExp;

    /// <summary>
    /// All eight parameters are ints assigned in the order they are declared, so swapped arguments
    /// still compile and land in the wrong fields; pass them as monstersLost, monstersKilled,
    /// cardsPlayed and onward.
    /// </summary>
    public PlayerStatsPacket(int monstersLost, int monstersKilled, int cardsPlayed, int otherBossesDamaged, int ownBossHealth, int damageDealt, int damageTaken, int receivedExp)
    {
        this.monstersLost = monstersLost;
        this.monstersKilled = monstersKilled;
        this.cardsPlayed = cardsPlayed;
        this.otherBossesDamaged = otherBossesDamaged;
        this.ownBossHealth = ownBossHealth;
        this.damageDealt = damageDealt;
        this.damageTaken = damageTaken;
        this.receivedExp = receivedExp;
    }
}
