/// <summary>
/// Four compass directions, valued 0 to 3 in declaration order.
/// </summary>
public enum Direction
{
    NORTH,
    SOUTH,
    EAST,
    WEST
}
