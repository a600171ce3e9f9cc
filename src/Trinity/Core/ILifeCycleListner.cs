namespace Trinity.Core
{
	/// <summary>
	/// A listener TrinityPlatform keeps for the application's life-cycle.
	/// </summary>
	public interface ILifeCycleListner
	{
	}
}
