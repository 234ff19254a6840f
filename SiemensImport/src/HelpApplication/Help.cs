/*
 * Opens a help topic either as a web address or in a local offline viewer. ShowHelp reads the
 * fixed server config file (code page 1251) line by line, looking for a global-help flag and a URL
 * prefix whose key depends on the UI culture: Russian, or English for any other language.
 * GetValueFromString pulls the value out of each matching line. Web help is used only when the
 * flag is "true" and a prefix was found; in every other case the viewer is started. Any exception,
 * such as a missing config file or a failed process start, makes ShowHelp return false instead of
 * throwing.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;

namespace HelpApplication
{
    public static class HELP
    {
        const string CfgPath = "c:\\ProgramData\\AlvaVio\\Multi-Protocol MasterOPC Server\\SERVERCFG\\server.cfg";

        /// <summary>
        /// Вызов справки
        /// </summary>
        /// <param name="PathTopic">Раздел справки</param>
        public static bool ShowHelp(string PathTopic)            
        {            
            try
            {
                // The topic is lower-cased once here, so both the web address and the viewer
                // argument get the same lower-case topic.
                PathTopic = PathTopic.ToLower();
                bool GLOBALHELP = false;
                string PrefixHelp = "";
                string PrefixKey = "";

                if (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "ru")
                    PrefixKey = "name = \"PrefixHelpRus\"";
                else
                    PrefixKey = "name = \"PrefixHelpEng\"";

                using (StreamReader ConfigFile = new StreamReader(CfgPath, Encoding.GetEncoding(1251)))
                {
                    while (ConfigFile.EndOfStream != true)
                    {
                        string line = ConfigFile.ReadLine();
                        if (line.IndexOf(@"name = ""GLOBALHELP""", StringComparison.OrdinalIgnoreCase) > 0)
                        {
                            // Only the exact lower-case text "true" enables web help; once the
                            // flag is read as false the loop stops, because no prefix is needed
                            // any more.
                            GLOBALHELP = GetValueFromString(line) == "true";
                            if (GLOBALHELP == false)
                                break;
                        }
                        if (line.IndexOf(PrefixKey, StringComparison.OrdinalIgnoreCase) > 0)
                            PrefixHelp = GetValueFromString(line);
                    }
                }

                // A true flag with no prefix found falls back to the viewer rather than starting a
                // bare topic name.
                if ((GLOBALHELP == true) && (PrefixHelp == ""))
                    GLOBALHELP = false;

                if (GLOBALHELP == true)
                    ShowWebHelp(PathTopic, PrefixHelp);
                else
                    ShowEWriter(PathTopic);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static void ShowWebHelp(string PathTopic, string PathPrefix)
        {
            ProcessStartInfo info = new ProcessStartInfo();
            info.FileName = PathPrefix + PathTopic;
            Process.Start(info);
        }

        private static void ShowEWriter(string PathTopic)
        {
            ProcessStartInfo info = new ProcessStartInfo();

            info.FileName = "eViewer.exe";
            info.Arguments = "HELP\\Help.ebk index.html?" + PathTopic;

            Process.Start(info);
        }

        private static string GetValueFromString(string Line)
        {
            // Takes the text between the first '=' and the word "name" (or the next '='), then
            // trims spaces and quotes: for the line value = "true" name = "GLOBALHELP", s[0] is
            // value = "true" , splitting it gives " \"true\" ", and the method returns true.
            string[] s = Line.Split(new string[] { "name" }, StringSplitOptions.None);
            if (s.Length < 2)
                return "";

            s = s[0].Split('=');
            if (s.Length < 2)
                return "";

            return s[1].Trim().Trim('"');
        }
    }
}
