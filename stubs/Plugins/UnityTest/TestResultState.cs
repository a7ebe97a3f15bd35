// Stand-in for Unity Test Tools (UnityTest): the states of a test's result.
namespace UnityTest
{
    /// <summary>How a test ended.</summary>
    public enum TestResultState : byte
    {
        Inconclusive = 0,
        NotRunnable = 1,
        Skipped = 2,
        Ignored = 3,
        Success = 4,
        Failure = 5,
        Error = 6,
        Cancelled = 7
    }
}
