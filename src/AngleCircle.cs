using UnityEngine;

/// <summary>
/// The markers around a unit: a TargetPointer on each built cell that its card's angles and range
/// reach.
/// </summary>
public class AngleCircle : MonoBehaviour
{
    public GameObject marker;

    // Bit n of an angle mask is the direction n * 45 degrees clockwise from +z.
    static readonly Vector2[] directions = { new Vector2(0, 1), new Vector2(1, 1), new Vector2(1, 0), new Vector2(1, -1), new Vector2(0, -1), new Vector2(-1, -1), new Vector2(-1, 0), new Vector2(-1, 1) };

    public static void removeMovementMarkers()
    {
        foreach (TargetPointer pointer in FindObjectsOfType<TargetPointer>())
            Destroy(pointer.gameObject);
    }

    /// <summary>
    /// Attack markers leave out the cells this unit attacked this turn.
    /// </summary>
    public void showMarkers(bool attack)
    {
        PlayerUnit unit = GetComponentInParent<PlayerUnit>();
        Card card = unit.getUnitCard();
        byte angles = attack ? card.attackAngles : card.movementAngles;
        int range = attack ? card.attackRange : card.movementRange;
        for (int bit = 0; bit < 8; bit++)
            for (int step = 1; step <= range && (angles & (1 << bit)) != 0; step++)
            {
                Vector2 offset = new Vector2(directions[bit].x * step, directions[bit].y * step);
                Vector2 cell = unit.position + offset;
                if (!MapManager.current.map_layout.TryGetValue(cell, out Platform platform) || !platform.isBuilt || (attack && unit.already_attacked.Contains(cell)))
                    continue;
                GameObject pointer = Instantiate(marker, transform);
                pointer.name = "Target " + cell.x + "," + cell.y;
                pointer.transform.localPosition = new Vector3(offset.x, 0, offset.y);
                pointer.SetActive(true);
            }
    }

    /// <summary>
    /// position is a marker's local position: the offset from the unit's cell.
    /// </summary>
    public void onClickOnPosition(Vector3 position)
    {
        PlayerUnit unit = GetComponentInParent<PlayerUnit>();
        Vector2 to = unit.position + new Vector2(position.x, position.z);
        if (GameMenuController.current.currentPlayerPhase == Phases.ATTACK_PHASE)
        {
            NetworkController.current.gamesocket.Send(new AttackUnitPacket(unit.position, to));
            unit.already_attacked.Add(to);
        }
        else
            NetworkController.current.gamesocket.Send(new MoveUnitPacket(unit.position, to));
        removeMovementMarkers();
    }
}
