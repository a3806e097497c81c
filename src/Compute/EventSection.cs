/*
 * One section of a tube's recorded events: room for Capacity events of SignalCount signals each,
 * of which Count are held. The acquiring code creates a section and sets Count as events arrive;
 * the event values themselves are not kept here.
 */
using System;

namespace Compute
{
    [Serializable]
    public class EventSection
    {
        private int m_SignalCount;
        private int m_Capacity;
        private int m_Count;

        public EventSection(int signalCount, int capacity)
        {
            m_SignalCount = signalCount;
            m_Capacity = capacity;
            m_Count = 0;
        }

        public EventSection(EventSection section)
        {
            m_SignalCount = section.m_SignalCount;
            m_Capacity = section.m_Capacity;
            m_Count = section.m_Count;
        }

        public int SignalCount
        {
            get { return m_SignalCount; }
        }

        public int Capacity
        {
            get { return m_Capacity; }
        }

        public int Count
        {
            get { return m_Count; }
            set { m_Count = value; }
        }

        /// <summary>
        /// Frees the section: it then holds no events and has no room for any.
        /// </summary>
        internal void Release()
        {
            m_Count = 0;
            m_Capacity = 0;
        }
    }
}
