/*
 * Calls to BeginSample and EndSample are compiled only when ENABLE_PROFILING is defined; without
 * it the call sites and their argument evaluation are removed.
 */
using System;
using Debug = System.Diagnostics.Debug;
using Stopwatch = System.Diagnostics.Stopwatch;

namespace Lanvivia.Profiling
{
    public class ProfilerSampleGroup
    {
        public ProfilerSampleGroup(string suffix)
        {
        }

        [System.Diagnostics.Conditional("ENABLE_PROFILING")]
        public void BeginSample(Type type)
        {
        }

        [System.Diagnostics.Conditional("ENABLE_PROFILING")]
        public void EndSample()
        {
        }
    }
}
