using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace PelreTor
{
	/// <summary>
	/// Sends "Start" and "End" design events under the root path. Each event carries the shared
	/// payload merged with the payload passed to that call. The class also measures the time
	/// between them.
	/// </summary>
	internal class StartEndEvent {
		
		object[] _root;
		Dictionary<string, object> _sharedPayload;
		MonoBehaviour _timer;

		private class TimerBehaviour : MonoBehaviour {}
		
		public StartEndEvent(object[] root) : this(root, new Dictionary<string, object>()) {}
		
		/// <summary>
		/// The clock starts when the object is constructed, not when Start runs, so the duration
		/// includes any wait before Start.
		/// </summary>
		DateTime _timeStarted = DateTime.Now;
		TimeSpan _duration = new TimeSpan( 0 );

		public StartEndEvent(object[] root, Dictionary<string, object> payload) 
		{
			_root = root;
			_sharedPayload = payload;
		}
	
		/// <summary>
		/// Starts the event.
		/// </summary>
		/// <returns>A reference to this event.</returns>
		/// <param name="payload">The payload.</param>
		/// <exception cref="Exception">This event has already been started.</exception>
		public StartEndEvent Start() { return Start (new Dictionary<string, object> ()); }
		public StartEndEvent Start(Dictionary<string, object> payload) 
		{
			if(_timer != null)
				throw new Exception("This event has already been started.");
			
			// A key in both payloads takes the per-call value.
			var finalPayload = _sharedPayload.Union(payload).GroupBy(k=>k.Key).ToDictionary(g=>g.Key, g=>g.Last().Value );
			
			var path = _root.Concat(new []{"Start"}).ToArray();	
			Analytics.Instance.DesignEvent(path, finalPayload);

			// The added component marks the event as started. End only stops its coroutine, so the
			// component stays and a later Start still throws.
			_timer = Analytics.Instance.Context.AddComponent<TimerBehaviour> ();
			_timer.StartCoroutine (Coroutine ());

			return this;
		}
		
		/// <summary>
		/// Ends the event.
		/// </summary>
		/// <param name="payload">The payload.</param>
		/// <exception cref="Exception">This event has not been started yet.</exception>
		public void End() { End(new Dictionary<string, object>()); }
		
		public void End(Dictionary<string, object> payload)
		{
			if(_timer == null)
				throw new Exception("This event has not been started yet.");

			var finalPayload = _sharedPayload.Union(payload).GroupBy(k=>k.Key).ToDictionary(g=>g.Key, g=>g.Last().Value );

			var path = _root.Concat(new []{"End"}).ToArray();	
			_timer.StopAllCoroutines();
			Analytics.Instance.DesignEvent(path, finalPayload);
		}
		
		public int DurationInSeconds {
			get {
				// Truncated to whole seconds. It updates once per frame while running and freezes
				// after End.
				return (int)_duration.TotalSeconds;
			}
		}
		
		IEnumerator Coroutine ()
		{
			while ( true ) {
				_duration = DateTime.Now - _timeStarted;
				yield return null;
			}
		}
	}
}
