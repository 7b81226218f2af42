/*
 * Holds a tracking source and a URL argument as process-wide static values, loaded once at
 * startup. AnalysisStartupArguments first takes both values from the saved settings. It then lets
 * an optional track.txt in the application folder override them, and writes a changed, complete
 * pair back to the settings. IsCustomTrack reports true only when both values are non-empty.
 * GetInstance hands out one lazily created instance under a lock, although the values it works on
 * are static.
 */
using System.IO;
using GoogleTracing;
using PhoneCleanView.Properties;
using ToolsHelper.Tool;
using ToolsHelper.SysLog;

namespace PhoneCleanView.Utilities.GoogleSubmite
{
    public class GoogleSubmitManager
    {
        private static GoogleSubmitManager submitManager;

        private static object lockObj = new object();

        public static string trackSource;

        /// <summary>
        /// Default argument; AnalysisStartupArguments restores this value whenever the loaded one
        /// ends up empty.
        /// </summary>
        public static string urlArgument="calrivio";

        /// <summary>
        /// True only when both the source and the argument are non-empty; CheckTrackSource applies
        /// the same test.
        /// </summary>
        public static bool IsCustomTrack
        {
            get {
                if (!string.IsNullOrEmpty(trackSource) && !string.IsNullOrEmpty(urlArgument))
                    return true;
                return false;
            }
        }


        public static GoogleSubmitManager GetInstance()
        {
            lock (lockObj)
            {
                if (submitManager == null)
                {
                    submitManager = new GoogleSubmitManager();
                }
                return submitManager;
            }
        }


        public void AnalysisStartupArguments()
        {
            try
            {

                trackSource = Settings.Default.TrackSource;
                urlArgument = Settings.Default.TrackUrlSourcce;

                CheckTrackSource();

                string filepath = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "track.txt");

                // The file's first line must start with "t:" and its second with "v:". For
                // example, lines "t:abc" and "v:xyz" give source abc and argument xyz. Any other
                // layout leaves the settings values in place. Replace strips every "t:" or "v:" in
                // a line, not only the prefix.
                if (File.Exists(filepath))
                {
                    using (StreamReader allReader = new StreamReader(filepath))
                    {

                        string line = allReader.ReadLine();
                        if (!string.IsNullOrEmpty(line))
                        {
                            line = line.Replace("\r", "").Replace("\n", "");

                            if (line.StartsWith("t:"))
                            {
                                string t = line.Replace("t:", "");

                                line = allReader.ReadLine();

                                if (!string.IsNullOrEmpty(line))
                                {
                                    line = line.Replace("\r", "").Replace("\n", "");

                                    if (line.StartsWith("v:"))
                                    {
                                        string u = line.Replace("v:", "");

                                        // A source equal to the one already loaded is ignored, so
                                        // the saved argument stays even if the file's v: line
                                        // differs.
                                        if (t != trackSource)
                                        {
                                            trackSource = t;
                                            urlArgument = u;

                                            // Settings are saved only when both new values are
                                            // non-empty. An empty v: value is used in memory, is
                                            // reset to the default below, and is never persisted.
                                            if (CheckTrackSource())
                                            {
                                                Settings.Default.TrackSource = trackSource;
                                                Settings.Default.TrackUrlSourcce = urlArgument;
                                                Settings.Default.Save();
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                LogMessager.WriteInfo(trackSource + "-----" + urlArgument);
            }
            catch (System.Exception e)
            {
                LogMessager.WriteInfo("Read Track Config Failed, Message: " + e.Message);
            }

            // Runs after the try block too, so a failed read or an empty setting still leaves
            // urlArgument at the default.
            if (string.IsNullOrEmpty(urlArgument))
                urlArgument = "calrivio";
        }

       private bool CheckTrackSource()
        {

            bool isCustomTrake = false;

            if (!string.IsNullOrEmpty(trackSource) && !string.IsNullOrEmpty(urlArgument))
            {                
                isCustomTrake = true;
            }

            return isCustomTrake;
        }
    }
}
