using System.Collections.Generic;

/// <summary>
/// The enemy's side of the board: on each enemy turn it tells how many blocks of each type it
/// destroyed.
/// </summary>
public interface IPvPBot
{
	PvPBotDificulty Difficulty { get; }

	Dictionary<UnitType, int> GetDestoryedBlocks();
}
