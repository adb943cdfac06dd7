using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Raised once per block type after a clear, with how many blocks of that type went; three of type
/// 2 and four of type 0 give (2, 3) and (0, 4).
/// </summary>
public delegate void OnBlocksDestroy(int type, int count);

/// <summary>
/// Init fetches MatchChecker with GetComponent, so it has to sit on the same object.
/// </summary>
[RequireComponent(typeof(MatchChecker))]
public class BoardController : AManager<BoardController>
{
	protected bool hintCoroutineIsRunning = false;
	protected IEnumerator hintCoroutine;
	
	protected GameObject blockPrefab; // the prefab block

	protected GameObject cellBg; // BG gameobject
	
	protected BoardGrid board;

	// the grid of blocks
	protected Block[,] blockGrid;

	// selected block
	protected Block selectedBlock;
	 public Block[,] BlockGrid { get { return blockGrid; } }

	// focus on this block
	protected Block movingBlock;
	public Block SelectedBlock { get { return selectedBlock; } private set { selectedBlock = value; } }
	
	protected MatchChecker matchCheck; // match checker helper
	
	protected float moveDelay = 0.15f;
	
	protected float shuffleDelay = 0.25f;
	protected float createEmptyDelay = 0.5f;
	
	protected float noMovesDelay = 1;
	
	/// <summary>
	/// Holds the swap pair copied from matchCheck.Hint, shaken as a hint.
	/// </summary>
	protected Block[] hintBlocks = new Block[2];
	
	
	/// <summary>
	/// Gates every drag handler. It is cleared once a swap starts and set again when a swap is
	/// undone or PLAYER_TURN begins.
	/// </summary>
	public bool CanMove{get;set;}
	
	public event OnBlocksDestroy onBlocksDestroy;
	
	protected override void Init()
	{
		board = AManager<BoardGrid>.Instance;
		matchCheck = GetComponent<MatchChecker>();
		

		base.Init();
	}
	
	private void Start()
	{
		// The grid is built before input opens.
		CreateMach3Grid();
		CanMove = true;
	}

	public void SubscribeToBattleContorller()
	{
		AManager<BattleController>.Instance.StateMachine.onPhaseChange += OnPhaseChange;
	}
	
	/// <summary>
	/// Random all blocks and put them to grid one by one
	/// </summary>
	protected void GenerateRandomGrid()
	{
		// A grid rolled again replaces the blocks of the last roll.
		if (blockGrid != null)
			foreach (Block b in blockGrid)
				UnityEngine.Object.Destroy(b.gameObject);
		
		// Indexed [column, row]. Row 0 sits at y 0 and each row above is YOffset higher.
		blockGrid = new Block[board.Width, board.Height];
		Vector3 cur = new Vector3(0, 0, 0);
		
		for (int r = 0; r < board.Height; r++)
		{
			for (int c = 0; c < board.Width; c++)
			{
				// CreateBlock hands back the next x, so with XOffset 1.5 a row lands at 0, 1.5, 3
				// and so on.
				cur = CreateBlock(c, r, cur);
			}
			cur.y += board.YOffset;
			cur.x = 0;
		}
	}
	
	/// <summary>
	/// Create new block from prefab at specified position
	/// decorate with other components
	/// </summary>
	protected Vector3 CreateBlock(int x, int y, Vector3 pos)
	{
		GameObject prefab = Instantiate(blockPrefab, pos, Quaternion.identity) as GameObject;
		prefab.transform.SetParent(this.transform);
		AddBlockToGrid(prefab, x, y);
		pos.x += board.XOffset;
		return pos;
	}
	
	protected void SetBlockSprite(GameObject block)
	{
		block.GetComponent<Block>().UpdateBlockSprite();
	}
	
	
	/// <summary>
	/// Takes a fresh block (of a specific class type); adds it to the block array; sets its position
	/// </summary>
	/// <param blockToAdd="block"></param>
	/// <param x="x"></param>
	/// <param y="y"></param>
	protected virtual void AddBlockToGrid(GameObject block, int x, int y)
	{
		Block toAdd = block.GetComponent<Block>();
		toAdd.Position = new GridPosition(x, y);
		
		toAdd.Type = Random.Range(0, board.Types); 
		
		SetBlockSprite(block);
		blockGrid[x, y] = toAdd;
	}
	
