/// <summary>
/// Carries only the base fields.
/// </summary>
public class SetAttributionDataResponse : BaseServerResponse
{
}
