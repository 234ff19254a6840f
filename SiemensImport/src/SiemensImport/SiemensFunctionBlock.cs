/*
 * Reads the variable sections of a function block into tags. Each VAR_INPUT, VAR_OUTPUT, VAR or
 * VAR_IN_OUT section becomes a Struct tag whose children are the member lines up to END_VAR. Lines
 * outside these sections are skipped. Reading ends at END_FUNCTION_BLOCK, at end of stream, or
 * when ProcessFile rejects the block for optimized access.
 */
using System.IO;

namespace SiemensImport
{
    /// <summary>
    /// Функциональный блок Siemens
    /// </summary>
    public class SiemensFunctionBlock : SiemensBase
    {
        public SiemensFunctionBlock(StreamReader sr, ref int TotalNumLine, string Line) : base(Line)
        {
            // ProcessFile compares each line against StopString, so it has to be set before the
            // loop starts.
            StopString = "END_FUNCTION_BLOCK";

            bool NeedParse = false;
            bool Stop = false;
            SiemensRawTag CurrentSiemensTag = null;

            while (true)
            {
                string str = ProcessFile(sr, ref TotalNumLine, out Stop);
                
                if (Stop)
                    break;
                                
                if ((CommonFunc.CompareString(str, "VAR_INPUT")) || (CommonFunc.CompareString(str, "VAR_OUTPUT")) || 
                    (CommonFunc.CompareString(str, "VAR")) || (CommonFunc.CompareString(str, "VAR_IN_OUT")))
                {
                    // The section keyword becomes the tag name, so "VAR_INPUT" is the parent of
                    // its members.
                    CurrentSiemensTag = new SiemensRawTag(str, "Struct");
                    NeedParse = true;
                    continue;
                }

                if (CommonFunc.CompareString(str, "END_VAR"))
                {
                    // Only a section opened above (VAR_TEMP and others are skipped) adds its tag.
                    if (NeedParse)
                        Tags.Add(CurrentSiemensTag);
                    NeedParse = false;
                    continue;
                }

                if (!NeedParse)
                    continue;

                // The tag constructor may read further lines for nested structs; it shares the
                // line counter so that count stays right.
                CurrentSiemensTag.Childs.Add(new SiemensRawTag(sr, ref TotalNumLine, str));
            }
        }
    }
}