	/// <summary>
	/// Place BG blocks on field
	/// </summary>
	protected void GenerateGridBG()
	{
		// z 1 keeps cell backgrounds on a different depth from the blocks, which start at z 0.
		Vector3 cur = new Vector3(0, 0, 1);
		
		for (int r = 0; r < board.Height; r++)
		{
			for (int c = 0; c < board.Width; c++)
			{
				cur = AddCellBg(cur);
			}
			
			cur.y += board.YOffset;
			cur.x = 0;
		}
	}
	
	protected Vector3 AddCellBg(Vector3 pos)
	{
		GameObject prefab = Instantiate(cellBg);
		prefab.transform.SetParent(this.transform);
		prefab.transform.position = pos;
		pos.x += board.XOffset;
		return pos;
	}
	
	/// <summary>
	/// Select block to moving
	/// </summary>
	/// <param block="block"></param>
	public void BeginDrag(GridPosition gp)
	{
		if (!CanMove)
			return;
		
		if (!ValidateGridPosition(gp))
			return;
		
		// The hint shake stops as soon as the player grabs a block.
		DeSelectHintBlocks(false);
		SelectedBlock = blockGrid[gp.x, gp.y];
	}
	
	/// <summary>
	/// Move block to drag position
	/// </summary>
	public void OnDrag(GridPosition gp)
	{
		if (!CanMove)
			return;
		
		if (!ValidateGridPosition(gp))
			return;
		
		if (SelectedBlock == null)
			return;
		
		// Only the sign of the change on each axis counts, not how far the pointer went.
		int dir = GetDirection(gp);
		
		if (dir == -1)
			return;
		
		// The first directional move only records the neighbour. Any later one resets both targets
		// and finishes the drag through OnEndDrag.
		if (movingBlock == null)
			movingBlock = GetBlockOnDirection((Direction)dir);
		else
		{
			Block dirBlock = GetBlockOnDirection((Direction)dir);
			
			movingBlock.MoveTo = movingBlock.Position;
			SelectedBlock.MoveTo = SelectedBlock.Position;
			
			this.movingBlock = dirBlock;
			
			OnEndDrag(gp);
		}
	}
	
	/// <summary>
	/// Try to move selected block in dragged direction
	/// </summary>
	public void OnEndDrag(GridPosition gp)
	{
		if (!CanMove)
			return;
		
		if (SelectedBlock == null)
			return;
		
		// Releasing over the grabbed cell cancels the selection without a swap.
		if (SelectedBlock.Position == gp)
		{
			SelectedBlock = null;
			return;
		}
		
		int dir = GetDirection(gp);
		
		// This local hides the field of the same name; the field is cleared below through this.
		Block movingBlock = GetBlockOnDirection((Direction)dir);
		if (movingBlock == null)
			return;
		
		// StartCoroutine runs TrySwapBlocks up to its first yield right away. The grid swap and
		// the new Positions are therefore in place when the next two lines aim each block at its
		// new cell.
		StartCoroutine(TrySwapBlocks(SelectedBlock, movingBlock));
		
		SelectedBlock.MoveTo = SelectedBlock.Position;
		movingBlock.MoveTo = movingBlock.Position;
		SelectedBlock = this.movingBlock = null;
		
		// Input stays locked until TrySwapBlocks either undoes the swap or hands over to
		// BLOCK_ROUTINES.
		CanMove = false;
	}
	
	/// <summary>
	/// Swap two blocks
	/// </summary>
	/// <param name="p1"></param>
	/// <param name="p2"></param>
	public void SwapBlocks(GridPosition p1, GridPosition p2)
	{
		// This goes through the drag path, so it does nothing while CanMove is false.
		SelectedBlock = blockGrid[p1.x, p1.y];
		OnEndDrag(p2);
	}
	
