/*
 * Opens a help topic either through the shell or in a local viewer, depending on settings read
 * from a server config file. ShowHelp scans the config for a global-help flag and a
 * language-specific URL prefix, then hands the lowercased topic to ShowWebHelp or ShowEWriter. Any
 * exception, such as a missing config file or a failed launch, makes ShowHelp return false.
 */
using System;
using System.Text;
using System.IO;
using System.Diagnostics;

namespace HelpApplication
{
    public static class HELP
    {
        private const string CfgPath = @"c:\ProgramData\AlvaVio\Multi-Protocol MasterOPC Server\SERVERCFG\server.cfg";
        public static bool ShowHelp(string PathTopic)
        {
            try
            {
                PathTopic = PathTopic.ToLower();
                bool GlobalHelps = false;
                string PathPrefix = "";
                // A Russian UI culture selects the Rus prefix entry; every other culture uses the
                // Eng one.
                bool rus = System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "ru";
                string name = "name = \"PrefixHelpEng\"";
                if (rus)
                    name = "name = \"PrefixHelpRus\"";
                using (StreamReader SR = new StreamReader(CfgPath, System.Text.Encoding.GetEncoding(1251)))
                {
                    string l;                                                                                     
                    while (!SR.EndOfStream)
                    {
                        l = SR.ReadLine();
                        // IndexOf > 0 ignores a match that starts at column 0. A false flag stops
                        // the scan at once, so later entries go unread.
                        if (l.IndexOf("name = \"GLOBALHELP\"") > 0)
                        {
                            GlobalHelps = GetValueFromString(l) == "true";
                            if (!GlobalHelps)
                                break;
                        }
                        if (l.IndexOf(name) > 0)
                        {
                            PathPrefix = GetValueFromString(l);
                        }
                    }
                }
                // Web help also needs a non-empty prefix; otherwise the local viewer is used.
                if (GlobalHelps && (PathPrefix == ""))
                    GlobalHelps = false;
                if (GlobalHelps)
                    ShowWebHelp(PathTopic, PathPrefix);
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
            // The prefix and topic are concatenated and started through the shell.
            System.Diagnostics.Process.Start(new ProcessStartInfo(PathPrefix + PathTopic));
        }

        private static void ShowEWriter(string PathTopic)
        {
            
            System.Diagnostics.Process.Start(new ProcessStartInfo { FileName = "eViewer.exe", Arguments = @"HELP\Help.ebk index.html?" + PathTopic });
        }

        private static string GetValueFromString(string l)
        {
            // The value sits before "name": for value = "true" name = "GLOBALHELP", the text
            // before "name" is value = "true", and the part after the first '=' trims to true.
            string[] s = l.Split(new string[]{"name"}, StringSplitOptions.None);
            if (s.Length < 2)
                return "";
            s = s[0].Split(new char[]{'='});
            if (s.Length<2)
                return "";
            return s[1].Trim().Trim(new char[] { '"' });
        }
    }
}
