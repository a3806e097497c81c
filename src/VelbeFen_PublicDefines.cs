/*
 * Holds a shared default event count and collection time in seconds; the static constructor sets
 * both to 1, and any caller can change them.
 */
namespace VelbeFen
{
    public class VelbeFen_PublicDefines
    {
        static VelbeFen_PublicDefines()
        {
            DefaultCollectEventCount = 1;
            DefaultCollectEventTime_Second = 1;
        }

        public static int DefaultCollectEventCount
        {
            get; set; 
        }

        public static int DefaultCollectEventTime_Second
        {
            get; set;
        }

    }
}
