/*
 * Analytics backend contract: user id and attributes, valued events, state transitions with extra
 * parameters, and a FlushEvents call.
 */
using System.Collections.Generic;

namespace TalviNia.Analytics
{
	public interface IAnalyticsProvider
	{
		void SetUserAttributes(IDictionary<string, object> value);

		void TrackEvent(string eventName, double value, string info, IDictionary<string, object> parameters);

		void AdvanceTo(string state, string info, IDictionary<string, object> parameters);

		void SetUserId(string userId);

		void FlushEvents();
	}
}
