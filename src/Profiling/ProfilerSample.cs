namespace Lanvivia.Profiling
{
    /// <summary>
    /// A named profiler sample; samples are recorded only in profiling builds.
    /// </summary>
    public class ProfilerSample
    {
    }
}
