using System;
using System.Diagnostics;

namespace TalviNia
{
    /// <summary>
    /// Times a named section of code: Start opens the section, and disposing the result closes it.
    /// A section that takes longer than one frame at 30 fps is written to the log.
    /// </summary>
    public static class Benchmark
    {
        private const double FRAME_MILLISECONDS = 1000.0 / 30.0;

        public static IDisposable Start(string name)
        {
            return new Section(name);
        }

        private sealed class Section : IDisposable
        {
            private readonly string m_name;
            private readonly Stopwatch m_stopwatch = Stopwatch.StartNew();

            public Section(string name)
            {
                m_name = name;
            }

            public void Dispose()
            {
                m_stopwatch.Stop();
                if (m_stopwatch.Elapsed.TotalMilliseconds > FRAME_MILLISECONDS)
                {
                    UnityEngine.Debug.Log(string.Format("Benchmark {0}: {1:0.00} ms", m_name, m_stopwatch.Elapsed.TotalMilliseconds));
                }
            }
        }
    }
}
