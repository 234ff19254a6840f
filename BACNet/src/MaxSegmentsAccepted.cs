/*
 * Segment-count limits; Unspecified is 0, so _2SegmentsAccepted is 1 and Greater64SegmentAccepted
 * implicitly 7.
 */
namespace BACNet
{
    public enum MaxSegmentsAccepted
    {
        Unspecified = 0,
        _2SegmentsAccepted,
        _4SegmentsAccepted,
        _8SegmentsAccepted,
        _16SegmentsAccepted,
        _32SegmentsAccepted,
        _64SegmentsAccepted,
        Greater64SegmentAccepted,
    }
}
