/*
 * Checks that a listener added to a bus made after EngineLoop.Reset gets one call per sent
 * OnStartMissionClick, and no more calls once removed: the count stays at 1.
 */
using System;
using UnityEngine;
using Xunit;

public class EventBusTests
{
    [Fact]
    public void EventReachesItsListenerUntilRemoved()
    {
        EngineLoop.Reset();
        EventBus bus = EventBus.Create();
        int calls = 0;
        EventHandler<OnStartMissionClick> listener = (sender, args) => calls++;

        bus.AddListener(listener);
        bus.Send(new OnStartMissionClick());
        Assert.Equal(1, calls);

        bus.RemoveListener(listener);
        bus.Send(new OnStartMissionClick());
        Assert.Equal(1, calls);
    }
}
