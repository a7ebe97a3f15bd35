/// <summary>
/// The trace log an entry goes to.
/// </summary>
public enum TraceEventType
{
    Main
}
