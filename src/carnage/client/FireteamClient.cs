/*
 * Fetches and leaves fireteam missions. It keeps the latest mission lists, the cache lifespan and
 * the retrieval time from each response, and merges any item transaction output into the shared
 * ItemTxClient cache.
 */
using System;
using carnage.common.services.fireteam;
using online.client.bootstrap;
using carnage.common;
using Rules;
using online.client;
using online.client.services.itemtx;
using carnage.common.services.players;
using common.x;

namespace carnage.client
{
	public class FireteamClient : AbstractServiceClient
	{
		ItemTxClient itemTxClient;
		
		public DateTime? LastRetrivalTime;
		
		public FireteamClient(ItemTxClient itemClient, RequestFactory requestFactory) : base(requestFactory)
		{		
			itemTxClient = itemClient;
		}
		
		public FireteamMissionDTO[] activeFireteams { get; private set; }
		
		public FireteamMissionDTO[] availableFireteams { get; private set; }
		
		public TimeSpan? activeCacheLifespan { get; private set; }
		
		public void InvalidateCache()
		{
			LastRetrivalTime = null;
		}
		
		/// <summary>
		/// A null retrieval time or a null lifespan makes the sum null, which counts as invalid.
		/// Fetched at 10:00 with a 5 minute lifespan, the cache stays valid until 10:05 local time.
		/// </summary>
		public bool IsCacheValid()
		{
			//valid only if fetched and not yet expired
			return LastRetrivalTime != null && 
					LastRetrivalTime + activeCacheLifespan != null && 
					DateTime.Now < LastRetrivalTime + activeCacheLifespan;
		}
		
		public IServiceRequest<FireteamGetAllResponse> GetFireteamMissions(long[] friends)
		{
			var req = new FireteamGetAllRequest()
			{
				friends = friends,
			};
			
			return CreatePostServiceRequest<FireteamGetAllRequest, FireteamGetAllResponse>().WithPostBody(req).WithSuccessHandler(resp =>
			{
				activeFireteams = resp.activeFireteams;
				availableFireteams = resp.availableFireteams;
				activeCacheLifespan = resp.activeCacheLifespan;
				LastRetrivalTime = DateTime.Now;
				if (resp.txOuput != null) {
					itemTxClient.UpdateUserCache(resp.txOuput);
				}
			});
		}
		
		/// <summary>
		/// Leaving replaces only the active list and renews the retrieval time; the available list
		/// and the lifespan keep their previous values.
		/// </summary>
		public IServiceRequest<FireteamLeaveResponse> LeaveFireteamMission(						long	fireteamId)
		{
			var req = new FireteamLeaveRequest()
			{				
				fireteamId = fireteamId,
			};
			
			return CreatePostServiceRequest<FireteamLeaveRequest, FireteamLeaveResponse>().WithPostBody(req).WithSuccessHandler(resp =>
			{
				activeFireteams = resp.activeFireteams;
				LastRetrivalTime = DateTime.Now;
				if (resp.txOuput != null) {
					itemTxClient.UpdateUserCache(resp.txOuput);
				}
			});
		}
	}
}
