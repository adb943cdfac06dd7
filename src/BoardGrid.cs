/// <summary>
/// Size of the battle board, spacing of its cells and the number of block types (one per fighting
/// unit type).
/// </summary>
public class BoardGrid : AManager<BoardGrid>
{
	public int width = 7;
	public int height = 7;
	public int types = 5;
	public float xOffset = 1f;
	public float yOffset = 1f;

	public int Width { get { return width; } }
	public int Height { get { return height; } }
	public int Types { get { return types; } }
	public float XOffset { get { return xOffset; } }
	public float YOffset { get { return yOffset; } }
}
