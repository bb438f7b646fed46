/*
 * Destroys its own game object as soon as it wakes; the nested LogEntry holds one log message with
 * its stack and origin line.
 */
using UnityEngine;

public class RuntimeLogWatcher : MonoBehaviour
{
	private void Awake()
	{
		Destroy(gameObject);
	}

	public class LogEntry
	{
		public LogEntry(string c, string s, LogType t)
		{
			message = c;
			stack = s;
			type = t;

			// Drops the stack's first line and takes the next line as the origin: "a\nb\nc" gives
			// stack "b\nc" and origin "b". The stack must contain at least two line breaks.
			stack = stack.Substring(stack.IndexOf("\n") + 1);
			origin = stack.Substring(0, stack.IndexOf("\n"));
		}

		public string message
		{
			get;
			private set;
		}

		public string origin
		{ 
			get;
			private set;
		}

		public string stack
		{ 
			get;
			private set;
		}

		public LogType type
		{ 
			get;
			private set;
		}
	}
}
