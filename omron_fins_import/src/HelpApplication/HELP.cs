/*
 * Opens a help topic either as a web address built from a prefix in the server config, or in the
 * local eViewer program, choosing by the config's GLOBALHELP entry and its language-specific
 * prefix entry. ShowHelp reads the config, then hands the lowercased topic to one of two
 * launchers, each a single Process.Start call. GetValueFromString pulls the quoted value out of a
 * config line.
 */
using System;
using System.IO;
using System.Text;
using System.Diagnostics;
using System.Globalization;

namespace HelpApplication
{
    public static class HELP
    {
        private const String CfgPath = @"c:\ProgramData\AlvaVio\Multi-Protocol MasterOPC Server\SERVERCFG\server.cfg";
        public static bool ShowHelp(String PathTopic)
        {
            try
            {
                // A null topic throws here and, like a missing config file or a failed launch,
                // ends in the catch returning false.
                PathTopic = PathTopic.ToLower();
                Boolean IsGlobalHelp = false,
                        IsRus = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "ru";
                String PathPrefix ="",
                        SearchLinExp = IsRus?"name = \"PrefixHelpRus\"":"name = \"PrefixHelpEng\"";
                using (StreamReader r = new StreamReader(CfgPath, Encoding.GetEncoding(1251)))
                {
                    while (true)
                    {
                        String l = r.ReadLine();
                        if (null == l)
                            break;

                        if (0 < l.IndexOf("name = \"GLOBALHELP\""))
                        {
                            IsGlobalHelp = GetValueFromString(l) == "true";
                            // Reading stops at a disabled GLOBALHELP entry, so any prefix after it
                            // is never read and the local viewer is used.
                            if (false == IsGlobalHelp)
                                break;
                        }
                        if (0 < l.IndexOf(SearchLinExp))
                        {
                            // If several prefix lines match, the last one read wins.
                            PathPrefix = GetValueFromString(l);
                        }
                    }
                }
                if (IsGlobalHelp && PathPrefix == "")
                    IsGlobalHelp = false;

                if (IsGlobalHelp)
                {
                    ShowWebHelp(PathTopic, PathPrefix);
                }
                else
                {
                    ShowEWriter(PathTopic);
                }
                return true;
            }
            catch(Exception)
            {
                return false;
            }
        }
        private static void ShowWebHelp(String PathTopic, String PathPrefix)
        {
            Process.Start(new ProcessStartInfo(PathPrefix + PathTopic));
        }
        private static void ShowEWriter(String PathTopic)
        {
            Process.Start(new ProcessStartInfo()
            {
                FileName = "eViewer.exe",
                Arguments = @"HELP\" + @"Help.ebk index.html?" + PathTopic
            });
        }
        private static String GetValueFromString(String l)
        {
            // Takes the text before the first "name", then the part after its first '=': for value
            // = "true" name = "GLOBALHELP" the result is true, with spaces and quotes trimmed.
            String[] r = l.Split(new String[] { "name" }, StringSplitOptions.None);
            if (r.Length < 2)
                return "";
            r = r[0].Split(new char[] { '=' });
            if (r.Length < 2)
                return "";
            return r[1].Trim().Trim(new char[] { '"' });
        }
    }
}
