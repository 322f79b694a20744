/// <summary>
/// Holds one tier of an objective: its goal, current count, display text, status and reward.
/// IncreaseCount adds to the count and SetCount overwrites it. Once either reaches the goal, the
/// count is clamped to the goal, the tier joins the manager's yet-to-claim list and it is marked
/// Completed; for example, goal 10, count 8, IncreaseCount(5) gives 10. Every status change raises
/// the manager's update event.
/// </summary>
public class VELTEREL_DR_ObjectiveTarget  
{	
	public string id;
	public int target;
	public int curr;
	public string displayStr;
	public VELTEREL_DR_ObjectiveStatus status;
	public VELTEREL_DR_ObjectiveReward reward;

	public VELTEREL_DR_ObjectiveTarget(string id, int t, int c, string ds, VELTEREL_DR_ObjectiveStatus s,VELTEREL_DR_ObjectiveReward r)
	{
		this.id = id;
		target = t;
		curr = c;
		displayStr = ds;
		status = s;
		reward = r;
	}

	public void IncreaseCount(int amt)
	{
		curr += amt;

		if (curr >= target) {
			curr = target;

			VELTEREL_WB_Singleton<VELTEREL_DR_ObjectivesManager>.Instance.AddTargetToYetToClaimList (this);

			this.ChangeStatus (VELTEREL_DR_ObjectiveStatus.Completed);
		}
	}

	public void SetCount(int c)
	{
		curr = c;

		if (curr >= target) {
			curr = target;

			VELTEREL_WB_Singleton<VELTEREL_DR_ObjectivesManager>.Instance.AddTargetToYetToClaimList (this);

			this.ChangeStatus (VELTEREL_DR_ObjectiveStatus.Completed);
		}
	}

	public void ChangeStatus(VELTEREL_DR_ObjectiveStatus s)
	{
		status = s;
		VELTEREL_WB_Singleton<VELTEREL_DR_ObjectivesManager>.Instance.ObjectiveStatusUpdated ();

	}

}
