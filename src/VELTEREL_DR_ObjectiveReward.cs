/// <summary>
/// Pairs a virtual item id with the amount a claimed tier grants.
/// </summary>
public class VELTEREL_DR_ObjectiveReward  
{
	public string virtualItemID;
	public int count;

	public VELTEREL_DR_ObjectiveReward(string vid, int c)
	{
		virtualItemID = vid;
		count = c;

	}
}
