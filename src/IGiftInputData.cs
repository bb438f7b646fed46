/*
 * Message strings and meta strings, each in a dictionary keyed by a long id.
 */
using System.Collections.Generic;

public interface IGiftInputData
{
	IDictionary<long, string> Messages { get; }
	IDictionary<long, string> Meta { get; }
}
