/*
 * Tube system limits and settings held as public fields. Because this is a struct, every
 * assignment copies all of them.
 */
using Compute;

namespace VelbeFen
{
    public struct TubeSystemConfigInfo
    {
        public int TubeNameLengthLimit;
        public int LoadTubeCount;
        public int AnalysisTubeMemoryUpperLimitMB;
        public int SampleIDLength;
        public int RemarksLength;
        public string TubeNameRule;
        public int MaxTubeCount;
        public string TubeListColumns;
    }
}
