/*
 * Holds one imported tag's settings as strings and works out from them whether the tag is
 * supported and writable. GetDGVRow then flattens the tag into a grid row.
 */
namespace mitsubishi_slmp_import
{
    class Symbol
    {
        public bool Selected;
        public string Name;
        public string TypeInOPC;
        public string InterpretAs;
        public string DataType;
        public string MemArea;
        public string MemAddress;
        public string Bit;
        public string StringLen;
        public string Comment;
        public bool Supported = true;
        public bool SupportedRW = true;
        public bool RW = true;

        public Symbol(string name, string typeInOPC, string interpretAs, string dataType, string memArea, string memAddress, string bit, string stringLen, string comment)
        {
            this.Selected = false;
            this.Name = name;
            this.TypeInOPC = typeInOPC;
            this.InterpretAs = interpretAs;
            this.DataType = dataType;
            this.MemArea = memArea;
            this.MemAddress = memAddress;
            this.Bit = bit;
            this.StringLen = stringLen;
            this.Comment = comment;
            // A type that begins with '?' or an empty memory area marks the tag as unsupported.
            if (this.TypeInOPC.StartsWith("?") || this.MemArea == "")
            {
                this.Supported = false;
            }
            // Timer, counter and input areas are forced to read-only.
            if (this.MemArea.IndexOf("Timer (T)") >= 0 || this.MemArea.IndexOf("Retentive Timer (ST)") >= 0 || this.MemArea.IndexOf("Counter (C)") >= 0 || this.MemArea.IndexOf("Long Counter (LC)") >= 0 || this.MemArea.IndexOf("Input (X)") >= 0)
            {
                this.RW = false;
                this.SupportedRW = false;
            }
            try
            {
                // Link Register addresses are read as hex and stored back in decimal, so "1A"
                // becomes "26".
                if (this.MemArea.IndexOf("Link Register (W)") >= 0)
                {
                    int addr = System.Convert.ToInt32(this.MemAddress, 16);
                    this.MemAddress = addr.ToString();
                }

                // The parse only validates the address: any address that is not a decimal integer,
                // including a hex address outside the Link Register area, makes the tag
                // unsupported.
                int.Parse(this.MemAddress);
            }
            catch (System.Exception)
            {
                this.Supported = false;
            }
        }

        public object[] GetDGVRow()
        {
            // Columns are, in order: selection, name, interpretation, area, type, address, bit,
            // string length, access text and comment. TypeInOPC and the Supported flags are not
            // shown.
            return new object[] { this.Selected, this.Name, this.InterpretAs, this.MemArea, this.DataType, this.MemAddress, this.Bit, this.StringLen, this.RW ? "ReadWrite" : "ReadOnly", this.Comment };
        }
    }
}