	/// <summary>
	/// Destroy blocks list
	/// </summary>
	/// <param blocksToDestroyock="block"></param>
	protected void DestroyRoutine(List<Block> blocksToDestroy)
	{
		// An empty list hands the turn back to the player. Otherwise clearing starts the
		// drop-and-refill chain.
		if (blocksToDestroy.Count > 0)
		{
			// Counts are taken before Destroy, while every block still reports its type.
			Dictionary<int, int> blocksDestroyed = new Dictionary<int, int>();
			
			foreach (Block b in blocksToDestroy)
			{
				if (blocksDestroyed.ContainsKey(b.Type))
					blocksDestroyed[b.Type]++;
				else
					blocksDestroyed.Add(b.Type, 1);
			}
			
			foreach (Block b in blocksToDestroy)
			{
				b.Destroy();
				// ShuffleColumn and CreateEmptyRoutine look for these null cells.
				blockGrid[b.Position.x, b.Position.y] = null;
			}
			
			foreach(int i in blocksDestroyed.Keys)
				if (onBlocksDestroy != null)
					onBlocksDestroy(i, blocksDestroyed[i]);
			
			StartCoroutine(ShuffleRoutine());
			
		}
		else
			AManager<BattleController>.Instance.StateMachine.SwitchPhase(BattlePhase.PLAYER_TURN);
	}
	
	
	
	protected void OnPhaseChange(BattlePhase newPhase)
	{
		switch (newPhase)
		{
			case BattlePhase.PLAYER_TURN:
				CanMove = true;
				
				// When a PlayerBot exists, its turn takes the place of the hint.
				if (AManager<PlayerBot>.Exist)
				{
					AManager<PlayerBot>.Instance.PlayerBotTurn();
				}
				else
				{
					
					if (!hintCoroutineIsRunning)
						StartCoroutine(hintCoroutine = HintCoroutine(Constants.Blocks.HINT_DELAY));
				}
				break;
				
			case BattlePhase.BLOCK_ROUTINES:
				// Hint blocks may be among those about to be destroyed, so their references are
				// dropped first, and a hint still waiting stops, so the next turn starts its own.
				ClearHintBlocks();
				if (hintCoroutineIsRunning)
				{
					StopCoroutine(hintCoroutine);
					hintCoroutineIsRunning = false;
				}
				DestroyRoutine(FindAllMatches());
				break;
				
			case BattlePhase.DAMAGE_TO_ENEMY:
				break;
				
			case BattlePhase.ENEMY_TURN:
				break;
				
			case BattlePhase.ENDING:
				break;
				
			case BattlePhase.NO_MOVES:
				StartCoroutine(NoMovesCoroutine());
				break;
		}
	}
	
	#region ROUTINES
	
	/// <summary>
	/// try to find a match when we perform a swap
	/// don't try to refind a match if we make a swap back regardless if match occurs
	/// </summary>
	/// <param block="_1"></param>
	/// <param block="_2"></param>
	/// <returns></returns>
	protected IEnumerator TrySwapBlocks(Block b_1, Block b_2)
	{
		
		AManager<AudioSystem>.Instance.OnBlockMove(0.9f);
		
		SwapBlocks(b_1, b_2);
		
		// Waits until either block's MoveTo becomes BadPosition.
		while (b_1.MoveTo != GridPosition.BadPosition && b_2.MoveTo != GridPosition.BadPosition)
		{
			yield return null;
		}
		
		yield return new WaitForSeconds(moveDelay);
		
		// A swap counts only if one of the two moved blocks now sits in a line of three or more.
		if (matchCheck.FindMatch(blockGrid, b_1.Position).Count < 3 &&
		   matchCheck.FindMatch(blockGrid, b_2.Position).Count < 3)
		{
			// Targets are set to the old cells before the grid swap back, because SwapBlocks
			// rewrites Position.
			b_1.MoveTo = b_2.Position;
			b_2.MoveTo = b_1.Position;
			SwapBlocks(b_1, b_2);
			
			yield return new WaitForSeconds(moveDelay);
			CanMove = true;
		}
		else
		{
			// BLOCK_ROUTINES clears, ShuffleRoutine drops and CreateEmptyRoutine refills, possibly
			// returning here, until no line remains.
			AManager<BattleController>.Instance.StateMachine.SwitchPhase(BattlePhase.BLOCK_ROUTINES);
			CanMove = false;
		}
	}
	
