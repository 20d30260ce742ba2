/*
 * Declares three 16-bit fields in a fixed layout for native interop.
 */
using System.Runtime.InteropServices;

namespace MXAPI
{
	/// <summary>
	/// Marshaled size is six bytes, because shorts need no padding.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct DNGINFO
	{
		public short PortNumber;
		public short PortAddress;
		public short DNG_Cnt;
	}
}
