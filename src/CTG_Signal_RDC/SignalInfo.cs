/*
 * One acquired signal of a tube. A tube keeps its own copies, made by the copy constructor, and
 * saves them with the tube.
 */
using System;

namespace CTG_Signal_RDC
{
    [Serializable]
    public class SignalInfo
    {
        public SignalInfo()
        {
        }

        public SignalInfo(SignalInfo signalInfo)
        {
        }
    }
}
