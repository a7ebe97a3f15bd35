/// <summary>
/// Byte-backed tracking plugin choices: None as zero, then three providers.
/// </summary>
public enum UserTrackingPluginType : byte
{
	None = 0,
	AdX = 1,
	AppsFlyer = 2,
	Web = 3
}
