/*
 * Round-trips objects through BinaryFormatter, as saved files are loaded, and tells whether an
 * action advanced a holder's change counter.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using CMN_Patterns.TimeStamp;

namespace VelbeFen.Tests
{
    /// <summary>Saving and loading as the library's callers do it, and change-counter checks.</summary>
    internal static class Saved
    {
        public static T RoundTrip<T>(T value)
        {
            BinaryFormatter formatter = new BinaryFormatter();
            using (MemoryStream stream = new MemoryStream())
            {
                formatter.Serialize(stream, value);
                // The stream is rewound so that deserializing reads from the first written byte.
                stream.Position = 0;
                return (T)formatter.Deserialize(stream);
            }
        }

        public static bool Moves(ITimeStamp holder, Action change)
        {
            long before = holder.TimeStamp.Value;
            change();
            // The counter only grows, so a strictly larger value means the action replaced or
            // modified the TimeStamp.
            return holder.TimeStamp.Value > before;
        }
    }
}
