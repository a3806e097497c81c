/*
 * The ordered list of a tube's event sections; it is saved with the tube.
 */
using System;
using System.Collections.Generic;

namespace Compute
{
    [Serializable]
    public class VListEventSection
    {
        private List<EventSection> m_List = new List<EventSection>();

        public int Count
        {
            get { return m_List.Count; }
        }

        public EventSection this[int index]
        {
            get { return m_List[index]; }
        }

        public void Add(EventSection section)
        {
            m_List.Add(section);
        }

        internal void Clear()
        {
            m_List.Clear();
        }
    }
}
