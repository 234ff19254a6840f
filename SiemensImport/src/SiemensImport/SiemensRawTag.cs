/*
 * Parses one declaration line of the form Name : Type // comment, with an optional {...} attribute
 * block. The attributes can set Visible or Writeble to false. The comment is split off, then the
 * name and type are taken around ':'. Struct types read the following lines recursively as
 * children until END_STRUCT. The second constructor builds a tag directly from a name and a type.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace SiemensImport
{   
    public class SiemensRawTag
    {
        public string Name = "";
        public string DataType = "";
        public string Comment = "";
        public bool Visible = true;
        public bool Writeble = true;

        public List<SiemensRawTag> Childs = new List<SiemensRawTag>(); //!< Вложенные тэги, например, при парсинге структуры

        public SiemensRawTag(StreamReader sr, ref int TotalNumLine, string Line)
        {
            Line = CommonFunc.DeleteSpaces(Line);
            DeleteBraces(ref Line);                        

            // A comment is kept only when the line contains exactly one "//".
            string[] Strs = Line.Split(new string[] { @"//" }, StringSplitOptions.None);
            if (Strs.Length == 2)
                Comment = CommonFunc.DeleteSpaces(Strs[1]);

            // Only the first two parts are used, so an initial value is dropped: "Speed : Int :=
            // 5" gives type "Int". A line with no colon throws.
            string[] NameData = Strs[0].Split(':');
            if (NameData.Length < 2)
                throw new Exception(Properties.Resources.NoColon);

            Name = CommonFunc.DeleteSpaces(NameData[0]);
            DataType = CommonFunc.DeleteSpaces(NameData[1]);

            if (CommonFunc.CompareString(DataType, "Date_And_Time"))
                DataType = "DT";

            // Since && binds before ||, this matches a plain Struct or any type that contains both
            // "Struct" and "Array".
            if ((CommonFunc.CompareString(DataType, "Struct")) || (DataType.IndexOf("Struct", StringComparison.OrdinalIgnoreCase) >= 0) && (DataType.IndexOf("Array", StringComparison.OrdinalIgnoreCase) >= 0))
            {
                while (true)
                {
                    string str = CommonFunc.DeleteSpaces(sr.ReadLine());
                    ++TotalNumLine;
                    // Any line containing END_STRUCT ends this level, so a nested struct consumes
                    // its own END_STRUCT before the outer loop resumes.
                    if (str.IndexOf("END_STRUCT", StringComparison.OrdinalIgnoreCase) >= 0)
                        break;

                    Childs.Add(new SiemensRawTag(sr, ref TotalNumLine, str));
                }
            }
        }

        public SiemensRawTag(string name, string dataType)
        {
            this.Name = name;
            this.DataType = dataType;            
        }

        private void DeleteBraces(ref string Line)
        {
            int FirstBrace = Line.IndexOf('{');
            int SecondBrace = Line.IndexOf('}');
            if ((FirstBrace == -1) || (SecondBrace == -1) || (SecondBrace < FirstBrace))
                return;

            // The substring starts at '{' and stops before '}', and removing spaces lets
            // "ExternalWritable := 'False'" match.
            string Braces = Line.Substring(FirstBrace, SecondBrace - FirstBrace).Replace(" ", "");
            
            if ((Braces.IndexOf(@"ExternalAccessible:='False", StringComparison.OrdinalIgnoreCase) >= 0) ||
                (Braces.IndexOf(@"ExternalVisible:='False", StringComparison.OrdinalIgnoreCase) >= 0))
                Visible = false;
            if (Braces.IndexOf(@"ExternalWritable:='False", StringComparison.OrdinalIgnoreCase) >= 0)
                Writeble = false;
            // Only the first {...} block is removed, together with its closing brace.
            Line = Line.Remove(FirstBrace, SecondBrace - FirstBrace + 1);          
        }
    }
}
