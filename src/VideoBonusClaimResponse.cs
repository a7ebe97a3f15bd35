/// <summary>
/// A video bonus claimed; the rewards are in IncentivizedResults.
/// </summary>
public class VideoBonusClaimResponse : BaseServerResponse
{
}
