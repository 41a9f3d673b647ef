namespace ibex4.fontdatabase {
    using System;
    using System.Collections.Generic;
    using ibex4.collections;
    using ibex4.formattingobjects;
    using ibex4.logging;
    using ibex4.runtimes;

    public class FontFinder {
        private readonly ExtendedList<string> m_paths = new ExtendedList<string>();


        private bool m_initialised;


        private FFontDatabase m_db;

        /// <summary>
        ///     An optional list for font whitelisting, if the filename
        ///     does not match against any of these patterns it will be
        ///     not loaded.
        ///     The whitelist is ignored if the arrayList is empty or undefined
        /// </summary>
        public List<string> Whitelist;

        /// <summary>
        /// This is null until init() has run.
        /// </summary>
        internal FFontDatabase getDB() {
            return m_db;
        }

        /// <summary>
        ///     Discovers whether the process is running on Windows.
        /// </summary>
        /// <returns></returns>
        public bool RunningOnWindows() {
            return OSWrapper.IsWindows();
        }

        /// <summary>
        ///     Discovers whether the process is running on Linux.
        /// </summary>
        /// <returns></returns>
        public bool RunningOnLinux() {
            return OSWrapper.IsLinux();
        }

        /// <summary>
        ///     This discovers how many font families you are actually allowed to use
        ///     right now.
        /// </summary>
        /// <returns>
        ///     -1 if there's no font database at all (not initialised)
        ///     -2 if the database has no list of fonts inside it
        ///     else a count of font families.
        /// </returns>
        public int GetFontFamilyCount() {
            // The count lazily triggers init(), so the first call can be slow while every font is
            // scanned.
            if (!m_initialised) {
                init();
            }

            if (m_db == null) {
                return -1;
            }

            ExtendedMap<string, FontList> tempMap = m_db.getAll();
            if (tempMap == null) {
                return -2;
            }

            return tempMap.Count;
        }


        /// <summary>
        ///     This is a special trim operation that actually removes
        ///     quotes as well if the string has double quotes, or starts or ends
        ///     with single quotes too.   It also converts the string to lower
        ///     case finally before returning it as a result.
        /// </summary>
        /// <param name="trim"></param>
        /// <returns></returns>
        public static string TrimStringRemoveQuotesToLower(string trim) {
            if (trim == null) {
                return "";
            }

            trim = trim.Trim();

            // Only one quote character is removed at each end, and the two ends need not match.
            // For example, "'arial" becomes "arial".
            if (trim.StartsWith("\"") || trim.StartsWith("'")) {
                trim = trim.Substring(1);
            }

            if (trim.EndsWith("\"") || trim.EndsWith("'")) {
                trim = trim.Substring(0, trim.Length - 1);
            }

            return trim.ToLower();
        }

        internal void init() {
            if (m_initialised) {
                return;
            }

            m_db = new FFontDatabase();

            // Regardless of platform we always want the built-in fonts available
            m_db.LoadBuiltins();

            // The flag is set before any disk scan, so a scan that throws is never retried on a
            // later call.
            m_initialised = true;

            if (OSWrapper.IsWindows()) {
                // A search path the caller added replaces the system default; it is not combined
                // with it.
                if (m_paths.empty()) {
                    string dir = Environment.GetFolderPath(Environment.SpecialFolder.Fonts);
                    // if this returns an empty string default to c:\windows\fonts and hope something is there
                    if (dir.Length > 0) {
                        m_paths.push_back(dir);
                    } else {
                        m_paths.Add(@"c:\windows\fonts");
                    }
                }

                m_db.LoadFontsFromSearchPaths(m_paths, Whitelist);
            }

            if (OSWrapper.IsLinux()) {
                Logger.getLogger().info("Loading fonts for Linux platform");
                if (m_paths.empty()) {
                    m_paths.Add(@"/usr/share/fonts/truetype/");
                }

                m_db.LoadFontsFromSearchPaths(m_paths, Whitelist);
            }

            // Substitutions run last because they only map onto families that are already loaded.
            if (IbexSettings.EnableLoadingDefaultSubstitutions) {
                m_db.LoadDefaultSubstitutions();
            }
        }

        /// <summary>
        ///     Add path for specifically setting up where you want to
        ///     search for fonts, additional to system specific defaults
        ///     on (say) windows /unix which this code handles automatically.
        /// </summary>
        /// <param name="path"></param>
        public void addSearchPath(string path) {
            Logger.getLogger().info("Added font search path " + path);
            m_paths.Add(path);
        }
    }
}
