// Stand-in for the Unity engine: the contract by which a component tells the host what text it shows.
namespace UnityStandIn
{
    /// <summary>
    /// A component that shows text on screen. The host's `screen` command lists the text of every active and
    /// enabled component that implements it.
    /// </summary>
    public interface ITextDisplay
    {
        /// <summary>The text shown now, or null or empty when nothing is shown.</summary>
        string DisplayedText { get; }
    }
}
