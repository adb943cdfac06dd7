/*
 * Battle quest settings: enemy units, per-type goal counters, fight cost and bot difficulty.
 */
using System.Collections.Generic;

public class BattleQuestInfo : QuestRequirementInfo {
	public List<UnitData> enemies;
	public List<TypeIntPair> info;
	public List<Resource> cost;
	public PvPBotDificulty difficulty;

}
