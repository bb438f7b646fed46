/**
 * AnalyticsExceptions.cs
 *
 * Exception thrown if there is a configuration issue
 * with one of the SaaS engines.
 *
 */
using System;

namespace PelreTor
{
	/// <summary>
	/// Thrown for a configuration problem with one of the providers. It carries only a message.
	/// </summary>
	public class AnalyticsException : System.Exception
	{
	    public AnalyticsException(string message): base( message ) { }
	}
}
