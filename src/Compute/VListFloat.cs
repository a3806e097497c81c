/*
 * A list of float values, such as the per-channel backgrounds that CompensationInfo computes.
 */
using System.Collections.Generic;

namespace Compute
{
    public class VListFloat
    {
        private List<float> m_List = new List<float>();

        public int Count
        {
            get { return m_List.Count; }
        }

        public float this[int index]
        {
            get { return m_List[index]; }
        }

        public void Add(float value)
        {
            m_List.Add(value);
        }

        public void Clear()
        {
            m_List.Clear();
        }
    }
}
