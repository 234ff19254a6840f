/*
 * Parses a data block with the user-type body loop. StopString must be set before ParseBlock runs,
 * so reading stops at END_DATA_BLOCK.
 */
using System.IO;

namespace SiemensImport
{
    /// <summary>
    /// Датаблок Siemens
    /// </summary>
    public class SiemensDataBlock : SiemensUserType
    {
        public SiemensDataBlock(StreamReader sr, ref int TotalNumLine, string NameType)
            : base(NameType)
        {    
            StopString = "END_DATA_BLOCK";
            ParseBlock(sr, ref TotalNumLine);
        }
    }
}
