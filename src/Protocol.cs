public static class Protocol
{
    // Tile states of a map: UB unbuilt, B built, D decoration, PnA/PnB build area and base of
    // player n, C and Cn capture points.
    public enum PlatformState { UB, B, D, P1A, P2A, P3A, P4A, P1B, P2B, P3B, P4B, C, C1, C2, C3, C4 }
}
