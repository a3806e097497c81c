/*
 * One custom signal of a tube, defined by a formula. A tube keeps its own copies, made by the copy
 * constructor, and saves them with the tube.
 */
using System;

namespace CTG_Signal_RDC
{
    [Serializable]
    public class CustomSignalInfo
    {
        public CustomSignalInfo()
        {
        }

        public CustomSignalInfo(CustomSignalInfo customSignalInfo)
        {
        }
    }
}
