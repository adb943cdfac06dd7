using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The tutorial's board: a fixed start grid (its hints point at the type 2 line made by swapping
/// (5, 2) with (4, 2), then at the column made by swapping (0, 4) with (0, 3)); new blocks come
/// from tutotialDropBlocks first and are random otherwise.
/// </summary>
public class TutorialBoardController : BoardController
{
	// block types of the start grid, one string a row, bottom row (y = 0) first
	private static readonly string[] startGrid =
	{
		"4114331",
		"2411443",
		"2122121",
		"0104410",
		"2043340",
		"0314041",
		"1403003"
	};

	public Queue<int> tutotialDropBlocks = new Queue<int>();

	// random drops leave these types out, so only the queued drops bring them
	private int[] dropTypesBlocks = new int[0];

	public new static TutorialBoardController Instance
	{
		get
		{
			if (instance == null)
				new GameObject(typeof(TutorialBoardController).Name).AddComponent<TutorialBoardController>();

			return (TutorialBoardController)instance;
		}
	}

	public Block[,] Blocks
	{
		get { return blockGrid; }
	}

	public void SetDropTypesBlocks(int[] types)
	{
		dropTypesBlocks = types;
	}

	protected override void AddBlockToGrid(GameObject block, int x, int y)
	{
		base.AddBlockToGrid(block, x, y);
		blockGrid[x, y].Type = startGrid[y][x] - '0';
		SetBlockSprite(block);
	}

	protected override Block GetRandomBlock(int x, int y)
	{
		Block block = base.GetRandomBlock(x, y);

		if (tutotialDropBlocks.Count > 0)
		{
			block.Type = tutotialDropBlocks.Dequeue();
		}
		else
		{
			List<int> types = Enumerable.Range(0, board.Types).Except(dropTypesBlocks).ToList();
			block.Type = types[Random.Range(0, types.Count)];
		}

		block.UpdateBlockSprite();
		return block;
	}
}
