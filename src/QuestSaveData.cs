/*
 * Save container for finished and in-progress quests; Merge folds another snapshot into this one.
 */
using System;
using System.Collections.Generic;

public class QuestSaveData {
	public List<AQuest> finishedQuests;
	public List<AQuest> inProgress;

	public void Merge(QuestSaveData qsd) {
		if(qsd == null) { return; }

		if(qsd.finishedQuests == null) { return; }

		if(finishedQuests == null) {
			finishedQuests = qsd.finishedQuests;
		} else {
			// A copy, since qsd.finishedQuests may be this very list.
			foreach(AQuest pQuest in new List<AQuest>(qsd.finishedQuests)) {
				// Contains and IndexOf use AQuest equality, so a matching quest is replaced in
				// place, otherwise appended.
				if(finishedQuests.Contains(pQuest)) {
					int qIndex = finishedQuests.IndexOf(pQuest);
					finishedQuests[qIndex] = pQuest;
					
					Utils.LogWarning("Update quest data " + "Quests: " + pQuest);

				} else {
					finishedQuests.Add(pQuest);
				}
			}
		}

		// Replaced outright, not merged, and only reached when the incoming finished list is
		// non-null.
		inProgress = qsd.inProgress;
	}
}