	/// <summary>
	///     in this coroutine we shuffle blocks to the bottom part of the grid
	/// </summary>
	/// <returns></returns>
	protected IEnumerator ShuffleRoutine()
	{
		yield return new WaitForSeconds(shuffleDelay);
		
		// One column is settled per frame.
		for (int column = 0; column < board.Width; column++)
		{
			ShuffleColumn(column);
			yield return null;
		}
		
		yield return new WaitForSeconds(moveDelay);
		
		AManager<AudioSystem>.Instance.OnStonesFall(0.9f);
		
		StartCoroutine(CreateEmptyRoutine());
	}
	
	/// <summary>
	/// find and create new blocks to fill gaps in grid
	/// </summary>
	/// <returns></returns>
	protected IEnumerator CreateEmptyRoutine()
	{
		for (int x = 0; x < board.Width; x++)
		{
			for (int y = 0; y < board.Height; y++)
			{
				// After the drop the empty cells are the tops of columns, filled bottom-up with
				// one new block per frame.
				if (blockGrid[x, y] == null)
				{
					blockGrid[x, y] = GetRandomBlock(x, y);
					blockGrid[x, y].Fall();
					yield return null;
				}
			}
		}
		
		// Any non-empty match list holds at least three blocks, so this means the refill made a
		// line.
		if (FindAllMatches().Count >= 3)
		{
			yield return new WaitForSeconds(createEmptyDelay);
			AManager<BattleController>.Instance.StateMachine.SwitchPhase(BattlePhase.BLOCK_ROUTINES);
		}
		else
		{
			// With no line left, a possible move lets the turn go on; without one, the board is
			// rebuilt through NO_MOVES.
			if(matchCheck.CheckMatchPosibilities(blockGrid)) 
				AManager<BattleController>.Instance.StateMachine.SwitchPhase(BattlePhase.DAMAGE_TO_ENEMY);
			else
				AManager<BattleController>.Instance.StateMachine.SwitchPhase(BattlePhase.NO_MOVES);
		}
	}
	
	protected IEnumerator NoMovesCoroutine()
	{
		yield return new WaitForSeconds(noMovesDelay);
		
		AManager<AudioSystem>.Instance.OnNoMovesFall(0.9f);
		
		
		for (int x = 0; x < AManager<BoardGrid>.Instance.Width; x++)
		{
			for (int y = 0; y < AManager<BoardGrid>.Instance.Height; y++)
			{
				// Every cell must hold a block here. The whole grid is emptied so
				// CreateEmptyRoutine refills all of it.
				blockGrid[x, y].FallDown();
				blockGrid[x, y] = null;
				
				yield return null;
			}
		}
		StartCoroutine(CreateEmptyRoutine());
	}
	
	
	/// <summary>
	/// Show hint to player
	/// </summary>
	protected IEnumerator HintCoroutine(float delay)
	{
		yield return null;
		
		// The flag keeps a second call from running alongside one that is already waiting.
		if (!hintCoroutineIsRunning)
		{
			hintCoroutineIsRunning = true;
			
			// check for posible matches
			if (matchCheck.Hint.Count < 2 && !matchCheck.CheckMatchPosibilities(blockGrid))
			{
				AManager<BattleController>.Instance.Phase = BattlePhase.NO_MOVES;
				yield return null;
			}
			
			if (matchCheck.Hint.Count == 2)
			{
				for (int i = 0; i < hintBlocks.Length; i++)
				{
					hintBlocks[i] = blockGrid[matchCheck.Hint[i].x, matchCheck.Hint[i].y];
				}
			}
			
			yield return new WaitForSeconds(delay);
			
			//shake hint blocks
			DeSelectHintBlocks(true);
			
			hintCoroutineIsRunning = false;
		}
	}
	
	#endregion
	
	
	
	
	#region HELPERS
	
