/*
 * Writes analytics counters through a fresh PersistenceManager in a new temporary data directory,
 * then reads them back into a second AnalyticsData to check that the session count and the
 * number-keyed dictionaries survive.
 */
using System;
using System.IO;
using TalviNia;
using UnityEngine;
using Xunit;

public class PersistenceTests
{
    [Fact]
    public void AnalyticsCountersKeyedByNumberLoadBack()
    {
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", Path.Combine(Path.GetTempPath(), "core-tests-" + Guid.NewGuid().ToString("N")));
        EngineLoop.Reset();
        PersistenceManager.Create();
        AnalyticsData saved = new AnalyticsData();
        saved.savedData.sessionCount = 3;
        saved.savedData.levelAttemptCount[7] = 2;
        // 9000000000 is above the int maximum of 2147483647, so this key checks that long keys
        // load back.
        saved.savedData.fireteamPlayed[9000000000L] = 1;
        saved.ExportSavedData();

        AnalyticsData loaded = new AnalyticsData();
        loaded.ImportSavedData();
        Assert.Equal(3, loaded.savedData.sessionCount);
        Assert.Equal(2, loaded.savedData.levelAttemptCount[7]);
        Assert.Equal(1, loaded.savedData.fireteamPlayed[9000000000L]);
    }
}
