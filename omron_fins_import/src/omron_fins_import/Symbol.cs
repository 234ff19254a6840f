/*
 * Holds one imported tag's properties as strings. At construction it works out whether the tag is
 * supported and whether it is ReadWrite, then supplies these values as a grid row. AddIndex gives
 * the tag numbered variants of its first name.
 */
using System;
namespace omron_fins_import
{
    class Symbol
    {
        string DefaultName;
        public bool Selected;
        public String Name;
        public String TypeInOPC;
        public String InterpretAs;
        public String DataType;
        public String MemArea;
        public String MemAddress;
        public String Bit;
        public String StringLen;
        public String Comment;
        public bool RW;
        /// <summary>
        /// Next suffix for AddIndex, starting at 1 for each instance.
        /// </summary>
        int Index = 1;
        public bool Supported = true;

        public Symbol(String name, String typeInOPC, String interpretAs, String dataType, String memArea, String memAddress, String bit, String stringLen, String comment)
        {
            Selected = false;
            Name = name;
            DefaultName = Name;
            TypeInOPC = typeInOPC;
            InterpretAs = interpretAs;
            DataType = dataType;
            MemArea = memArea;
            MemAddress = memAddress;
            Bit = bit;
            StringLen = stringLen;
            Comment = comment;
            if(TypeInOPC.StartsWith("?") || MemArea == "")
                Supported = false;
            // RW
            try
            {
                // && binds tighter than ||, so only a CIO address is parsed. A CIO address of 100
                // or above, or any HR or DM address, is ReadWrite. A non-numeric CIO address
                // throws FormatException, which leaves RW false.
                if (MemArea == "CIO Area (CIO)" && UInt32.Parse(MemAddress) >= 100 
                   ||
                    MemArea == "Holding Bit Area (HR)"
                   ||
                    MemArea == "DM Area (DM)")
                    RW = true;
            }
            catch (FormatException) { }
        }

        public object[] GetDGVRow()
        {
            return new object[] { Selected, Name,
                        InterpretAs, DataType, MemArea, MemAddress, Bit, StringLen,
                        RW ? "ReadWrite" : "ReadOnly", Comment };
        }

        public void AddIndex()
        {
            // Builds from the constructor's name, so suffixes never stack: Tag becomes Tag_1, then
            // Tag_2.
            Name = DefaultName + "_" + Index++;
        }
    }
}
