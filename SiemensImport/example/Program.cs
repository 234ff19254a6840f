/*
 * Reads the file named by the first argument line by line. A line starting with TYPE, DATA_BLOCK
 * or FUNCTION_BLOCK is handed, with the same reader and line counter, to the matching block
 * constructor, which can read on from there. Each parsed block is printed with its tag tree, and
 * the recursive Print adds two spaces of indent per level.
 */
using System;
using System.IO;
using SiemensImport;

namespace SiemensImport.Example
{
    /// <summary>
    /// Reads a TIA Portal external source file and prints the tag tree of each block.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            // Passed by ref, so the block constructors can move the counter past the lines they
            // read, and error messages report that position.
            int line = 0;
            using (StreamReader sr = new StreamReader(args[0]))
            {
                string str;
                while ((str = sr.ReadLine()) != null)
                {
                    ++line;
                    SiemensBase block = null;
                    try
                    {
                        if (str.StartsWith("TYPE "))
                            block = new SiemensUserType(sr, ref line, str);
                        else if (str.StartsWith("DATA_BLOCK "))
                            block = new SiemensDataBlock(sr, ref line, str);
                        else if (str.StartsWith("FUNCTION_BLOCK "))
                            block = new SiemensFunctionBlock(sr, ref line, str);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("Line {0}: {1}", line, e.Message);
                    }
                    // A parse failure, or a line that opens no block, leaves block null.
                    if (block == null)
                        continue;
                    // The first word of the header line is the keyword, for example DATA_BLOCK.
                    Console.WriteLine("{0} {1} (CanByUse {2})", str.Split(' ')[0], block.Name, block.CanByUse);
                    foreach (SiemensRawTag tag in block.Tags)
                        Print(tag, "  ");
                }
            }
        }

        static void Print(SiemensRawTag tag, string indent)
        {
            Console.WriteLine("{0}{1} : {2} Visible={3} Writeble={4} // {5}", indent, tag.Name, tag.DataType, tag.Visible, tag.Writeble, tag.Comment);
            foreach (SiemensRawTag child in tag.Childs)
                Print(child, indent + "  ");
        }
    }
}
