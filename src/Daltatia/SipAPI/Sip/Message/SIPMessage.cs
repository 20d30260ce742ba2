namespace Daltatia.SipAPI.Sip.Message
{
	/// <summary>
	/// A SIP message as the parser hands it to its listeners.
	/// </summary>
	public class SIPMessage
	{
	}
}