	/// <summary>
	/// validating grid position
	/// </summary>
	/// <param name="gp"></param>
	/// <returns></returns>
	protected bool ValidateGridPosition(GridPosition gp)
	{
		if (gp.x < 0 || gp.x >= board.Width)
			return false;
		
		if (gp.y < 0 || gp.y >= board.Height)
			return false;
		
		return true;
	}
	
	/// <summary>
	/// Get direction that player dragged
	/// </summary>
	/// <param name="gp"></param>
	/// <returns></returns>
	protected int GetDirection(GridPosition gp)
	{
		if (SelectedBlock == null)
			return -1;
		
		int dx = gp.x - SelectedBlock.Position.x;
		int dy = gp.y - SelectedBlock.Position.y;
		
		// Vertical change is tested first, so a diagonal drag counts as NORTH or SOUTH.
		if (dy > 0) return (int)Direction.NORTH;
		if (dy < 0) return (int)Direction.SOUTH;
		if (dx > 0) return (int)Direction.EAST;
		if (dx < 0) return (int)Direction.WEST;
		return -1;
	}
	
	/// <summary>
	/// Gets block at specified direction to selected block
	/// </summary>
	/// <param name="dir"></param>
	/// <returns></returns>
	protected Block GetBlockOnDirection(Direction dir)
	{
		if (SelectedBlock == null)
			return null;
		
		int x = SelectedBlock.Position.x;
		int y = SelectedBlock.Position.y;
		
		switch (dir)
		{
			case Direction.NORTH:
				y++; break;
			case Direction.SOUTH:
				y--; break;
			case Direction.EAST:
				x++; break;
			case Direction.WEST:
				x--; break;
		}
		
		// An off-grid neighbour gives null, which OnEndDrag treats as no swap.
		if (x < 0 || x >= board.Width || y < 0 || y >= board.Height)
			return null;
		
		return blockGrid[x, y];
	}
	#endregion
	
	
	
	#region GRID_SHUFFLING
	
	protected void CreateMach3Grid()
	{
		blockPrefab = AManager<AngoriaAssetsStore>.Instance.GetBlockPrefab();
		cellBg = AManager<AngoriaAssetsStore>.Instance.GetCellBgPrefab();
		
		GenerateGridBG();
		
		// we create a random grid, if it doesn't have 
		// possible matches we create again till we get grid with a possible match
		int attempts = 10;
		// After ten rolls the last grid is kept, even if it has no possible move.
		do
		{
			GenerateRandomGrid();
			// Types are rerolled so the board starts with no line of three.
			GridWithoutMatches();
			if(--attempts <= 0)
				break;
		} while (!matchCheck.CheckMatchPosibilities(blockGrid));
	}
	
	/// <summary>
	///  place new block after destroy and shuffle
	/// </summary>
	/// <param block="x"></param>
	/// <param block="y"></param>
	/// <returns></returns>
	protected virtual Block GetRandomBlock(int x, int y)
	{
		//instantiate prefab
		Vector3 offsets = new Vector3(board.XOffset * x, board.YOffset * y);
		// Same layout as GenerateRandomGrid: cell (2, 3) with offsets of 1.5 lands at (3, 4.5, 0).
		GameObject prefab = Instantiate(blockPrefab, offsets, Quaternion.identity) as GameObject;
		Block blockComponent = prefab.GetComponent<Block>();
		
		blockComponent.Position = new GridPosition(x, y);
		// random type and set sprite
		blockComponent.Type = Random.Range(0, board.Types);
		SetBlockSprite(prefab);
		prefab.transform.SetParent(this.transform);  
		return blockComponent;
	}
	
