/// <summary>
/// The five player roles; default(PlayerRole) is Villager.
/// </summary>
public enum PlayerRole
{
    Villager,
    Mafia,
    Doctor,
    Wizard,
    Vengeful
}
