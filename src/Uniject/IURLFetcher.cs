/*
 * Issues a GET with headers or a POST with a parameter dictionary, each returning an untyped
 * object, and exposes a response through getResponse.
 */
using System.Collections.Generic;

namespace Uniject {
	public interface IURLFetcher {
		object doGet(string url, Dictionary<string, string> headers);
		object doPost(string url, Dictionary<string,string> parameters);
		IHTTPRequest getResponse();
	}
}
