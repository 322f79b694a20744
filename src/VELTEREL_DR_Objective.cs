/*
 * Holds one objective: its id, the stat it follows, its type and its ordered tiers. Two flags tell
 * the objectives manager whether all in-progress tiers advance or only the first, and whether
 * counts are copied from the stat or increased by the delta.
 */
using System.Collections.Generic;

public class VELTEREL_DR_Objective  {

	public string id;
	public string associatedStatID;
	public VELTEREL_DR_ObjectiveType type;

	public List<VELTEREL_DR_ObjectiveTarget> targets;

	public bool isCumulative;
	public bool isDirectReadFromStat;

	public VELTEREL_DR_Objective(string i,string aid, VELTEREL_DR_ObjectiveType t, List<VELTEREL_DR_ObjectiveTarget> targetslist, 
		bool iscumulative=false, bool isdirectread=false)
	{
		id = i;
		associatedStatID = aid;
		type = t;
		targets = targetslist;
		isCumulative = iscumulative;
		isDirectReadFromStat = isdirectread;
	}
}
