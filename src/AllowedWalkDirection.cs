/// <summary>
/// The directions a walker may turn to.
/// </summary>
public enum AllowedWalkDirection
{
    Both,
    Left,
    Right
}
