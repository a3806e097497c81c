/*
 * Enumerations shared by the tube classes. TubeSummaryInfo stores a TubeType and treats only FCS
 * as an FCS import.
 */
namespace VelbeFen
{
    public enum OperatorType
    {
        NONE,
        ADD,
        SUB,
        MUL,
        DIV
    }

    public enum TubeType
    {
        Normal,
        FCS,
        Import
    }

    public enum SetTubeType
    {
        Previous,
        Group,
        Next
    }

    public enum TubeIconDisplayMode
    {
        Details = 0,
        LargeIcon = 1,
        SmallIcon = 2
    }
}
