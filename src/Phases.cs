/// <summary>
/// Turn phases in the server's numbering; PhaseChangePacket sends the index.
/// </summary>
public enum Phases
{
    START,
    DRAW_PHASE,
    PLAN_PHASE_1,
    ATTACK_PHASE,
    PLAN_PHASE_2,
    END_PHASE
}
