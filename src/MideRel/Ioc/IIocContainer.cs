#region Using Statements
using System;
#endregion

namespace MideRel.Ioc
{
	/// <summary>
	/// Maps a service type to the class or object that provides it, and hands out one object per
	/// service type.
	/// </summary>
	public interface IIocContainer
	{
		/// <summary>
		/// Registers TConcrete as the provider of T; it is created on the first Get.
		/// </summary>
		void Register<T, TConcrete>() where TConcrete : class, T;

		/// <summary>
		/// Registers concreteType as the provider of sourceType; it is created on the first Get.
		/// </summary>
		void Register(Type sourceType, Type concreteType);

		/// <summary>
		/// Registers an existing object as the provider of T.
		/// </summary>
		void Register<T, TConcrete>(TConcrete concreteInstance) where TConcrete : class, T;

		/// <summary>
		/// Returns the provider of T.
		/// </summary>
		T Get<T>();

		/// <summary>
		/// Adds an injector that is run on every object the container creates or is given.
		/// </summary>
		void RegisterPropertyInjector(IPropertyInjector injector);
	}
}
