/*
 * Opens a help topic either as a web page or in a local eViewer help book. ShowHelp scans a fixed
 * server configuration file for a global-help switch and a language-specific URL prefix, then
 * hands the topic to ShowWebHelp or ShowEWriter. GetValueFromString extracts the setting value
 * from each matching line.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Globalization;

namespace HelpApplication
{
    public static class HELP
    {
        public static bool ShowHelp(String PathTopic)
        {
            try
            {
                PathTopic = PathTopic.ToLower();
                bool GlobalHelp = false;
                String PrefixHelp = "";
                // The UI language decides which prefix key is searched: Russian selects
                // PrefixHelpRus, and every other language selects PrefixHelpEng.
                bool Rus = (System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "ru");

                string PrefixPath = "name = \"PrefixHelpEng\"";
                if (Rus)
                {
                    PrefixPath = "name = \"PrefixHelpRus\"";
                }

                using (StreamReader sr = new StreamReader(CfgPath, Encoding.GetEncoding(1251)))
                {
                    while (true)
                    {
                        String l = sr.ReadLine();
                        if (l == null)
                            break;

                        // IndexOf > 0 means a key at the very start of a line is not matched. As
                        // soon as the switch reads anything but true, reading stops and GlobalHelp
                        // stays false.
                        if ((l.IndexOf("name = \"GLOBALHELP\"") > 0))
                        {
                            GlobalHelp = (GetValueFromString(l) == "true");
                            if (!GlobalHelp)
                                break;
                        };

                        if ((l.IndexOf(PrefixPath) > 0))
                            PrefixHelp = (GetValueFromString(l));
                    }
                }
                // If web help is switched on but no prefix was found, the topic falls back to the
                // local viewer.
                if (GlobalHelp & PrefixHelp == "")
                    GlobalHelp = false;
                if (GlobalHelp)
                    ShowWebHelp(PathTopic, PrefixHelp);
                else
                    ShowEWriter(PathTopic);

                return true;
            }
            catch (Exception)
            {
                // Any failure, such as a missing config file or a process that cannot start,
                // returns false instead of throwing.
                return false;
            }
        }

        private static void ShowWebHelp(String PathTopic, String PathPrefix)
        {
            Process.Start(new ProcessStartInfo(PathPrefix + PathTopic));
        }

        private static void ShowEWriter(String PathTopic)
        {
            ProcessStartInfo psi = new ProcessStartInfo();
            psi.FileName = "eViewer.exe";
            psi.Arguments = "HELP\\Help.ebk index.html?" + PathTopic;
            Process.Start(psi);
        }
        private static String GetValueFromString(String l)
        {
            // The value comes before the word name: for value = "true" name = "GLOBALHELP", the
            // part before name splits on '=' into "value " and " "true" ", which gives true after
            // trimming spaces and quotes.
            var s1 = l.Split(new String[] { "name" }, StringSplitOptions.None);
            if (s1.Length < 2)
                return "";
            var s2 = s1[0].Split('=');
            if (s2.Length < 2)
                return "";
            return s2[1].Trim().Trim('"');
        }
        private const String CfgPath = @"c:\ProgramData\AlvaVio\Multi-Protocol MasterOPC Server\SERVERCFG\server.cfg";
    }
}
