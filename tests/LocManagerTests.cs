/*
 * Loads a tab-separated table of ids and per-language columns into a fresh LocManager and checks
 * the lookup chain: French text if present, English for an empty French cell, otherwise the id
 * itself.
 */
using System;
using System.IO;
using TalviNia;
using UnityEngine;
using Xunit;

public class LocManagerTests
{
    [Fact]
    public void ATextMissingInTheSelectedLanguageFallsBackToEnglishThenToTheId()
    {
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", Path.Combine(Path.GetTempPath(), "core-tests-" + Guid.NewGuid().ToString("N")));
        EngineLoop.Reset();
        LocManager loc = LocManager.Create();
        loc.AppendLocWithText(new StringReader("id\tEN\tFR\nplay_id\tPlay\tJouer\nquit_id\tQuit\t\n"));

        loc.SelectLanguage(LanguageCode.FR);

        Assert.Equal("Jouer", loc.GetLocString("play_id"));
        Assert.Equal("Quit", loc.GetLocString("quit_id"));
        Assert.Equal("no_such_id", loc.GetLocString("no_such_id"));
    }
}
