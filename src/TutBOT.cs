using System.Collections.Generic;

/// <summary>
/// The tutorial's enemy: every enemy turn it destroys the blocks the tutorial set, until they are
/// cleared.
/// </summary>
public class TutBOT : IPvPBot
{
	private readonly Dictionary<UnitType, int> hits = new Dictionary<UnitType, int>();

	public PvPBotDificulty Difficulty
	{
		get { return PvPBotDificulty.EASY; }
	}

	public Dictionary<UnitType, int> GetDestoryedBlocks()
	{
		return new Dictionary<UnitType, int>(hits);
	}

	public void SetBotHits(KeyValuePair<UnitType, int> hit)
	{
		hits.Clear();
		hits.Add(hit.Key, hit.Value);
	}

	public void ClearBotHits()
	{
		hits.Clear();
	}
}
