/*
 * Logger for which only LogError produces output, through GARLETORDebug with an optional prefix.
 * Log and LogWarning do nothing, so those messages are discarded. Formatting falls back to the raw
 * message when string.Format throws a FormatException.
 */
using System;

namespace Uniject.Impl
{
	public class UnityLogger : ILogger
	{
		#region ILogger Members

		public string prefix { get; set; }

		public void Log( string message )
		{
		}
		
		public void LogWarning( string message, params object[] formatArgs )
		{
		}
		
		public void Log( string message, object[] args )
		{
			this.Log( this.safeFormat( message, args ) );
		}

		public void LogError( string message, params object[] formatArgs )
		{
			GARLETORDebug.LogError (this.formatMessageWithPrefix( this.safeFormat( message, formatArgs ) ));
		}

		#endregion

		private string safeFormat( string message, params object[] formatArgs )
		{
			try
			{
				return string.Format( message, formatArgs );
			}
            catch (FormatException e) // Something wrong with format arguments
			{
				Log (e.Data.ToString ());
			}
		
			// Return just unformatted messaged if something went wrong
			return message;
		}
		
		private string formatMessageWithPrefix( string message )
		{
			if( this.prefix == null )
			{
				return message;
			}

			// The formatted message is passed as an argument, not as part of the format string, so
			// braces inside it are not parsed again. Prefix "IAP" gives "IAP: text".
			return safeFormat( "{0}: {1}", new object[] { this.prefix, message } );
		}
	}
}
