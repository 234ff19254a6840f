/*
 * Segmentation support options; implicit numbering gives NoSegmentation the code 3.
 */
namespace BACNet
{
    public enum SegmentationEnum
    {
        SegmentedBoth = 0,
        SegmentedTransmit,
        SegmentedReceive,
        NoSegmentation
    }
}
