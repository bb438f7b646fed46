using System;

namespace online.common.services.eventschedule
{
    /// <summary>
    /// A scheduled event, named after its game data record, and when it runs (UTC).
    /// </summary>
    public class EventScheduleDTO
    {
        public string name { get; set; }
        public DateTime startTime { get; set; }
        public DateTime endTime { get; set; }
    }

    public class GetEventSchedulesResponse
    {
        public EventScheduleDTO[] eventSchedules { get; set; }
    }
}
