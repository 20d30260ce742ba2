namespace Telvirex.TWS.GenericClass
{
	/// <summary>
	/// Base of the server's telephony providers (see Telvirex.TWS.Server.IProvider).
	/// </summary>
	public interface IGenericProvider
	{
	}
}
