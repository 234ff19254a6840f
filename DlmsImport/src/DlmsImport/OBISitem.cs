using System;
using System.Linq;

namespace DlmsImport
{
    /// <summary>
    /// An OBIS code "A.B.C.D.E.F" split into its six groups.
    /// </summary>
    public class OBISitem : IComparable<OBISitem>
    {
        public int A, B, C, D, E, F;

        public OBISitem(string obis)
        {
            int[] groups = obis.Split('.').Select(int.Parse).ToArray();
            if (groups.Length != 6)
                throw new FormatException("OBIS code needs six groups: " + obis);
            A = groups[0];
            B = groups[1];
            C = groups[2];
            D = groups[3];
            E = groups[4];
            F = groups[5];
        }

        public string As => A.ToString();
        public string Cs => C.ToString();
        public string Ds => D.ToString();
        public string Es => E.ToString();

        /// <summary>
        /// The code as the DLMS objects name it, e.g. "1.0.1.8.0.255".
        /// </summary>
        public string Name => string.Join(".", A, B, C, D, E, F);

        /// <summary>
        /// Orders by A, then B and so on to F.
        /// </summary>
        public int CompareTo(OBISitem other)
        {
            int[] mine = { A, B, C, D, E, F };
            int[] theirs = { other.A, other.B, other.C, other.D, other.E, other.F };
            return mine.Zip(theirs, (x, y) => x.CompareTo(y)).FirstOrDefault(c => c != 0);
        }
    }
}
