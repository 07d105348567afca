/// <summary>
/// What a walker is doing. Walker is the plain walk; the others are given by the player.
/// </summary>
public enum Ability
{
    Walker,
    Jump,
    Bridge,
    Blocker,
    Rush,
    Bomb
}
