/*
 * Holds process-wide folder paths and the DryIoc container. Paths sit under the common application
 * data folder, except reports, which prefer a path set by the user. Resolver reads whatever
 * container was last assigned through Container.
 */
using DryIoc;
using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace CalteTor
{
    public static class Globals
    {
        static Container s_container;
        const string APP_NAME = "Caltetor";

        public static string UserDataFolderPath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), APP_NAME);
        public static string ReportsUserPath { get; set; }

        static string GetReportsFolder()
        {
            try
            {
                // The user path is tried first, and any exception here is swallowed so that the
                // default folder is used instead.
                if (!String.IsNullOrEmpty(ReportsUserPath))
                {
                    if (Directory.Exists(ReportsUserPath)) return ReportsUserPath;
                    Directory.CreateDirectory(ReportsUserPath);
                    if (Directory.Exists(ReportsUserPath)) return ReportsUserPath;
                }
            }
            catch (Exception){}
            try
            {
                string path = Path.Combine(UserDataFolderPath, "Reports");
                if (Directory.Exists(path)) return path;
                Directory.CreateDirectory(path);
                return path;
            }
            catch (Exception ex)
            {
                // The default folder is the last option, so a failure here is wrapped and
                // rethrown.
                throw new Exception("Can't access reports folder", ex);
            }
        }

        /// <summary>
        /// Each read runs the checks again and may create the folder.
        /// </summary>
        public static string ReportsPath => GetReportsFolder();

        public static string LogsPath => Path.Combine(UserDataFolderPath, "Logs");

        public static string WorkingPath { get; set; }

        public static Container Container { set { s_container = value; } }

        /// <summary>
        /// Returns null until Container has been assigned.
        /// </summary>
        public static IResolver Resolver
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get { return s_container; }
        }

    }
}