	/// <summary>
	/// shuffle blocks to bottom part of column
	/// find closest block and set it move to gap
	/// </summary>
	/// <param name="column"></param>
	protected void ShuffleColumn(int column)
	{
		int x = column;
		
		// Works bottom-up, moving each block to the lowest free cell: a column A, null, null, B, C
		// becomes A, B, C, null, null.
		for (int y = 0; y < board.Height; y++)
		{
			// if there block is empty we need to find the closest block above to shuffle it
			Block b_1 = blockGrid[x, y];
			if (b_1 != null)
				continue;
			
			int y2 = y;
			while (b_1 == null && y2 < board.Height)
			{
				// Post-increment leaves y2 one past the row of the block found.
				b_1 = blockGrid[x, y2++];
			}
			
			// With no block above, the rest of the column stays empty for CreateEmptyRoutine.
			if(y2 >= board.Height && b_1 == null) continue;
			
			blockGrid[b_1.Position.x, b_1.Position.y] = null;
			b_1.MoveTo = b_1.Position = new GridPosition (x, y);
			
			blockGrid[x, y] = b_1;
		}
	}
	
	
	/// <summary>
	/// Find matches in entire grid
	/// </summary>
	/// <returns></returns>
	protected List<Block> FindAllMatches()
	{
		List<Block> foundMatches = new List<Block>();
		
		for (int x = 0; x < board.Width; x++)
		{
			for (int y = 0; y < board.Height; y++)
			{
				List<Block> match = matchCheck.FindMatch(blockGrid, new GridPosition(x, y));
				// Except drops blocks already found, so a block in two crossing lines is counted
				// and destroyed once.
				foundMatches.AddRange(match.Except(foundMatches));
			}
		}
		
		return foundMatches;
	}
	
	/// <summary>
	/// Swap two blocks in grid
	/// </summary>
	/// <param name="a"></param>
	/// <param name="b"></param>
	protected void SwapBlocks(Block a, Block b)
	{
		int xA = a.Position.x;
		int yA = a.Position.y;
		Block temp = this.blockGrid[xA, yA];
		
		int xB = b.Position.x;
		int yB = b.Position.y;
		blockGrid[xA, yA] = blockGrid[xB, yB];
		blockGrid[xB, yB] = temp;
		
		// Positions are rewritten to the new cells, so both blocks must be non-null.
		this.blockGrid[xA, yA].Position = new GridPosition(xA, yA);
		this.blockGrid[xB, yB].Position = new GridPosition(xB, yB);
	}
	
	/// <summary>
	/// Replace blocks with new one
	/// </summary>
	/// <param name="blocksToReplace"></param>
	protected void ReplaceMatchBlocks(List<Block> blocksToReplace)
	{
		foreach (Block blockToReplace in blocksToReplace)
		{
			
			int type = Random.Range(0, AManager<BoardGrid>.Instance.Types);
			

			blockToReplace.Type = type;
			blockToReplace.UpdateBlockSprite();

			// The same object stays in its cell; only its type and sprite change.
			blockGrid[blockToReplace.Position.x, blockToReplace.Position.y] = blockToReplace;
		}
	}
	
	/// <summary>
	/// Re-roll matched blocks until the grid has no matches
	/// </summary>
	protected void GridWithoutMatches()
	{
		List<Block> foundMatches = FindAllMatches();
		int buffer = 1000;
		
		// At most 1000 rerolls are made; if they run out, some lines may remain.
		while (foundMatches.Count >= 3 && buffer > 0)
		{
			ReplaceMatchBlocks(foundMatches);
			foundMatches = FindAllMatches();
			buffer--;
		}
		
	}
	#endregion
	
	
	
	#region NEW_HINT
	
	/// <summary>
	/// De oselect hint blocks
	/// </summary>
	/// <param name="select"></param>
	protected void DeSelectHintBlocks(bool select)
	{
		for (int i = 0; i < hintBlocks.Length; i++)
		{
			if (hintBlocks[i] != null)
			{
				// true shakes the blocks and false stops them.
				if (select)
					hintBlocks[i].Shake();
				else
					hintBlocks[i].DontShake();
			}
		}
	}
	
	/// <summary>
	/// Clear hint blocks
	/// </summary>
	protected void ClearHintBlocks()
	{
		for (int i = 0; i < hintBlocks.Length; i++)
		{
			if (hintBlocks[i] != null)
				hintBlocks[i].DontShake();
			// Entries are nulled too, so later calls don't reach destroyed blocks.
			hintBlocks[i] = null;
		}
	}
	#endregion
	
}
