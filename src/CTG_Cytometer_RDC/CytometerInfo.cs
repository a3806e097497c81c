/*
 * The cytometer settings a tube was acquired with. A tube keeps its own copy, made by the copy
 * constructor, and saves it with the tube.
 */
using System;

namespace CTG_Cytometer_RDC
{
    [Serializable]
    public class CytometerInfo
    {
        public CytometerInfo()
        {
        }

        public CytometerInfo(CytometerInfo cytometerInfo)
        {
        }
    }
}
