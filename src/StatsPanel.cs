/*
 * Copies the counts from a PlayerStatsPacket into UI Text labels and shows or hides the panel by
 * toggling its GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

public class StatsPanel : MonoBehaviour
{
    public Text monstersLost;
    public Text monstersKilled;
    public Text cardsPlayed;
    public Text otherBossesDamaged;
    public Text ownBossHealth;
    public Text damageDealt;
    public Text damageTaken;


    public void UpdateValues(PlayerStatsPacket playerStatsPacket)
    {
        // Appending "" turns each count into a plain string, with no digit grouping.
        monstersLost.text = playerStatsPacket.monstersLost + "";
        monstersKilled.text = playerStatsPacket.monstersKilled + "";
        cardsPlayed.text = playerStatsPacket.cardsPlayed + "";
        otherBossesDamaged.text = playerStatsPacket.otherBossesDamaged + "";
        ownBossHealth.text = playerStatsPacket.ownBossHealth + "";
        // "#,0" groups thousands using the current culture and still prints 0 for zero, e.g.
        // 1234567 becomes "1,234,567" under an English culture.
        damageDealt.text = string.Format("{0:#,0}", playerStatsPacket.damageDealt);
        damageTaken.text = string.Format("{0:#,0}", playerStatsPacket.damageTaken);
    }

    public void ShowPanel()
    {
        this.gameObject.SetActive(true);
    }
    public void HidePanel()
    {
        this.gameObject.SetActive(false);
    }
}
