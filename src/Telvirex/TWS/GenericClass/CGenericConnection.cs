namespace Telvirex.TWS.GenericClass
{
	/// <summary>
	/// A connection of a call, as the providers report it.
	/// </summary>
	public class CGenericConnection
	{
	}
}
