/*
 * Unit tests that feed small in-memory text exports to the type, data block and function block
 * parsers, then check the parsed names, data types, flags, nested children and the line counter
 * each constructor advances through its ref argument. Address helpers in CommonFunc are checked
 * for type lengths, alignment choices and a running address total carried across calls. Error
 * messages and the help lookup are checked as well.
 */
using System;
using System.IO;
using System.Text;
using SiemensImport;
using Xunit;

namespace SiemensImport.Tests
{
    public class ParserTests
    {
        /// <summary>
        /// Wraps the text in a UTF-8 memory stream, so each parser reads line by line from memory
        /// with no file on disk.
        /// </summary>
        static StreamReader Reader(string text)
        {
            return new StreamReader(new MemoryStream(Encoding.UTF8.GetBytes(text)));
        }

        [Fact]
        public void UserTypeParsesNestedStructAttributesAndComment()
        {
            // The header line goes in as a separate argument, so the counter only covers the
            // twelve lines of the text, from VERSION to END_TYPE.
            int line = 0;
            var udt = new SiemensUserType(Reader(
                "VERSION : 0.1\n STRUCT\n  Speed : Real;   // set point\n" +
                "  Running { ExternalWritable := 'False'} : Bool;\n" +
                "  Hidden { ExternalVisible := 'False'} : Int;\n" +
                "  Limits : Struct\n   Low : Int;\n   High : Int;\n  END_STRUCT;\n END_STRUCT;\n\nEND_TYPE\n"),
                ref line, "TYPE \"Motor\"");

            Assert.Equal("Motor", udt.Name);
            Assert.Equal(4, udt.Tags.Count);
            Assert.Equal("set point", udt.Tags[0].Comment);
            Assert.Equal("Real", udt.Tags[0].DataType);
            // Tags[1] sets only ExternalWritable, so it is expected to stay visible, and Tags[2]
            // sets only ExternalVisible, so it stays writable.
            Assert.False(udt.Tags[1].Writeble);
            Assert.True(udt.Tags[1].Visible);
            Assert.False(udt.Tags[2].Visible);
            Assert.True(udt.Tags[2].Writeble);
            Assert.Equal("Struct", udt.Tags[3].DataType);
            // The nested Struct keeps its members as children in source order, not as top-level
            // tags.
            Assert.Equal(new[] { "Low", "High" }, udt.Tags[3].Childs.ConvertAll(t => t.Name));
            Assert.Equal(12, line);
        }

        [Fact]
        public void DataBlockIsUsableOnlyWithoutOptimizedAccess()
        {
            int line = 0;
            var plain = new SiemensDataBlock(Reader(
                "{ S7_Optimized_Access := 'FALSE' }\n STRUCT\n  Count : DInt;\n" +
                "  Motors : Array[1..2] of Struct\n   On : Bool;\n  END_STRUCT;\n END_STRUCT;\nBEGIN\nEND_DATA_BLOCK\n"),
                ref line, "DATA_BLOCK \"Line1\"");
            // With optimized access off, the block is usable and the array-of-struct member keeps
            // its struct fields as children.
            Assert.True(plain.CanByUse);
            Assert.Equal(2, plain.Tags.Count);
            Assert.Equal("On", plain.Tags[1].Childs[0].Name);

            line = 0;
            // The trailing NEXT line shows how far the parser reads when it skips an optimized
            // block.
            var sr = Reader("{ S7_Optimized_Access := 'TRUE' }\n STRUCT\n  Count : DInt;\n END_STRUCT;\nEND_DATA_BLOCK\nNEXT\n");
            var optimized = new SiemensDataBlock(sr, ref line, "DATA_BLOCK \"Line2\"");
            Assert.False(optimized.CanByUse);
            Assert.Empty(optimized.Tags);
            // The reader must stop right after END_DATA_BLOCK, so the caller can go on to the next
            // block.
            Assert.Equal("NEXT", sr.ReadLine());
        }

        [Fact]
        public void FunctionBlockMakesOneStructPerSectionAndSkipsVarTemp()
        {
            int line = 0;
            var fb = new SiemensFunctionBlock(Reader(
                "VAR_TEMP\n t0 : Int;\nEND_VAR\nVAR_INPUT\n Start : Bool;\n   \nEND_VAR\nVAR_OUTPUT\n Flow : Real;\nEND_VAR\n" +
                "VAR_TEMP\n tmp : Int;\nEND_VAR\nVAR\n State : Int;\nEND_VAR\nBEGIN\nEND_FUNCTION_BLOCK\n"),
                ref line, "FUNCTION_BLOCK \"Pump\"");

            // Both VAR_TEMP sections are left out, and each remaining section becomes one Struct
            // tag named after its keyword, in source order.
            Assert.Equal(new[] { "VAR_INPUT", "VAR_OUTPUT", "VAR" }, fb.Tags.ConvertAll(t => t.Name));
            Assert.All(fb.Tags, t => Assert.Equal("Struct", t.DataType));
            Assert.Equal("Flow", fb.Tags[1].Childs[0].Name);
            Assert.Single(fb.Tags[2].Childs);
        }

