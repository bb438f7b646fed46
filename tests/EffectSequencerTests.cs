using UnityEngine;
using Xunit;

/// <summary>
/// EffectSequencer holds a particle emitter back for StartFrame frames, then lets it emit for
/// DurationFrames frames.
/// </summary>
public class EffectSequencerTests
{
    [Fact]
    public void EmitsAfterTheStartDelayForTheDuration()
    {
        EngineLoop.Reset();
        GameObject effect = new GameObject("effect");
        ParticleEmitter emitter = effect.AddComponent<ParticleEmitter>();
        emitter.emit = true;
        EffectSequencer sequencer = effect.AddComponent<EffectSequencer>();
        sequencer.StartFrame = 4;
        sequencer.DurationFrames = 3;

        EngineLoop.Frame();
        EngineLoop.Frame();
        Assert.False(emitter.emit);

        EngineLoop.Frame();
        EngineLoop.Frame();
        EngineLoop.Frame();
        Assert.True(emitter.emit);

        for (int i = 0; i < 4; i++)
        {
            EngineLoop.Frame();
        }
        Assert.False(emitter.emit);
    }
}
