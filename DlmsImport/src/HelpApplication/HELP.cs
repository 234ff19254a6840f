/*
 * Opens a help topic either as a web page or in the local eViewer.exe, depending on settings read
 * from the server's server.cfg. ShowHelp scans the file for a global-help flag and a help prefix
 * chosen by UI language, then starts exactly one process.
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
        private const string CfgPath = @"c:\ProgramData\AlvaVio\Multi-Protocol MasterOPC Server\SERVERCFG\server.cfg";

        public static bool ShowHelp(string PathTopic)
        {
            // Any exception, such as a missing config file or a failed process start, makes
            // ShowHelp return false.
            try
            {
                PathTopic = PathTopic.ToLower();
                bool bGlobal = false; string strWebHelp = "";
                bool bRus = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "ru";
                string strCfg;
                strCfg = "name = \"PrefixHelpEng\"";
                if (bRus) strCfg = "name = \"PrefixHelpRus\"";

                using (StreamReader sr = new StreamReader(CfgPath, Encoding.GetEncoding(1251)))
                {
                    string line;
                    while (true)
                    {
                        line = sr.ReadLine();
                        if (line == null) break;
                        // The key comes after its value, so it never starts the line. Once global
                        // help is not "true", the prefix no longer matters and scanning stops.
                        if (line.IndexOf("name = \"GLOBALHELP\"") > 0)
                        { bGlobal = GetValueFromString(line) == "true"; if (!bGlobal) break; }
                        if (line.IndexOf(strCfg) > 0) strWebHelp = GetValueFromString(line);
                    }
                }

                // Global help without a prefix falls back to the local viewer.
                if (bGlobal && strWebHelp == "")
                    bGlobal = false;

                if (bGlobal)
					ShowWebHelp(PathTopic, strWebHelp);
				else
					ShowEWriter(PathTopic);
                return true;
            }
            catch (Exception)
            { return false; }
        }

        private static void ShowWebHelp(string PathTopic, string PathPrefix)
        {
            // The target is the prefix joined directly to the lowercased topic.
            Process.Start(new ProcessStartInfo(PathPrefix + PathTopic));
        }

        private static void ShowEWriter(string PathTopic)
        {
            Process.Start(new ProcessStartInfo
            {
                FileName = "eViewer.exe",
                Arguments = "HELP\\Help.ebk index.html?" + PathTopic
            });
        }

        /// <summary>
        /// Takes the text before the first "name", then the part after its first '='; for example,
        /// value = "true" name = "GLOBALHELP" gives true.
        /// </summary>
        private static string GetValueFromString(string line)
        {
            string[] ss = line.Split(new string[] { "name" }, StringSplitOptions.None);
            if (ss.Length < 2) return "";
            ss = ss[0].Split('=');
            if (ss.Length < 2) return "";
            return ss[1].Trim().Trim('\"');
        }
    }
}
