namespace Daltatia.SipAPI.Sip.Parser
{
	using System;
	using Daltatia.SipAPI.Sip.Message;                                                                      
	/// <summary>
	/// This class contains objects that are bascially callbacks that the
	/// parser uses to communicate with the "outside world".
	/// </summary>
	public interface SIPParserExceptionListener
	{
		/// <summary>
		/// A callback for handling abnormal conditions that the
		/// parser might find. The callback allows the receiver to decide
		/// how to handle the parser exceptions. The parser might choose
		/// to throw the exception ( if <code>doExceptions()</code> returns
		/// <code>true</code> )
		/// or it might choose to log the error or simply ignore the error.
		/// A typical implementation of this method will do one of the following:
		/// <ul>
		///   <li> Throw ParseException snatched from the argument. </li>
		/// </ul>
		/// </summary>
		void handleException(Exception ex, SIPMessage sipMessage, Type headerClass,
			string headerText, string messageText);

	}
}
