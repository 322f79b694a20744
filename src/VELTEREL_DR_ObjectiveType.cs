/// <summary>
/// A Progressive objective's targets are claimed once each; a Repeated one's target restarts after a claim.
/// </summary>
public enum VELTEREL_DR_ObjectiveType
{
    Progressive,
    Repeated,
}
