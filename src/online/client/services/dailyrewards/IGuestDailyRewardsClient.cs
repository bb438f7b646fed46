/*
 * Daily rewards client. One Start overload builds a request, while the other accepts a
 * StartDailyRewardsResponse that has already been received. Streak repair, streak skip and ad
 * bonus calls each build a typed request, and most take a friend count and an optional
 * IDateTimeProvider, which supplies local and UTC now.
 */
using System;
using System.Runtime.CompilerServices;

using online.client.bootstrap;
using online.common.services.dailyrewards;
using common.x.systemex;

using NL1 = common.x.tinyjson.NameLookup;
using NM1 = common.x.tinyjson.NameMap;

namespace online.client.services.dailyrewards
{
	public interface IDailyRewardsClient
	{
		IServiceRequest<StartDailyRewardsResponse> Start( int friendCount = 0, IDateTimeProvider dateProvider = null, string policyName = "default");
		void Start( StartDailyRewardsResponse resp );

		/// <summary>
		/// Builds the start request body directly from the same friend count, date provider and
		/// policy name that Start takes.
		/// </summary>
		StartDailyRewardsRequest BuildStartRequestDTO(int friendCount, IDateTimeProvider dateTimeProvider = null, string policyName = "default");
		IServiceRequest<DontRepairStreakResponse> DontRepairStreak(int friendCount = 0, IDateTimeProvider dateTimeProvider = null );
		IServiceRequest<RepairStreakByItemTxResponse> RepairStreakUsingItemTx( int friendCount = 0, IDateTimeProvider dateProvider = null );
		/// <summary>
		/// Ad-based calls also take the purchase client type and an ad payload string.
		/// </summary>
		IServiceRequest<RepairStreakByWatchAdResponse> RepairStreakByWatchAd( common.services.iap.PurchaseClientType provider, string wadPayload, int friendCount = 0, IDateTimeProvider dateProvider = null );
		IServiceRequest<WatchAdBonusResponse> WatchAdForBonus( common.services.iap.PurchaseClientType provider, string wadPayload, int friendCount = 0, IDateTimeProvider dateProvider = null );
	}

	public interface IDateTimeProvider
	{
		DateTime LocalNow();
		DateTime UtcNow();
	}
}
