/// <summary>
/// Board cell: column x, row y (row 0 at the bottom).
/// </summary>
public struct GridPosition
{
    /// <summary>
    /// Negative on both axes, so it differs from every cell whose x or y is 0 or above.
    /// </summary>
    public static readonly GridPosition BadPosition = new GridPosition(-1, -1);

    public int x;
    public int y;

    public GridPosition(int x, int y)
    {
        this.x = x;
        this.y = y;
    }

    public override bool Equals(object obj)
    {
        // The type test makes null and boxed values of other types unequal before the cast runs.
        return obj is GridPosition && this == (GridPosition)obj;
    }

    public override int GetHashCode()
    {
        // Multiplying x by 397 before the XOR keeps mirrored cells apart: (1, 2) gives 397^2 =
        // 399, and (2, 1) gives 794^1 = 795.
        return x * 397 ^ y;
    }

    public static bool operator ==(GridPosition p1, GridPosition p2)
    {
        return p1.x == p2.x && p1.y == p2.y;
    }

    public static bool operator !=(GridPosition p1, GridPosition p2)
    {
        return !(p1 == p2);
    }
}
