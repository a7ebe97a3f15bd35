// Stand-in for the Supersonic ads SDK: a rewarded-video placement (its name and the reward it gives).
/// <summary>
/// A placement of the ad service: its name and the reward a player gets for watching its video.
/// </summary>
public class SupersonicPlacement
{
    private readonly string _placementName;
    private readonly string _rewardName;
    private readonly int _rewardAmount;

    public SupersonicPlacement(string placementName, string rewardName, int rewardAmount)
    {
        _placementName = placementName;
        _rewardName = rewardName;
        _rewardAmount = rewardAmount;
    }

    #region Methods

    public override string ToString()
    {
        return _placementName + " : " + _rewardName + " : " + _rewardAmount;
    }

    #endregion
}
