namespace MideRel.Configuration.Interfaces
{
	/// <summary>
	/// A settings holder that can apply its settings.
	/// </summary>
	public interface IConfigurable
	{
		void ApplyConfiguration();
	}
}
