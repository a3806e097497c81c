/*
 * A change counter. Every new TimeStamp and every Modify takes the next value of one process-wide
 * increasing counter, so a holder that replaces or modifies its TimeStamp always reads a larger
 * Value than before. Holders mark it [NonSerialized] and create a new one after loading.
 */
using System.Threading;

namespace CMN_Patterns.TimeStamp
{
    public class TimeStamp
    {
        private static long s_Counter = 0;

        private long m_Value;

        public TimeStamp()
        {
            Modify();
        }

        public long Value
        {
            get { return m_Value; }
        }

        public void Modify()
        {
            m_Value = Interlocked.Increment(ref s_Counter);
        }
    }
}
