using System;
using System.Collections.Generic;
using System.Linq;
using common.x.systemex;
using online.client.bootstrap;
using online.client.services.healthcheck;
using online.common.services.eventschedule;

namespace online.client.services.eventschedule
{
    /// <summary>
    /// Keeps the event schedules the player start brought and tells which run now, on the server's
    /// clock as the last health check projects it (the device's UTC clock before any check).
    /// </summary>
    public class EventScheduleClient : AbstractServiceClient
    {
        readonly IUtcDateTimeProvider utcTimeProvider;
        readonly IServerDateTimeProvider serverTimeProvider;
        EventScheduleDTO[] eventSchedules = new EventScheduleDTO[0];

        public EventScheduleClient(RequestFactory requestFactory, IUtcDateTimeProvider utcTimeProvider, IServerDateTimeProvider serverTimeProvider)
            : base(requestFactory)
        {
            this.utcTimeProvider = utcTimeProvider;
            this.serverTimeProvider = serverTimeProvider;
        }

        public void CacheEventScheduleData(GetEventSchedulesResponse resp)
        {
            eventSchedules = resp != null && resp.eventSchedules != null ? resp.eventSchedules : new EventScheduleDTO[0];
        }

        /// <summary>
        /// A new list each call, of the schedules with startTime &lt;= now &lt; endTime.
        /// </summary>
        public List<EventScheduleDTO> GetActiveEventSchedules()
        {
            DateTime now = serverTimeProvider.ProjectedServerTime ?? utcTimeProvider.UtcNow;
            return eventSchedules.Where(x => x.startTime <= now && now < x.endTime).ToList();
        }
    }
}
