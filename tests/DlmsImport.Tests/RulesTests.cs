/*
 * Tests the DLMS import rules. The first is the tri-state Check of a DlmsTag tree, which cascades
 * down through a middle group and reports up through every parent. The second is cloning, which
 * copies the access and links the children to the copy. The third is the parsing and ordering of
 * OBIS codes. Leaf builds an active energy register tag under a parent, and an empty type gives a
 * disabled tag.
 */
using System.Collections.Generic;
using System.Linq;
using DlmsImport;
using Xunit;

namespace DlmsImport.Tests
{
    public class RulesTests
    {
        static DlmsTag Leaf(DlmsTag parent, string type = "double")
        {
            var tag = new DlmsTag("T1", "Energy.Active.ImportT1", "1.0.1.8.1.255", type, "Register (IC:3)", "0.001", "ActiveEnergy", "2", "", "", "", ref parent);
            parent.Child.Add(tag);
            return tag;
        }

        [Fact]
        public void CheckCascadesDownAndUpThroughParents()
        {
            // The root and the group are enabled here, so the cascade passes through them.
            var root = new DlmsTag("Energy") { Enable = true };
            var group = new DlmsTag("Active", "", ref root) { Enable = true };
            root.Child.Add(group);
            var t1 = Leaf(group);
            var t2 = Leaf(group);
            var unsupported = Leaf(group, "");
            Assert.True(t1.Enable);
            Assert.False(unsupported.Enable);

            root.Check = true;
            Assert.Equal(new bool?[] { true, true, false }, group.Child.Select(t => t.Check));
            Assert.Equal(true, group.Check);

            // The disabled child's own check counts toward its group's state. With t1 unchecked,
            // the group and the root both turn null, and checking t1 again makes both true.
            unsupported.Check = true;
            t1.Check = false;
            Assert.Null(group.Check);
            Assert.Null(root.Check);
            t1.Check = true;
            Assert.Equal(true, root.Check);

            t2.Check = false;
            Assert.Null(group.Check);
            Assert.Null(root.Check);

            // A clone keeps the access, and its children report to the clone.
            t1.RW = true;
            // Cloning copies RW and links the copy's children to the copy. Checking the copy's
            // second child leaves all of its children checked, so the copy turns true while the
            // original group stays null.
            var copy = (DlmsTag) group.Clone();
            Assert.Equal(true, copy.Child[0].RW);
            copy.Child[1].Check = true;
            Assert.Equal(true, copy.Check);
            Assert.Null(group.Check);
        }

        [Fact]
        public void ObisCodesParseNameAndOrder()
        {
            var codes = new List<OBISitem> { new OBISitem("1.0.1.8.2.255"), new OBISitem("0.0.96.1.0.255"), new OBISitem("1.0.1.8.0.255") };
            // CompareTo orders codes field by field, so 0.0.96.1.0.255 comes first and
            // 1.0.1.8.0.255 comes before 1.0.1.8.2.255.
            codes.Sort((x, y) => x.CompareTo(y));
            Assert.Equal(new[] { "0.0.96.1.0.255", "1.0.1.8.0.255", "1.0.1.8.2.255" }, codes.Select(c => c.Name));
            var code = codes[2];
            // As, Cs, Ds and Es give the first, third, fourth and fifth fields. A code with only
            // four fields must throw.
            Assert.Equal(new[] { "1", "1", "8", "2" }, new[] { code.As, code.Cs, code.Ds, code.Es });
            Assert.ThrowsAny<System.Exception>(() => new OBISitem("1.0.1.8"));
        }
    }
}
