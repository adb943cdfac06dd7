/// <summary>
/// A swap of two cells. Unordered: (a, b) equals (b, a), and both orders hash alike.
/// </summary>
public struct GridPositionPair
{
    /// <summary>
    /// Both cells are (-1, -1), so the unordered equality cannot match it to a pair with a real
    /// cell.
    /// </summary>
    public static readonly GridPositionPair BadPair = new GridPositionPair(-1, -1, -1, -1);

    public GridPosition first;
    public GridPosition second;

    public GridPositionPair(int x1, int y1, int x2, int y2)
    {
        first = new GridPosition(x1, y1);
        second = new GridPosition(x2, y2);
    }

    public override bool Equals(object obj)
    {
        return obj is GridPositionPair && this == (GridPositionPair)obj;
    }

    public override int GetHashCode()
    {
        // Addition commutes, so both orders hash alike, as the equality needs: (0,0)-(1,0) gives 0
        // + 397 = 397 either way.
        return first.GetHashCode() + second.GetHashCode();
    }

    public static bool operator ==(GridPositionPair p1, GridPositionPair p2)
    {
        // Matches in the given order or crossed, so a swap equals its reverse.
        return (p1.first == p2.first && p1.second == p2.second) ||
               (p1.first == p2.second && p1.second == p2.first);
    }

    public static bool operator !=(GridPositionPair p1, GridPositionPair p2)
    {
        return !(p1 == p2);
    }
}
