/*
 * Declares an internal class whose static Initialize method and public constructor both have empty
 * bodies.
 */
namespace Utilities
{
	internal class StateHolder
	{
		internal static void Initialize()
		{
		}

		public StateHolder()
		{
		}
	}
}
