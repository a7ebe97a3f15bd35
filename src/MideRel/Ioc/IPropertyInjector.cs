namespace MideRel.Ioc
{
	/// <summary>
	/// Sets properties on an object handed out by the IoC container.
	/// </summary>
	public interface IPropertyInjector
	{
		void Inject(object injectionTarget);
	}
}
