/// <summary>
/// Kinds of card; JsonUtility reads them from the card list as numbers.
/// </summary>
public enum CardType
{
    NORMAL,
    MAGIC,
    TRAP,
    HERO,
    MONSTER
}
