/*
 * Parses a user-defined type body. Once the base constructor has taken the name, ParseBlock reads
 * lines through ProcessFile until StopString. Each line between STRUCT and END_STRUCT becomes a
 * tag; lines outside are skipped. The name-only constructor lets subclasses set their own
 * StopString before calling ParseBlock.
 */
using System.IO;

namespace SiemensImport
{
    /// <summary>
    /// Класс, парсящий User Defined Type(UDT) Siemens
    /// </summary>
    public class SiemensUserType : SiemensBase
    {      
        public SiemensUserType(string Name) : base(Name) 
        { 

        }

        public SiemensUserType(StreamReader sr, ref int TotalNumLine, string NameType)
            : base(NameType)
        {
            StopString = "END_TYPE";
            ParseBlock(sr, ref TotalNumLine);
        }

        protected void ParseBlock(StreamReader sr, ref int TotalNumLine)
        {
            bool Stop = false;
            bool NeedParse = false;            

            while (true)
            {
                string str = ProcessFile(sr, ref TotalNumLine, out Stop);
                str = CommonFunc.DeleteSpaces(str);

                if (Stop)
                    break;

                // Nested STRUCT bodies are consumed inside the tag constructor, so the END_STRUCT
                // seen here closes the top level.
                if (CommonFunc.CompareString(str, "STRUCT"))
                {
                    NeedParse = true;
                    continue;
                }
                else
                    if (CommonFunc.CompareString(str, "END_STRUCT"))
                    {

                        NeedParse = false;
                        continue;
                    }

                if (!NeedParse)
                    continue;

                Tags.Add(new SiemensRawTag(sr, ref TotalNumLine, str));
            }
        }
    }
}
