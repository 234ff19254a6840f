/*
 * Opens a help topic either through a URL or in a local help viewer, depending on settings read
 * from a fixed server configuration file. ShowHelp scans the file line by line for a global
 * web-help switch and for a URL prefix picked by the current UI language. It then passes the
 * lowercased topic to ShowWebHelp or ShowEWriter. GetValueFromString pulls the quoted value out of
 * a configuration line, and any exception yields false instead of propagating.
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
            try
            {
                // A null topic throws here and, like a missing configuration file or a failed
                // launch, is caught below and returned as false.
                PathTopic = PathTopic.ToLower();
                bool useWebHelp = false;
                string webHelpPrefix = "";
                
                // Russian UI cultures read the Russian prefix key, and every other culture reads
                // the English one.
                bool isRus = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "ru";
                string PRF = "name = \"PrefixHelpEng\"";
                if (isRus)
                {
                    PRF = "name = \"PrefixHelpRus\"";
                }

                using (StreamReader reader = new StreamReader(CfgPath, Encoding.GetEncoding(1251)))
                {
                    while (true)
                    {
                        string line = reader.ReadLine();

                        if (line == null)
                        {
                            break;
                        }

                        // IndexOf > 0 needs the key after the first character, so a line that
                        // starts with it is skipped. A false switch stops the scan, so a prefix
                        // later in the file is never read.
                        if (line.IndexOf("name = \"GLOBALHELP\"") > 0)
                        {
                            useWebHelp = GetValueFromString(line) == "true";

                            if (!useWebHelp)
                            {
                                break;
                            }
                        }

                        if (line.IndexOf(PRF) > 0)
                        {
                            webHelpPrefix = GetValueFromString(line);
                        }
                    }
                }

                // Web help that is switched on but has no prefix falls back to the local viewer.
                if (useWebHelp && webHelpPrefix == "")
                {
                    useWebHelp = false;
                }

                if (useWebHelp)
                {
                    ShowWebHelp(PathTopic, webHelpPrefix);
                }
                else
                {
                    ShowEWriter(PathTopic);
                }
            
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static void ShowWebHelp(string PathTopic, string PathPrefix)
        {
            // The target is the prefix with the topic appended, started through the shell.
            Process.Start(new ProcessStartInfo(PathPrefix + PathTopic));
        }

        private static void ShowEWriter(string PathTopic)
        {
            Process.Start(new ProcessStartInfo
            {
                FileName = "eViewer.exe",
                Arguments = @"HELP\Help.ebk index.html?" + PathTopic
            });
        }
    
        /// <summary>
        /// Returns the value written before "name": for `value = "true" name = "GLOBALHELP"`, the
        /// text before "name" splits on '=' into `value ` and ` "true" `, and the second piece
        /// trims to true.
        /// </summary>
        private static string GetValueFromString(string l)
        {
            string[] splitValues1 = l.Split(new [] {"name"}, StringSplitOptions.None);

            if (splitValues1.Length < 2)
            {
                return "";
            }
        
            string[] splitValues2 = splitValues1[0].Split('=');

            if (splitValues2.Length < 2)
            {
                return "";
            }

            return splitValues2[1].Trim().Trim('"');
        }
    }
}
