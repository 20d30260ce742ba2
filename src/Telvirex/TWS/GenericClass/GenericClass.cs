/*
 * Declares a delegate type for methods that take no arguments and return nothing.
 */
namespace Telvirex.TWS.GenericClass
{
	public delegate void updateUserInfoCompletedEvent();
}
