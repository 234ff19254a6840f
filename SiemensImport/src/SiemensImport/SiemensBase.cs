using System;
using System.Collections.Generic;
using System.IO;

namespace SiemensImport
{
    /// <summary>
    /// Базовый класс, содержит методы и члены, общие для UDT и DB. Парсит строки
    /// </summary>
    public class SiemensBase
    {
        /// <summary>
        /// Имя
        /// </summary>
        public string Name;
        /// <summary>
        /// The terminator is matched exactly, case-sensitively and before trimming, so indented
        /// text does not end the block.
        /// </summary>
        protected string StopString;
        /// <summary>
        /// Set once, the first time an S7_Optimized_Access line is seen. Later lines are not
        /// checked again.
        /// </summary>
        public bool OptimizationChecked = false;
        public bool CanByUse = true;
        public List<SiemensRawTag> Tags = new List<SiemensRawTag>();    //!< Содержит список тэгов

        public SiemensBase(string NameType)
        {
            Name = CommonFunc.CreateName(NameType);
            if (Name == String.Empty)
                throw new Exception(Properties.Resources.DataProccessingError + NameType + Properties.Resources.IncorrectName);                        
        }

        protected string ProcessFile(StreamReader sr, ref int TotalNumLine, out bool Stop)
        {
            string str = "";
            do            
            {
                str = sr.ReadLine();
                ++TotalNumLine;
                // Blank lines, also those of spaces only, are skipped. The end of the stream is
                // treated the same as the terminator.
                if ((str == null) || (str == StopString))
                {
                    Stop = true;
                    return "";
                }
            } while (str.Trim(' ') == string.Empty);

            str = str.Trim(' ');

            if (!OptimizationChecked && (str.IndexOf("S7_Optimized_Access", StringComparison.OrdinalIgnoreCase) >= 0))
            {
                OptimizationChecked = true;
                // A block is usable only if the attribute says FALSE. Otherwise the rest of the
                // block is skipped and CanByUse is cleared.
                if (str.IndexOf("FALSE", StringComparison.OrdinalIgnoreCase) < 0)
                {
                    CanByUse = false;
                    do
                    {
                        // These skipped lines are counted in TotalNumLine too.
                        str = sr.ReadLine();
                        ++TotalNumLine;
                    } while ((str != null) && (str != StopString));
                    Stop = true;
                    return "";
                }
            }

            Stop = false;
            return str;            
        }
    }
}
