/*
 * Runs an importer's MainForm without the program's entry point. It writes a JSON command file
 * into a new temporary folder, stores that file's path in the program's static Args field, and
 * then creates and shows the form. Tests then call the form's private methods and read its private
 * fields through reflection. The export lands in out.csv in the same folder, and Dispose closes
 * the form and deletes the folder. The assembly attribute runs all tests one after another, so no
 * two drivers set the static Args at once.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Importers.Tests
{
    /// <summary>
    /// Starts a program's MainForm the way its Program does and calls its private handlers.
    /// </summary>
    public class FormDriver : IDisposable
    {
        /// <summary>
        /// Covers public and non-public, instance and static members, so private handlers and
        /// fields can be reached by name.
        /// </summary>
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

        public readonly Form Form;
        public readonly string Folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        /// <summary>
        /// The command file names out.csv in a new folder; command gives its text from that path.
        /// </summary>
        public FormDriver(Type mainForm, Func<string, string> command = null)
        {
            Directory.CreateDirectory(Folder);
            var commandFile = Path.Combine(Folder, "command.json");
            File.WriteAllText(commandFile, (command ?? Command)(Out));
            // The Program type is looked up in the form's namespace, and its Args field is set
            // before the form is created.
            mainForm.Assembly.GetType(mainForm.Namespace + ".Program").GetField("Args").SetValue(null, new[] { commandFile });
            Form = (Form) Activator.CreateInstance(mainForm);
            Form.Show();
        }

        public static string Data(string name) => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", name);

        public string Out => Path.Combine(Folder, "out.csv");

        /// <summary>
        /// The default command: Import, with the given CSV path and an empty Property.
        /// </summary>
        public static string Command(string csvFile) => "{\"Command\":{\"Name\":\"Import\",\"Parameters\":{\"CSVFile\":\"" + csvFile + "\",\"Property\":\"\"}}}";

        public object Call(string method, params object[] args)
        {
            return Form.GetType().GetMethod(method, Any).Invoke(Form, args);
        }

        /// <summary>
        /// Event handlers are invoked with the form as sender and EventArgs.Empty.
        /// </summary>
        public void Click(string handler) => Call(handler, Form, EventArgs.Empty);

        public T Get<T>(string field) => (T) Form.GetType().GetField(field, Any).GetValue(Form);

        /// <summary>
        /// Reads the export as UTF-16, splits it on either line ending, and drops empty lines.
        /// </summary>
        public string[] Exported() => File.ReadAllText(Out, Encoding.Unicode).Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);

        public void Dispose()
        {
            Form.Dispose();
            Directory.Delete(Folder, true);
        }
    }
}
