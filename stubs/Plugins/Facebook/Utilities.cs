// Stand-in for the Facebook SDK (Facebook.Unity): its small helpers.
using System.Collections.Generic;

namespace Facebook.Unity
{
    /// <summary>Helpers of the SDK.</summary>
    public static class Utilities
    {
        /// <summary>The items joined with commas, e.g. "email,user_friends".</summary>
        public static string ToCommaSeparateList(this IEnumerable<string> list)
        {
            if (list == null)
            {
                return string.Empty;
            }
            return string.Join(",", list);
        }
    }
}
