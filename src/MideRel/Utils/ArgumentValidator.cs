#region Using Statements
using System;
#endregion

namespace MideRel.Utils
{
	/// <summary>
	/// Argument checks that throw on a bad argument.
	/// </summary>
	public static class ArgumentValidator
	{
		/// <summary>
		/// Throws ArgumentNullException naming the argument when it is null.
		/// </summary>
		public static void AssertNotNull(object argument, string argumentName)
		{
			if (argument == null)
			{
				throw new ArgumentNullException(argumentName);
			}
		}
	}
}
