using System.Collections.Generic;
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

	/// <summary>
	/// The types of the tutorial's queued drops. Random drops keep every type: left out, they would be missing from
	/// the tutorial's last fight, which the player finishes on their own, and a team of one such unit could not win it.
	/// </summary>
	public void SetDropTypesBlocks(int[] types)
	{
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

		block.UpdateBlockSprite();
		return block;
	}
}
