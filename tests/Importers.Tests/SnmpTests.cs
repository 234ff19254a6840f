/*
 * Runs the SNMP importer's form against a local snmpd agent. SnmpAgent runs a bash script once per
 * test class to lay out the agent, its data and the tool links in a temporary folder. It then
 * asserts a zero exit code, and on dispose it kills the agent by its pid file. Each test builds a
 * command file with an SNMP version and a community, then pumps the form's messages until the walk
 * and translate processes are gone and the tree is filled. The tests check walked values, picking
 * nodes into the table, reading values again in two ways, the export, the fallback output file and
 * the timeout warning.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Importers.Tests
{
    /// <summary>
    /// snmpd on udp 127.0.0.1:16161, the data folder and the tool links, laid out by stubs/snmp.
    /// </summary>
    public class SnmpAgent : IDisposable
    {
        readonly string Folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public SnmpAgent()
        {
            // The script path climbs five folders up from the test binaries' folder.
            var script = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../stubs/snmp/start.sh"));
            // The script gets the folder and the test host's executable path. UseShellExecute is
            // false, so bash is started directly.
            var setup = Process.Start(new ProcessStartInfo("bash", $"\"{script}\" setup \"{Folder}\" \"{Application.ExecutablePath}\"") { UseShellExecute = false });
            setup.WaitForExit();
            Assert.Equal(0, setup.ExitCode);
        }

        public void Dispose()
        {
            // The agent's pid is read from snmpd.pid in the folder that setup filled.
            Process.Start("kill", File.ReadAllText(Path.Combine(Folder, "snmpd.pid")).Trim()).WaitForExit();
        }
    }

    public class SnmpTests : IClassFixture<SnmpAgent>
    {
        /// <summary>
        /// Returns a function of the CSV path, the shape FormDriver takes for its command text.
        /// </summary>
        static Func<string, string> Command(string version, string community) => csv =>
            "{\"Command\":{\"Name\":\"Import\",\"Parameters\":{\"CSVFile\":\"" + csv + "\",\"Property\":\"\"}}," +
            "\"Properties\":{\"hostname\":\"127.0.0.1:16161\",\"version\":\"" + version + "\",\"community\":\"" + community + "\"}}";

        /// <summary>
        /// Pumps the form's messages until the condition holds.
        /// </summary>
        static void WaitFor(Func<bool> condition, int seconds = 90)
        {
            // DoEvents runs the form's queued messages on this thread, so work finished elsewhere
            // can reach the condition. Sleep(1) keeps the loop from spinning, and a missed
            // deadline fails the test.
            var until = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                Assert.True(DateTime.Now < until, "timed out");
                Application.DoEvents();
                System.Threading.Thread.Sleep(1);
            }
        }

        static void WaitForTree(FormDriver driver)
        {
            var tree = driver.Get<TreeView>("MainTree");
            // The tree counts as ready once the form's snmpwalk and snmptranslate fields both read
            // null, the tree is enabled, and it has nodes.
            WaitFor(() => driver.Get<Process>("snmpwalk") == null && driver.Get<Process>("snmptranslate") == null && tree.Enabled && tree.Nodes.Count > 0);
        }

        /// <summary>
        /// Searches depth first and returns the first node whose text matches, or null when none
        /// does.
        /// </summary>
        static TreeNode Find(TreeNodeCollection nodes, string text) =>
            nodes.Cast<TreeNode>().Select(n => n.Text == text ? n : Find(n.Nodes, text)).FirstOrDefault(n => n != null);

        [Fact]
        public void WalksParsesPicksReadsAndImports()
        {
            using (var driver = new FormDriver(typeof(snmp_import.MainForm), Command("V_02", "public")))
            {
                WaitForTree(driver);
                var walk = driver.Get<System.Collections.Generic.Dictionary<string, string>>("WalkResult");
                // Walked values keep their quotes.
                Assert.Equal("\"snmp-import-agent\"", walk["1.3.6.1.2.1.1.5.0"]);
                // The walk ends in mib-2's last object; a walk cut short loses its tail.
                Assert.Equal("0", walk["1.3.6.1.2.1.92.1.2.2.0"]);

                var tree = driver.Get<TreeView>("MainTree");
                // Checking nodes adds rows to the first table of dataSet1 in the order of
                // checking. Column 4 holds each row's value.
                Find(tree.Nodes, "sysName").Checked = true;
                Find(tree.Nodes, "sysLocation").Checked = true;
                var table = driver.Get<DataSet>("dataSet1").Tables[0];
                Assert.Equal(new[] { "sysName", "sysLocation" }, table.Rows.Cast<DataRow>().Select(r => (string) r[0]));

                var values = new object[] { "\"snmp-import-agent\"", "\"loopback test bench\"" };
                Assert.Equal(values, table.Rows.Cast<DataRow>().Select(r => r[4]));
                // Clearing column 4 first shows that the re-read is what fills it.
                foreach (DataRow row in table.Rows)
                    row[4] = DBNull.Value;
                driver.Click("ReadFromDeviceRB_Click");
                WaitForTree(driver);
                Assert.Equal(values, table.Rows.Cast<DataRow>().Select(r => r[4]));

                foreach (DataRow row in table.Rows)
                    row[4] = DBNull.Value;
                driver.Click("ReadTableButton_Click");
                // This read runs on the background worker, so the wait is on IsBusy rather than on
                // the tree.
                WaitFor(() => !driver.Get<System.ComponentModel.BackgroundWorker>("GetBackgroundWorker").IsBusy);
                Assert.Equal(values, table.Rows.Cast<DataRow>().Select(r => r[4]));

                driver.Click("ImportRB_Click");
                // OIDs are exported with a leading dot.
                Assert.Equal(new[] { "Name;DataType;Access;OID", "sysName;string;ReadWrite;.1.3.6.1.2.1.1.5.0", "sysLocation;string;ReadWrite;.1.3.6.1.2.1.1.6.0" }, driver.Exported());
            }
        }

        [Fact]
        public void VersionOneWalks()
        {
            using (var driver = new FormDriver(typeof(snmp_import.MainForm), Command("V_01", "public")))
            {
                WaitForTree(driver);
                Assert.Equal("\"loopback test bench\"", driver.Get<System.Collections.Generic.Dictionary<string, string>>("WalkResult")["1.3.6.1.2.1.1.6.0"]);

                // Without a configuration the table goes to mpsimport.csv in the working directory.
                driver.Form.GetType().GetField("Config", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(driver.Form, null);
                driver.Click("ImportRB_Click");
                Assert.Equal("Name;DataType;Access;OID", File.ReadAllText("mpsimport.csv", System.Text.Encoding.Unicode).Trim());
                File.Delete("mpsimport.csv");
            }
        }

        [Fact]
        public void WrongCommunityEndsInTheTimeoutWarning()
        {
            using (var driver = new FormDriver(typeof(snmp_import.MainForm), Command("V_02", "wrong")))
            {
                WaitForTree(driver);
                // A wrong community leaves the walk empty, sets TimeoutDetected and shows the
                // warning label.
                Assert.True(driver.Get<bool>("TimeoutDetected"));
                Assert.True(driver.Get<ToolStripStatusLabel>("TimeoutWarning").Visible);
                Assert.Empty(driver.Get<System.Collections.Generic.Dictionary<string, string>>("WalkResult"));
            }
        }
    }
}
