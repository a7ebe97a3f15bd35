/// <summary>
/// Names of the login's dynamic parameters (LoginResponse.GetDynamicParameterByName). They are
/// spelled like the parameters named in place elsewhere ("ExpirationDelay", "SupportEmailEnabled").
/// </summary>
public static class DynamicParameterStrings
{
    #region Constants

    /// <summary>
    /// The values are the lookup keys passed to GetDynamicParameterByName, so they must match the
    /// parameter names exactly; only the constant names may change freely.
    /// </summary>
    public const string COMPLETED_ISLAND_UNLOCK_LEVEL = "CompletedIslandUnlockLevel";
    public const string DECAL_BUNDLE_NAME = "DecalBundleName";
    public const string DECAL_BUNDLE_VERSION = "DecalBundleVersion";
    public const string IS_CLOUDFRONT_ENABLED = "IsCloudFrontEnabled";
    public const string IS_COMPLETED_ISLANDS_ENABLED = "IsCompletedIslandsEnabled";
    public const string IS_MIXPANEL_ENABLED = "IsMixpanelEnabled";
    public const string KINESIS_ACCESS_KEY = "KinesisAccessKey";
    public const string KINESIS_SECRET_KEY = "KinesisSecretKey";
    public const string KINESIS_TRACKING_STREAM = "KinesisTrackingStream";
    public const string MARK_ALL_FRIENDS_AFTER_INVITE = "MarkAllFriendsAfterInvite";
    public const string MARK_ALL_FRIENDS_ON_POPUP_OPEN = "MarkAllFriendsOnPopupOpen";
    public const string OFFERS_MIN_SPINS_AMOUNT = "OffersMinSpinsAmount";
    public const string SQS_TRACKING_URL = "SQSTrackingURL";

    #endregion
}
