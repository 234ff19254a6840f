/*
 * Helpers for sizing and laying out declared data types. CalcLenType maps a type name to its byte
 * size, using ParceDataString for string lengths; arrays and "reset" get 0, and unknown types get
 * -1. CalcNextFreeAddress advances a byte/bit cursor with CalcLenType and, for arrays,
 * ExtractArray. NeedAlign tells a caller which padding rule applies between two consecutive types.
 * CreateName, CompareString and DeleteSpaces are text helpers used when parsing declaration lines.
 */
using System;

namespace SiemensImport
{
    public static class CommonFunc
    {
        /// <summary>
        /// Result of NeedAlign; the caller decides how each value is applied to its address cursor.
        /// </summary>
        public enum TypeAlign : int
        {
            Align = 0,
            IfOdd = 1,
            NotAlign = 2
        }

        /// <summary>
        /// Извлечение части строки с количеством элементов массива и типом элемента
        /// </summary>
        /// <param name="ArrayType">Часть строки с типом массива</param>
        /// <param name="Count">Количество элементов массива</param>
        /// <param name="DataType">Тип элемента массива</param>
        /// <param name="FirstIndex">Смещение нижней границы индекса относительно 0</param>
        /// <returns>false в случае ошибки</returns>
        public static bool ExtractArray(string ArrayType, ref int Count, ref string DataType, ref int FirstIndex)
        {
            // Splits only at the first "of" or "OF" (mixed case such as "Of" is not matched):
            // "array[0..9] of int" gives "array[0..9] " and " int", so DataType becomes "int".
            string[] str = ArrayType.Split(new string[] { "of", "OF" }, 2, StringSplitOptions.None);
            if (str.Length != 2)
                return false;

            DataType = str[1].Trim(' ').Trim('"');

            // Exactly one '[' is required: "array[0..9]" gives "array" and "0..9]".
            string[] Range = str[0].Trim(' ').Split('[');
            if (Range.Length != 2)
                return false;

            // "0..9]" loses its bracket and splits into "0" and "9"; anything other than exactly
            // two bounds is rejected.
            string[] CountStr = Range[1].Trim(']').Split(new string[] { ".." }, StringSplitOptions.None);
            if (CountStr.Length != 2)
                return false;

            // A non-numeric or overflowing bound throws inside Parse and ends in the catch as
            // false. DataType is already assigned at this point, so a false return can still leave
            // it changed.
            try
            {
                int Min = Int32.Parse(CountStr[0]);
                int Max = Int32.Parse(CountStr[1]);

                // [0..9] gives Count 10 and FirstIndex 0, and [1..5] gives Count 5 and FirstIndex
                // 1. When Max < Min the method returns false, but Count has already been
                // overwritten.
                Count = Max - Min + 1;
                if (Count <= 0)
                    return false;

                FirstIndex = Min;
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Вычисляет следующий свободный адрес в символьном файле
        /// </summary>
        /// <param name="DataType">Тип данных</param>
        /// <param name="TotalNumByte">Количество байтов</param>
        /// <param name="TotalNumBit">Количество битов</param>
        /// <returns>false в случае ошибки</returns>
        public static bool CalcNextFreeAddress(string DataType, ref int TotalNumByte, ref int TotalNumBit)
        {
            // Lower-casing lets "Array", "BOOL" and similar spellings match the lower-case checks
            // below.
            DataType = DataType.ToLower();
            // Arrays pass this check because they size to 0. Unknown scalar types fail here,
            // before either cursor value is touched.
            if (CalcLenType(DataType) == -1)
                return false;

            if (DataType.IndexOf("array") >= 0)
            {
                int Count = 0;
                string ElementType = "";
                int FirstIndex = 0;

                if (ExtractArray(DataType, ref Count, ref ElementType, ref FirstIndex) == false)
                    return false;

                // Bool arrays are packed 8 per byte and rounded up: Count 10 adds 1 full byte plus
                // 1 for the 2 leftover bits, giving 2 bytes.
                if (ElementType == "bool")
                {
                    TotalNumByte += Count / 8;
                    if (Count % 8 > 0)
                        ++TotalNumByte;
                    TotalNumBit = 0;
                }
                else
                {
                    TotalNumBit = 0;
                    int ElementSize = CalcLenType(ElementType);
                              
                    // Element types of size 0, such as nested arrays or struct, are rejected, and so
                    // is an unknown element type of size -1.
                    if (ElementSize <= 0)
                        return false;

                    // An int array [0..9] adds 10 * 2 = 20 bytes.
                    TotalNumByte += Count * ElementSize;                  
                }

                // Выравнивание, т.к. после массива всегда будет другой тип, округляем в большую сторону
                if (TotalNumByte % 2 == 0)
                    return true;

                // Odd totals are rounded up to even: starting at byte 3, a 10-element bool array
                // gives 3 + 2 = 5, which becomes 6.
                TotalNumByte += 1;                
                return true;
            }

            // A single bool only moves the bit cursor from 0 to 7; the eighth bool wraps to bit 0
            // of the next byte, so byte 4 bit 7 becomes byte 5 bit 0.
            if (DataType == "bool")
            {
                if (TotalNumBit == 7)
                {
                    TotalNumBit = 0;
                    ++TotalNumByte;
                }
                else
                    ++TotalNumBit;
                return true;
            }

            // Every other known type adds its table size and clears the bit cursor: a dint at byte
            // 6 moves the cursor to 10.
            TotalNumByte += CalcLenType(DataType);
            TotalNumBit = 0;

            return true;
        }

        /// <summary>
        /// Извлекает длину строкового типа данных вида string[...]
        /// </summary>
        /// <param name="DataType">Тип данных</param>
        /// <param name="OutData">Тип данных без длины</param>
        /// <returns>-1 в случае ошибки, 254 если длина не указана, иначе длину строки</returns>
        public static int ParceDataString(string DataType, out string OutData)
        {
            // This value is what the caller sees if parsing throws, because OutData is reassigned
            // only after a successful parse.
            OutData = "unknown_string";            
            try
            {
                // Without exactly one '[' the whole text counts as an unsized string of length
                // 254: "string" returns 254 with OutData "string".
                string[] Parts = DataType.Split('[');
                if (Parts.Length != 2)
                {                    
                    OutData = DataType;
                    return 254;
                }
                // "string[20]" gives Parts "string" and "20]", so the method returns 20 with
                // OutData "string". A negative or non-numeric length throws and yields -1.
                uint StringLen = UInt32.Parse(Parts[1].Trim(']'));
                OutData = Parts[0];
                return (int)StringLen;
            }
            catch (System.Exception)
            {
                return -1;
            }
        }

        /// <summary>
        /// Вычисляет длину данных
        /// </summary>
        /// <param name="DataType">Тип данных</param>
        /// <returns>-1 в случае ошибки, длину данных DataType</returns>
        public static int CalcLenType(string DataType)
        {
            DataType = DataType.ToLower();
            if (DataType == "reset")
                return 0;
            // Arrays report 0 because their size depends on the bounds; CalcNextFreeAddress works
            // it out through ExtractArray.
            if (DataType.IndexOf("array") >= 0)
                return 0;
            // Any type containing "string" lands here, including "wstring", so the switch below
            // never sees string types.
            if ((DataType.IndexOf("string") >= 0) || (DataType.IndexOf("wstring") >= 0))
            {
                string DataStr = "";
                int Res = ParceDataString(DataType, out DataStr);
                if (Res < 0)
                    return -1;

                // Sizes include header bytes: string[20] is 20 + 2 = 22, wstring[20] is 20 * 2 + 4
                // = 44, and an unsized string is 256.
                if (DataType.IndexOf("wstring") >= 0)
                    return Res * 2 + 4;
                else
                    return Res + 2;
            }

            switch (DataType)
            {
                case "bool": return 1;
                case "byte": return 1;
                case "char": return 1;
                case "sint": return 1;
                case "usint": return 1;
                case "wchar": return 2;
                case "word": return 2;
                case "int": return 2;
                case "uint": return 2;
                case "date": return 2;
                case "dword": return 4;
                case "dint": return 4;
                case "udint": return 4;
                case "real": return 4;
                case "tod": return 4;
                case "time": return 4;
                case "time_of_day": return 4;
                case "lreal": return 8;
                case "dt": return 8;
                case "s5time": return 2;
                case "aom_ident": return 4;
                case "conn_any": return 2;
                case "conn_ouc": return 2;
                case "conn_prg": return 2;
                case "cref": return 8;
                case "db_any": return 2;
                case "db_www": return 2;
                case "dtl": return 12;
                case "event_any": return 4;
                case "event_att": return 4;
                case "event_hwint": return 4;
                case "errorstruct": return 28;
                case "hw_any": return 2;
                case "hw_device": return 2;
                case "hw_dpslave": return 2;
                case "hw_hsc": return 2;
                case "hw_ieport": return 2;
                case "hw_interface": return 2;
                case "hw_io": return 2;
                case "hw_iosystem": return 2;
                case "hw_pto": return 2;
                case "hw_pwm": return 2;
                case "hw_submodule": return 2;
                case "iec_counter": return 6;
                case "iec_dcounter": return 12;
                case "iec_scounter": return 3;
                case "iec_timer": return 16;
                case "iec_ucounter": return 6;
                case "iec_udcounter": return 12;
                case "iec_uscounter": return 3;
                case "nref": return 8;
                case "ob_any": return 2;
                case "ob_att": return 2;
                case "ob_cyclic": return 2;
                case "ob_delay": return 2;
                case "ob_diag": return 2;
                case "ob_hwint": return 2;
                case "ob_pcycle": return 2;
                case "ob_startup": return 2;
                case "ob_timeerror": return 2;
                case "ob_tod": return 2;
                case "pip": return 2;
                case "port": return 2;
                case "rtm": return 2;
                case "struct": return 2;
            }

            // Names missing from the table return -1, which callers treat as an error.
            return -1;
        }

        /// <summary>
        /// Формируется строка с именем DataBlock'а
        /// </summary>
        /// <param name="Line">Исходная строка</param>
        /// <returns>Строка с именем</returns>
        public static string CreateName(string Line)
        {            
            // Strips the outer quotes, then needs exactly one inner quote: DATA_BLOCK "Motor"
            // becomes DATA_BLOCK "Motor and then "Motor". A line without quotes gives one part and
            // returns an empty string.
            string[] Parts = Line.Trim('"').Split('"');
            if (Parts.Length != 2)
                return String.Empty;

            return Parts[1];
        }
                
        /// <summary>
        /// Сравнение строк без учёта регистра
        /// </summary>
        /// <param name="St1">Первая строка</param>
        /// <param name="St2">Вторая строка</param>
        /// <returns>true - если строки равны</returns>
        public static bool CompareString(string St1, string St2)
        {
            return String.Equals(St1, St2, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Возвращает необходимость выравнивания
        /// </summary>
        /// <param name="LastDataType">Последний тип данных</param>
        /// <param name="DataType">Текущий тип данных</param>
        /// <returns>Тип выравнивания</returns>
        public static TypeAlign NeedAlign(string LastDataType, string DataType)
        {
            // An empty previous type means the first item, so no padding is applied.
            if (LastDataType == "")
                return TypeAlign.NotAlign;
            // Moving from bits to any non-bool type needs the full Align rule. Bool after bool
            // falls through, since size 1 is not greater than 1.
            if (CompareString(LastDataType, "bool") && (!CompareString(DataType, "bool")))            
                return TypeAlign.Align;
            
            // A one-byte type followed by a larger one (byte then int) pads only if the address is
            // odd. Unknown types size -1 and never match here.
            if ((CalcLenType(LastDataType) == 1) && (CalcLenType(DataType) > 1))
            {
                return TypeAlign.IfOdd;
            }

            // A struct or array next always gets IfOdd, whatever came before; arrays size 0, so
            // the size rule above cannot catch them.
            if ((CompareString(DataType, "Struct")) || (DataType.ToLower().IndexOf("array", StringComparison.OrdinalIgnoreCase) >= 0))
                return TypeAlign.IfOdd;
            
            return TypeAlign.NotAlign;
        }

        /// <summary>
        /// Удаление лишних символов из строки
        /// </summary>
        /// <param name="Line">Строка, из которой удаляются пробелы/табуляция/" и т.д.</param>
        /// <returns>Строка без лишних символов</returns>
        public static string DeleteSpaces(string Line)
        {
            // Only the ends are trimmed: "  Speed : Int;" becomes "Speed : Int", and inner spaces
            // stay.
            char[] NeedDelChars = new char[] { ' ', '\t', ';', '\"' };
            Line = Line.Trim(NeedDelChars);

            return Line;
        }            
    }
}
