/// <summary>
/// The three states an objective's status can take: in progress, completed, or claimed.
/// </summary>
public enum VELTEREL_DR_ObjectiveStatus
{
    InProgress,
    Completed,
    Claimed,
}