        [Fact]
        public void ErrorsCarryTheResourceMessages()
        {
            int line = 0;
            var e = Assert.Throws<Exception>(() => new SiemensUserType(Reader(" STRUCT\n  Speed Real;\n END_STRUCT;\nEND_TYPE\n"), ref line, "TYPE \"Motor\""));
            Assert.Equal("No colon between the tag name and its data type.", e.Message);

            // The single-argument constructor checks the header alone and rejects a name without
            // double quotes.
            e = Assert.Throws<Exception>(() => new SiemensUserType("TYPE Motor"));
            Assert.Equal("Data processing error: block TYPE Motor has an incorrect name (it must stand in double quotes).", e.Message);
        }

        [Fact]
        public void AddressRules()
        {
            Assert.Equal(1, CommonFunc.CalcLenType("Bool"));
            Assert.Equal(4, CommonFunc.CalcLenType("Real"));
            Assert.Equal(12, CommonFunc.CalcLenType("String[10]"));
            // A String with no length is expected to take 256 bytes, and String[10] takes 12.
            Assert.Equal(256, CommonFunc.CalcLenType("String"));
            Assert.Equal(24, CommonFunc.CalcLenType("WString[10]"));
            Assert.Equal(-1, CommonFunc.CalcLenType("Unknown"));

            // An empty previous type means nothing comes before, so no alignment is asked for.
            Assert.Equal(CommonFunc.TypeAlign.NotAlign, CommonFunc.NeedAlign("", "Int"));
            Assert.Equal(CommonFunc.TypeAlign.Align, CommonFunc.NeedAlign("Bool", "Int"));
            Assert.Equal(CommonFunc.TypeAlign.IfOdd, CommonFunc.NeedAlign("Byte", "Int"));
            Assert.Equal(CommonFunc.TypeAlign.IfOdd, CommonFunc.NeedAlign("Int", "Array[0..1] of Int"));
            Assert.Equal(CommonFunc.TypeAlign.NotAlign, CommonFunc.NeedAlign("Int", "Int"));

            // Bytes and bits are passed by ref, so each expected value is the running total after
            // the calls before it; bit 7 plus one Bool rolls over to byte 1, bit 0.
            int bytes = 0, bits = 7;
            Assert.True(CommonFunc.CalcNextFreeAddress("Bool", ref bytes, ref bits));
            Assert.Equal((1, 0), (bytes, bits));
            Assert.True(CommonFunc.CalcNextFreeAddress("Array[1..10] of Bool", ref bytes, ref bits));
            Assert.Equal(4, bytes);
            Assert.True(CommonFunc.CalcNextFreeAddress("Array[0..2] of Byte", ref bytes, ref bits));
            Assert.Equal(8, bytes);
            Assert.True(CommonFunc.CalcNextFreeAddress("DInt", ref bytes, ref bits));
            Assert.Equal(12, bytes);
            Assert.False(CommonFunc.CalcNextFreeAddress("Unknown", ref bytes, ref bits));
            // An array of a user type cannot be sized here, so the call returns false and leaves
            // the running total at 12.
            Assert.False(CommonFunc.CalcNextFreeAddress("Array[1..4] of \"Motor\"", ref bytes, ref bits));
            Assert.Equal(12, bytes);

            int count = 0, first = 0;
            string type = "";
            Assert.True(CommonFunc.ExtractArray("Array[1..10] of \"Motor\"", ref count, ref type, ref first));
            // The element type comes back with its quotes stripped, and first holds the lower
            // bound.
            Assert.Equal((10, "\"Motor\"".Trim('"'), 1), (count, type, first));
            // A lower bound above the upper bound, or a bound that is not a number, makes the call
            // return false.
            Assert.False(CommonFunc.ExtractArray("Array[5..2] of Int", ref count, ref type, ref first));
            Assert.False(CommonFunc.ExtractArray("Array[a..2] of Int", ref count, ref type, ref first));
        }

        [Fact]
        public void HelpWithoutItsConfigFileReturnsFalse()
        {
            // The test expects false when the help is asked for and its config file is absent.
            Assert.False(HelpApplication.HELP.ShowHelp("index.html"));
        }
    }
}
