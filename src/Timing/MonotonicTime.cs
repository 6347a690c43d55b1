/*
 * Wraps a TimeSpan on the SteadyTime clock to give a comparable point in time. now reads
 * SteadyTime.Now in seconds, and Add, Subtract and TimeSince do arithmetic on the inner TimeSpan.
 * The operators, CompareTo, Equals and GetHashCode all compare that single field. FromUnix and
 * ToUnix convert in seconds through SteadyTime's Unix conversions. For peer-to-peer transfer, the
 * value passes through SerialisableData as fixed-point seconds and is rebuilt with
 * TimeSpan.FromSeconds.
 */
using System;

using Lanvivia.Networking.PeerToPeer;
using Lanvivia.Maths;

namespace Lanvivia.Timing
{
    /// <summary>
    /// A timepoint relative to some arbitrary monotonic time source (e.g. because the platform has no
    /// RTC or access to one has been disabled/revoked).
    /// </summary>
    public struct MonotonicTime
    : System.IComparable
    , IPeerToPeerSerialisation
    , IPeerToPeerDeserialisation
    {
        private TimeSpan timespan;
        /// <summary>
        /// Private, so values come only from now, the Unix and tick conversions, arithmetic,
        /// copying or deserialisation.
        /// </summary>
        private MonotonicTime( TimeSpan timespanValue ) { timespan = timespanValue; }

        public MonotonicTime(MonotonicTime other)
        {
            timespan = other.timespan;
        }

        /// <summary>
        /// Reads the same fixed-point form that Serialise writes, so the two must stay in step.
        /// </summary>
        public MonotonicTime(IPeerToPeerDeserialiser deserialiser)
        {
            SerialisableData serialisedData = new SerialisableData(deserialiser);
            timespan = serialisedData.ToTimeSpan();
        }

        public MonotonicTime Add( TimeSpan duration )
        {
            TimeSpan returnedTimespan = this.timespan.Add(duration);
            return new MonotonicTime(returnedTimespan);
        }

        public MonotonicTime Subtract( TimeSpan duration )
        {
            TimeSpan returnedTimespan = this.timespan.Subtract(duration);
            return new MonotonicTime(returnedTimespan);
        }

        /// <summary>
        /// Returns this minus sinceTime, which is positive when this is later. For example, 12 s
        /// TimeSince 10 s gives +2 s.
        /// </summary>
        public TimeSpan TimeSince( MonotonicTime sinceTime )
        {
            TimeSpan sinceTimeTimespan = sinceTime.timespan;
            return this.timespan.Subtract(sinceTimeTimespan);
        }

        /// <summary>
        /// Time elapsed from sinceTime to the current steady time; a sinceTime in the future gives
        /// a negative span.
        /// </summary>
        public static TimeSpan TimeUntilNow( MonotonicTime sinceTime )
        {
            return now.TimeSince(sinceTime);
        }

        public static MonotonicTime FromUnix( UnixTime unixTime)
        {
            double unixTimeSeconds = SteadyTime.FromUnixTime(unixTime);
            TimeSpan timespan = TimeSpan.FromSeconds(unixTimeSeconds);
            return new MonotonicTime(timespan);
        }

        public UnixTime ToUnix()
        {
            double totalSeconds = this.timespan.TotalSeconds;
            return SteadyTime.ToUnixTime(totalSeconds);
        }

        /// <summary>
        /// Raw tick access for code that must store the value as a long or rebuild it from one.
        /// GetTicks followed by FromTicks gives back an equal value.
        /// </summary>
        public static class Manipulator
        {
            public static long GetTicks( MonotonicTime time )
            {
                return time.timespan.Ticks;
            }

            public static MonotonicTime FromTicks( long ticks )
            {
                TimeSpan timespan = TimeSpan.FromTicks(ticks);
                return new MonotonicTime(timespan);
            }
        }

        public class DebugInfo
        {
            /// <summary>
            /// A copy of the struct passed in, so it shows that value and not later changes to the
            /// caller's variable.
            /// </summary>
            private MonotonicTime owner;
            public DebugInfo( MonotonicTime owner )
            {
                this.owner = owner;
            }

            public string now
            {
                get
                {
                    return owner.timespan.ToString();
                }
            }
        }

        /// <summary>
        /// Converts SteadyTime.Now, in seconds, to a TimeSpan. TimeSpan.FromSeconds throws
        /// OverflowException for values outside the range TimeSpan can hold.
        /// </summary>
        public static MonotonicTime now { get {
            double nowSeconds = SteadyTime.Now;
            TimeSpan nowTimespan = System.TimeSpan.FromSeconds(nowSeconds);
            return new MonotonicTime(nowTimespan);
        } }

        public static TimeSpan operator -(MonotonicTime time1, MonotonicTime time2)
        {
            TimeSpan time1timespan = time1.timespan;
            TimeSpan time2timespan = time2.timespan;
            return time1timespan.Subtract(time2timespan);
        }

        public static bool operator ==(MonotonicTime time1, MonotonicTime time2)
        {
            TimeSpan time1timespan = time1.timespan;
            TimeSpan time2timespan = time2.timespan;
            return time1timespan == time2timespan;
        }

        public static bool operator !=(MonotonicTime time1, MonotonicTime time2)
        {
            TimeSpan time1timespan = time1.timespan;
            TimeSpan time2timespan = time2.timespan;
            return time1timespan != time2timespan;
        }

        public static bool operator >(MonotonicTime time1, MonotonicTime time2)
        {
            TimeSpan time1timespan = time1.timespan;
            TimeSpan time2timespan = time2.timespan;
            return time1timespan > time2timespan;
        }

        public static bool operator <(MonotonicTime time1, MonotonicTime time2)
        {
            TimeSpan time1timespan = time1.timespan;
            TimeSpan time2timespan = time2.timespan;
            return time1timespan < time2timespan;
        }

        public static bool operator >=(MonotonicTime time1, MonotonicTime time2)
        {
            TimeSpan time1timespan = time1.timespan;
            TimeSpan time2timespan = time2.timespan;
            return time1timespan >= time2timespan;
        }

        public static bool operator <=(MonotonicTime time1, MonotonicTime time2)
        {
            TimeSpan time1timespan = time1.timespan;
            TimeSpan time2timespan = time2.timespan;
            return time1timespan <= time2timespan;
        }

        /// <summary>
        /// The cast requires obj to be a MonotonicTime. Any other type throws, and so does null,
        /// because unboxing null fails.
        /// </summary>
        public int CompareTo(object obj)
        {
            TimeSpan otherTimespan = ((MonotonicTime)obj).timespan;
            return this.timespan.CompareTo(otherTimespan);
        }

        public override string ToString ()
        {
            return this.timespan.ToString();
        }

        public override int GetHashCode()
        {
            return this.timespan.GetHashCode();
        }

        /// <summary>
        /// Uses the same cast as CompareTo, so it places the same requirement on its argument.
        /// </summary>
        public override bool Equals(object otherObject)
        {
            TimeSpan otherTimeSpan = ((MonotonicTime)otherObject).timespan;
            return this.timespan.Equals(otherTimeSpan);
        }

        public void Serialise(IPeerToPeerSerialiser serialiser)
        {
            new SerialisableData(timespan).Serialise(serialiser);
        }

        /// <summary>
        /// Wire form of the time: total seconds held in a FixedPoint32 parameterised by
        /// FixedPointFraction, used by both Serialise and the deserialising constructor.
        /// </summary>
        private struct SerialisableData
        {
            private struct FixedPointFraction : ILiteralInteger, ILiteralNumeric<int>
            {
                /// <summary>
                /// The fraction parameter given to FixedPoint32 as a type-level constant.
                /// </summary>
                public int value { get { return 8; } }
            }

            private FixedPoint32<SerialisableData.FixedPointFraction> value;
            public SerialisableData( TimeSpan timespan)
            {
                double timespanSeconds = timespan.TotalSeconds;
                this.value = new FixedPoint32<FixedPointFraction>(timespanSeconds);
            }

            public SerialisableData( IPeerToPeerDeserialiser deserialiser)
            {
                this.value = new FixedPoint32<FixedPointFraction>(deserialiser);
            }

            public void Serialise(IPeerToPeerSerialiser serialiser)
            {
                this.value.Serialise(serialiser);
            }

            public TimeSpan ToTimeSpan()
            {
                double timespanDouble = this.value.ToDouble();
                return TimeSpan.FromSeconds(timespanDouble);
            }
        }
    }
}
