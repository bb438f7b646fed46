using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi;

namespace GooglePlayGames.BasicApi.Events {
	/// <summary>
	/// Interface for an events client. This requires an authenticated user.
	/// </summary>
	public interface IEventsClient
	{
    	/// <summary>
    	/// Fetch all event data for this game.
    	/// </summary>
    	/// <param name="callback">Callback for the event data.</param>
    	/// <param name="source">Source for this request.</param>
    	void FetchAllEvents(DataSource source,
    	                    Action<ResponseStatus, List<IEvent>> callback);

		/// <summary>
		/// Fetch the specified event from the server with the given id.
		/// </summary>
		/// <param name="eventId">Event identifier.</param>
    	/// <param name="callback">Callback for the event data.</param>
    	/// <param name="source">Source for this request.</param>
		void FetchEvent(DataSource source,
						string eventId,
						Action<ResponseStatus, IEvent> callback);

		/// <summary>
		/// Increments the event's value by the specified amount.
		/// </summary>
		/// <param name="eventId">Event identifier.</param>
		/// <param name="stepsToIncrement">Amount to increment the event.</param>
		void IncrementEvent(string eventId, uint stepsToIncrement);
	}
}
