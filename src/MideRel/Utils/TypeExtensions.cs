#region Using Statements
using System;
#endregion

namespace MideRel.Utils
{
	/// <summary>
	/// Type relations used by the IoC container.
	/// </summary>
	public static class TypeExtensions
	{
		/// <summary>
		/// True when type is baseType, derives from it or implements it.
		/// </summary>
		public static bool IsInheritingFrom(this Type type, Type baseType)
		{
			return type != null && baseType != null && baseType.IsAssignableFrom(type);
		}
	}
}
