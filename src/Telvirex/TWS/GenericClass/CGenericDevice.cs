namespace Telvirex.TWS.GenericClass
{
	/// <summary>
	/// A device that takes part in a call.
	/// </summary>
	public class CGenericDevice
	{
	}
}
