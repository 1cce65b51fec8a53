/*
 * Spawns board markers for magic and trap cards at a 2D board position, mapped to world x and z at
 * height 0. Magic markers are queued in the game controller for removal at a later round. Trap
 * markers are registered with their position and carry a child range marker tinted from the card
 * image.
 */
using UnityEngine;

public class CardEffect : MonoBehaviour
{
    public static void SpawnMagicCardEffect(Vector2 position, Card card) 
    {
        GameObject ce = GameObject.Instantiate(Objects.current.cardEffect, new Vector3(position.x, 0F, position.y), Objects.current.cardEffect.transform.rotation);
        ce.GetComponentInChildren<SpriteRenderer>().sprite = card.MonsterImage;
        // A zero attack range shows no number; otherwise the range is shown as text, so range 3
        // shows "3".
        ce.GetComponentInChildren<TextMesh>().text = (card.attackRange == 0) ? "" : card.attackRange + "";
        // Attack range also sets the duration: a card cast in round 5 with range 3 is keyed for
        // removal at round 8.
        GameMenuController.current.removeAtRound.Add(ce, GameMenuController.current.round + card.attackRange);
    }

    public static void SpawnTrapCardEffect(Vector2 position, Card card) 
    {
        GameObject ce = GameObject.Instantiate(Objects.current.cardEffect, new Vector3(position.x, 0F, position.y), Objects.current.cardEffect.transform.rotation);
        ce.GetComponentInChildren<SpriteRenderer>().sprite = card.MonsterImage;
        ce.GetComponentInChildren<TextMesh>().text = "";
        GameMenuController.current.trap_effects.Add(ce, position);
        GameObject rm = GameObject.Instantiate(Objects.current.rangeEffect, new Vector3(position.x, 0.5F, position.y), Objects.current.rangeEffect.transform.rotation);
        // Parenting ties the range marker's lifetime and position to the trap effect object.
        rm.transform.parent = ce.transform;
        RangeMarker rmComponent = rm.GetComponent<RangeMarker>();
        rmComponent.range = card.trapRange;
        rmComponent.markerBarrier.GetComponent<SpriteRenderer>().color = RangeMarker.GetMostUsedColor(card.MonsterImage);
    }
}
