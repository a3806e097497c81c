/*
 * Releases event sections: ReleaseListSection frees every section of a list and leaves that same
 * list object empty.
 */
using System;

namespace Compute
{
    public class ComputeEngineEventSection : IDisposable
    {
        public ComputeEngineEventSection()
        {
        }

        public void ReleaseListSection(VListEventSection listSection)
        {
            for (int i = 0; i < listSection.Count; i++)
            {
                listSection[i].Release();
            }
            listSection.Clear();
        }

        public void Dispose()
        {
        }
    }
}
