namespace Daltatia.SipAPI.Util
{
	/// <summary>
	/// Interface for the java String match method.
	/// </summary>
	public interface Match
	{
		/// <summary>
		/// Match a string with a pattern. The pattern can contain
		/// the usual globbing characters.
		/// </summary>
		bool match(string searchString);
	}

}
