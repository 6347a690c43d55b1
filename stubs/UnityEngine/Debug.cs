// A stand-in for the engine's log, not the engine: messages go to standard output, and errors are
// also kept for the host to report.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        // Nothing is drawn here.
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration)
        {
        }

        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
            Host.loggedErrors.Add(Convert.ToString(message));
        }

        public static void LogException(Exception exception)
        {
            Console.WriteLine("Exception: " + exception);
            Host.loggedErrors.Add(exception.ToString());
        }
    }
}
