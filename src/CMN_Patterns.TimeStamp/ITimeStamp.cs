/*
 * Implemented by every object that carries a change counter, so other code can read its
 * TimeStamp and see whether the object changed since it last looked.
 */
namespace CMN_Patterns.TimeStamp
{
    public interface ITimeStamp
    {
        TimeStamp TimeStamp { get; }
    }
}
