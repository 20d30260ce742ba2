namespace Daltatia.SipAPI.Sip.Parser
{
	/// <summary>
	/// This class contains objects that are bascially callbacks that the
	/// parser uses to communicate with the "outside world".
	/// </summary>
	public interface SIPParserTraceListener
	{

		/// <summary>
		/// Callback to write parser messages.
		/// </summary>
		/// <param name="messageText"></param>
		void handleTrace(string messageText);
	}
}
