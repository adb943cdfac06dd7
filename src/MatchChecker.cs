/*
 * Finds runs of three or more same-typed blocks on a block grid and tests which swaps of two
 * neighbouring blocks would make such a run. FindMatch measures the horizontal and vertical runs
 * through one cell. CheckSwapBlocks swaps two cells in the array, runs FindMatch on both cells and
 * swaps them back, so the grid's slots end as they started. CheckMatchPosibilities stops at the
 * first swap that works, while FindBestTurns collects every working swap and keeps the largest one
 * for each block type. Each working trial swap overwrites the two positions in Hint.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MatchChecker : MonoBehaviour
{
	/// <summary>
	/// get a block, return that blocks line of block of same type
	/// </summary>
	/// <param block="block"></param>
	/// <returns></returns>
	public List<Block> FindMatch(Block[,] grid, GridPosition gp)
	{
		List<Block> foundBlocks = new List<Block>();
		// An empty cell is never part of a run, so it returns an empty list.
		if (grid[gp.x, gp.y] == null)
			return foundBlocks;
		
		foundBlocks.Add(grid[gp.x, gp.y]);

		int type = grid[gp.x, gp.y].Type;

		for (int x = gp.x - 1; x >= 0; x--)
		{
			if (x < 0)
				break;
			
			if (grid[x, gp.y] != null && grid[x, gp.y].Type == type)
				foundBlocks.Add(grid[x, gp.y]);
			else
				break;
		}

		for (int x = gp.x + 1; x < AManager<BoardGrid>.Instance.Width; x++)
		{
			if (x > AManager<BoardGrid>.Instance.Width)
				break;

			if (grid[x, gp.y] != null && grid[x, gp.y].Type == type)
				foundBlocks.Add(grid[x, gp.y]);
			else
				break;
		}

		// Check column
		List<Block> vertical = new List<Block>();
		vertical.Add(grid[gp.x, gp.y]);

		for (int y = gp.y + 1; y < AManager<BoardGrid>.Instance.Height; y++)
		{
			if (y >= AManager<BoardGrid>.Instance.Height)
				break;

			if (grid[gp.x, y] != null && grid[gp.x, y].Type == type)
				vertical.Add(grid[gp.x, y]);
			else
				break;
		}

		for (int y = gp.y - 1; y >= 0; y--)
		{
			if (y < 0)
				break;

			if (grid[gp.x, y] != null && grid[gp.x, y].Type == type)
				vertical.Add(grid[gp.x, y]);
			else
				break;
		}

		// A run counts only at three or more blocks. If both runs qualify, they share the centre
		// block, and Except keeps it from being added twice. For example, a horizontal run of 3
		// and a vertical run of 3 give 5 blocks.
		List<Block> allFound = new List<Block>();
		if (vertical.Count >= 3)
		{
			if (foundBlocks.Count >= 3)
			{
				allFound.AddRange(foundBlocks);
				allFound.AddRange(vertical.Except(allFound));
			}
			else
			{
				allFound.AddRange(vertical);
			}
		}
		else
		{
			if (foundBlocks.Count >= 3)
				allFound.AddRange(foundBlocks);
		}

		return allFound;
	}

	/// <summary>
	/// Holds the two positions of the last working swap that CheckSwapBlocks found, in either scan.
	/// </summary>
	private List<GridPosition> hint = new List<GridPosition>(2);
    
	public List<GridPosition> Hint { get { return hint; } protected set { hint = value; } }
    
	/// <summary>
	/// Checks for any possible match on the grid
	/// this is done to go trough my way of using randomized grids, in case we cant find a random grid with
	/// possible matches.
	/// </summary>
	/// <param block="grid"></param>
	/// <returns></returns>
	public bool CheckMatchPosibilities(Block[,] grid)
	{
		int columns = AManager<BoardGrid>.Instance.Width;
		int rows = AManager<BoardGrid>.Instance.Height;

		// Array.Clone makes a shallow copy, so the trial swaps move slots in the copy but still
		// use the same Block objects.
		Block[,] clone = (Block[,])grid.Clone();

		// The scan runs either from the first cell or from the last cell, chosen at random.
		// Because the search stops at the first working swap, this changes which swap ends up in
		// Hint.
		bool direct = Random.Range(0,2) < 1;

		if(direct)
		{
			for (int c = 0; c < columns; c++)
			{
				for (int r = 0; r < rows; r++)
				{
					if(CheckFourDirectionsForMatchPossible(clone, c, r))
						return true;
				}
			}
		}
		else
		{
			for (int c = columns-1; c >= 0; c--)
			{
				for (int r = rows-1; r >= 0; r--)
				{
					if(CheckFourDirectionsForMatchPossible(clone, c, r))
						return true;
				}
			}	
		}
		
		return false;
	}
	
	/// <summary>
	/// Finds the best turn for every block type
	/// </summary>
	public TurnMatch[] FindBestTurns(Block[,] grid)
	{
		int columns = grid.GetLength(0);
		int rows = grid.GetLength(1);

		Dictionary<GridPositionPair, List<Block>> foundMatches = new Dictionary<GridPositionPair, List<Block>>();

		for (int c = 0; c < columns; c++)
		{
			for (int r = 0; r < rows; r++)
			{
				// Only the first list found for a key is kept, so a later scan that produces an
				// equal key does not replace it.
				Dictionary<GridPositionPair, List<Block>> directions = GetBlocksForDirections(grid, c, r);
				foreach (GridPositionPair gpp in directions.Keys)
				{
					if (!foundMatches.ContainsKey(gpp))
						foundMatches.Add(gpp, directions[gpp]);
				}
			}
		}

		TurnMatch[] turnMatches = new TurnMatch[AManager<BoardGrid>.Instance.Types];

		for (int i = 0; i < AManager<BoardGrid>.Instance.Types; i++)
		{
			GridPositionPair bestPair = GridPositionPair.BadPair;
			// The first block of each list is the block moved into the first cell that formed a
			// run, so its Type is the type that run matches. Only a strictly larger count replaces
			// the current best, so on a tie the earliest pair wins.
			foreach (KeyValuePair<GridPositionPair, List<Block>> block in foundMatches)
			{
				if (block.Value.First().Type == i)
				{
					if (bestPair == GridPositionPair.BadPair)
						bestPair = block.Key;
					else
					{
						if (foundMatches[bestPair].Count < block.Value.Count)
							bestPair = block.Key;
					}
				}
			}

			// A type with no working swap gets BadPair and a count of 0.
			turnMatches[i] = new TurnMatch(bestPair, bestPair == GridPositionPair.BadPair ? 0 : foundMatches[bestPair].Count, (UnitType)i);
		}

		return turnMatches;
	}
	
	/// <summary>
	/// Collects the matches for swaps with the four neighbours of a cell
	/// </summary>
	Dictionary<GridPositionPair, List<Block>> GetBlocksForDirections(Block[,] grid, int x, int y)
	{
		Dictionary<GridPositionPair, List<Block>> foundedSwaps = new Dictionary<GridPositionPair, List<Block>>();

		int w = x - 1;
		if (w >= 0) AddToDict(new GridPositionPair(x,y,w,y), CheckSwapBlocks(grid, grid[x, y], grid[w, y]), foundedSwaps);
        
		int e = x + 1;
		if (e < AManager<BoardGrid>.Instance.Width) AddToDict(new GridPositionPair(x,y,e,y), CheckSwapBlocks(grid, grid[x, y], grid[e, y]), foundedSwaps);
        
		int n = y + 1;
		if (n < AManager<BoardGrid>.Instance.Height) AddToDict(new GridPositionPair(x,y,x,n), CheckSwapBlocks(grid, grid[x, y], grid[x, n]), foundedSwaps);
        
		int s = y - 1;
		if (s >= 0) AddToDict(new GridPositionPair(x,y,x,s), CheckSwapBlocks(grid, grid[x, y], grid[x, s]), foundedSwaps);

		return foundedSwaps;
	}

	void AddToDict(GridPositionPair gpp, List<Block> blocks, Dictionary<GridPositionPair, List<Block>> dict)
	{
		if (blocks != null && !dict.ContainsKey(gpp))
			dict.Add(gpp, blocks);
	}

	bool CheckFourDirectionsForMatchPossible(Block[,] grid, int x, int y)
	{
		int w = x - 1;
		if (w >= 0 && CheckSwapBlocks(grid, grid[x, y], grid[w, y]) != null)
			return true;
        
		int e = x + 1;
		if (e < AManager<BoardGrid>.Instance.Width && CheckSwapBlocks(grid, grid[x, y], grid[e, y]) != null)
			return true;
        
		int n = y + 1;
		if (n < AManager<BoardGrid>.Instance.Height && CheckSwapBlocks(grid, grid[x, y], grid[x, n]) != null)
			return true;
        
		int s = y - 1;
		if (s >= 0 && CheckSwapBlocks(grid, grid[x, y], grid[x, s]) != null)
			return true;

		return false;
	}

	List<Block> CheckSwapBlocks(Block[,] grid, Block a, Block b)
	{
		// Swapping two blocks of the same type leaves the grid the same, so it cannot make a new
		// run.
		if (a.Type == b.Type)
			return null;

		SwapBlocks(grid, a, b);

		// The blocks keep their old Position values while the slots are swapped, so a.Position now
		// names the cell that holds b. The two calls therefore check both swapped cells.
		List<Block> matchA = FindMatch(grid, a.Position);
		List<Block> matchB = FindMatch(grid, b.Position);

		if (matchA.Count >= 3 || matchB.Count >= 3)
		{
			SwapBlocks(grid, a, b);
			AddToHint(a.Position, b.Position);
			
			List<Block> foundMatches = new List<Block>();
			foundMatches.AddRange(matchA);
			// The two runs are of different types, so no block appears in both lists.
			foundMatches.AddRange(matchB);
            
			return foundMatches;
		}

		SwapBlocks(grid, a, b);
		return null;
	}

	void SwapBlocks(Block[,] grid, Block a, Block b)
	{
		// Only the array slots are swapped. Each block's Position is set back to the value it had
		// before, so a second call with the same blocks undoes the first.
		GridPosition aGp = a.Position;
        GridPosition bGp = b.Position;
		Block temp = grid[aGp.x, aGp.y];

		grid[aGp.x, aGp.y] = grid[bGp.x, bGp.y];
		grid[bGp.x, bGp.y] = temp;

		a.Position = aGp;
		b.Position = bGp;
	}

	void AddToHint(GridPosition p_1, GridPosition p_2)
	{
		hint.Clear();
		hint.Add(p_1);
		hint.Add(p_2);
	}

}

/// <summary>
/// Describes one candidate swap: the pair of positions to swap, how many blocks it matches, and the
/// block type cast from the type index.
/// </summary>
public class TurnMatch
{
	public GridPositionPair turn;
	public int matchBlocks;
	public UnitType type;

	public TurnMatch(GridPositionPair turns, int blockCount, UnitType t)
	{
		turn = turns;
		matchBlocks = blockCount;
		type = t;
	}
}
