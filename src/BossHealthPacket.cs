/*
 * Reports a boss health value for the player whose id is in palyerId.
 */
using UnityEngine;

public class BossHealthPacket : SerializablePacket
{
    public int palyerId;
    public int bossHealth;

    /// <summary>
    /// The bossLife argument is stored in bossHealth, which is the key that appears in the JSON.
    /// </summary>
    public BossHealthPacket(int palyerId, int bossLife)
    {
        this.palyerId = palyerId;
        this.bossHealth = bossLife;
    }
}
