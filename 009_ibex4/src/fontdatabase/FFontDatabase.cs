namespace ibex4.fontdatabase {
    using System;
    using System.Collections.Generic;
    using ibex4.collections;
    using ibex4.formattingobjects;
    using ibex4.fonts.truetype.tables;
    using System.Diagnostics;
    using System.IO;
    using System.Text;
    using System.Threading.Tasks;
    using ibex4.fonts;
    using ibex4.logging;
    using ibex4.renderer;
    using ibex4.runtimes;
    using ibex4.utils.helpers;

    internal class FFontDatabase {

        /// <summary>
        /// Maps the generic font family names and a few common aliases
        /// onto installed fonts.
        /// </summary>
        internal void LoadDefaultSubstitutions() {
            // Each call is skipped silently when the target family is not loaded, so a generic
            // name can remain unmapped.
            setFontSubstitution("serif", "times new roman");
            setFontSubstitution("sans-serif", "arial");
            setFontSubstitution("microsoft sans serif", "arial");
            setFontSubstitution("cursive", "times new roman");
            setFontSubstitution("fantasy", "times new roman");

            setFontSubstitution("monospace", "courier");

            setFontSubstitution("tex gyre bonum regular", "tex gyre bonum");
        }

        /// <summary>
        ///     Initialises us for the first time; adds entries
        ///     for our built in fonts
        /// </summary>
        internal void LoadBuiltins() {
            lock (m_lock) {
                FontList entry = new FontList {
                    roman = new FontDatabaseEntry(FFontFactory.TIMES, constants.font_type.builtin),
                    bold = new FontDatabaseEntry(FFontFactory.TIMESBOLD, constants.font_type.builtin),
                    italic = new FontDatabaseEntry(FFontFactory.TIMESITALIC, constants.font_type.builtin),
                    bolditalic = new FontDatabaseEntry(FFontFactory.TIMESBOLDITALIC, constants.font_type.builtin)
                };
                // Built-ins are loaded first, so a TrueType face loaded later under the same
                // lowercase name replaces the matching slot.
                m_fonts["times"] = entry;


                entry = new FontList {
                    roman = new FontDatabaseEntry(FFontFactory.HELVETICA, constants.font_type.builtin),
                    bold = new FontDatabaseEntry(FFontFactory.HELVETICABOLD, constants.font_type.builtin),
                    italic = new FontDatabaseEntry(FFontFactory.HELVETICAITALIC, constants.font_type.builtin),
                    bolditalic = new FontDatabaseEntry(FFontFactory.HELVETICABOLDITALIC, constants.font_type.builtin)
                };
                m_fonts["helvetica"] = entry;

                entry = new FontList {
                    roman = new FontDatabaseEntry(FFontFactory.COURIER, constants.font_type.builtin),
                    bold = new FontDatabaseEntry(FFontFactory.COURIERBOLD, constants.font_type.builtin),
                    italic = new FontDatabaseEntry(FFontFactory.COURIERITALIC, constants.font_type.builtin),
                    bolditalic = new FontDatabaseEntry(FFontFactory.COURIERBOLDITALIC, constants.font_type.builtin)
                };
                m_fonts["courier"] = entry;

                entry = new FontList {roman = new FontDatabaseEntry(FFontFactory.ZAPF, constants.font_type.builtin)};
                m_fonts["zapfdingbats"] = entry;

                entry = new FontList {roman = new FontDatabaseEntry(FFontFactory.SYMBOL, constants.font_type.builtin)};
                m_fonts["symbol"] = entry;
            }
        }

        /// <summary>
        ///  This queries whether a nominated font name is known to us.
        /// </summary>
        /// <param name="InFontName"></param>
        /// <returns></returns>
        public bool IsFontKnown(string InFontName) {
            if (InFontName == null) {
                return false;
            }

            InFontName = FontFinder.TrimStringRemoveQuotesToLower(InFontName);

            // This relies on the map indexer returning null for a missing key, which is the same
            // pattern used throughout this class.
            return (m_fonts[InFontName] != null);
        }


        public ExtendedMap<string, FontList> getAll() {
            return m_fonts;
        }

        private void reportMismatch(string fontName, bool wantedBold, bool wantedItalic,
            bool satisfiedBold, bool satisfiedItalic) {
            StringBuilder sb = new StringBuilder();

            sb.Append("cannot find exact match for font \"")
                .Append(fontName);

            if (wantedBold) {
                sb.Append("+bold");
            } else {
                sb.Append("+normal");
            }

            if (wantedItalic) {
                sb.Append("+italic");
            } else {
                sb.Append("+normal");
            }

            sb.Append("\"");

            sb.Append(" using \"")
                .Append(fontName);
            if (satisfiedBold) {
                sb.Append("+bold");
            } else {
                sb.Append("+normal");
            }

            if (satisfiedItalic) {
                sb.Append("+italic");
            } else {
                sb.Append("+normal");
            }

            sb.Append("\"");

            Logger.getLogger().info(sb.ToString());
        }

        /// <summary>
        ///     This is the main workhorse query for the font database;
        ///     it tries to find a match for the nominated font using exact match
        ///     first,  and if it can't then it tries to find a similar variant to
        ///     satisfy the query (say by using the roman font with fake bold).
        ///     It logs a message when it has to fall back.
        ///     Fallback choices that need no fake bold are stored in the font list so
        ///     later queries get the same variant directly.
        /// </summary>
        /// <param name="font_name"></param>
        /// <param name="font_weight"></param>
        /// <param name="font_style"></param>
        /// <returns></returns>
        public FontDatabaseMatchResult getBestMatch(string font_name, string font_weight, string font_style) {
            if (font_name == null) {
                return null;
            }

            FontList fonts;

            // Lookups here only lower-case the name; they do not trim or strip quotes. Callers
            // must pass a normalised name.
            fonts = m_fonts[font_name.ToLower()];

            if (fonts == null) {
                Logger.getLogger().warning("no match for font name '" + font_name + "'");
                return null;
            }

            // Only the listed weight keywords count as bold. For example, "600" and "bolder"
            // relative to normal are not treated the same way: 600 maps to normal.
            bool bold = ((font_weight != null) &&
                         ("bold".Equals(font_weight) || "bolder".Equals(font_weight) || "900".Equals(font_weight) || "800".Equals(font_weight) || "700".Equals(font_weight)));

            FontDatabaseMatchResult result = new FontDatabaseMatchResult();


            bool italic = "italic".Equals(font_style) || "oblique".Equals(font_style);

            // A non-bitwise & is used, but both operands are plain booleans, so the result is the
            // same as with &&.
            if (bold & italic) {
                if (fonts.bolditalic != null) {
                    result.entry = fonts.bolditalic;
                } else if (fonts.italic != null) {
                    result.entry = fonts.italic;
                    result.useFakeBold = true;
                    // A fake-bold fallback is not written back into the shared FontList, so every
                    // request for this style gets the fake bold flag again.
                } else if (fonts.bold != null) {
                    reportMismatch(font_name, bold, italic, true, false);
                    // this might mean we actually want this bold version but not with italic
                    result.entry = fonts.bold;

                    // store the bold version with this style for next time
                    fonts.bolditalic = fonts.bold;
                } else {
                    result.entry = fonts.roman;
                    result.useFakeBold = true;
                    reportMismatch(font_name, bold, italic, false, false);
                }
            } else if (bold) {
                if (fonts.bold != null) {
                    result.entry = fonts.bold;
                } else if (fonts.roman != null) {
                    // The roman face with fake bold is preferred over a true bold-italic face, so
                    // that an italic shape is not introduced.
                    result.entry = fonts.roman;
                    result.useFakeBold = true;
                } else if (fonts.bolditalic != null) {
                    reportMismatch(font_name, bold, italic, true, true);

                    // this could actually be what we want but with italic (not that we want italic!)
                    result.entry = fonts.bolditalic;

                    fonts.bold = fonts.bolditalic;
                } else if (fonts.italic != null) {
                    reportMismatch(font_name, bold, italic, false, true);
                    result.entry = fonts.italic;

                    fonts.bold = fonts.italic;
                } else {
                    return null;
                }
            } else if (italic) {
                if (fonts.italic != null) {
                    result.entry = fonts.italic;
                } else if (fonts.bolditalic != null) {
                    reportMismatch(font_name, bold, italic, true, true);
                    result.entry = fonts.bolditalic;
                    fonts.italic = fonts.bolditalic;
                } else if (fonts.roman != null) {
                    reportMismatch(font_name, bold, italic, false, false);
                    result.entry = fonts.roman;
                    fonts.italic = fonts.roman;
                } else if (fonts.bold != null) {
                    reportMismatch(font_name, bold, italic, true, false);
                    result.entry = fonts.bold;
                    fonts.italic = fonts.bold;
                } else {
                    return null;
                }
            } else {
                // A normal request returns roman even when it is null, giving a result whose entry
                // is null.
                result.entry = fonts.roman;
            }

            return result;
        }

        /// <summary>
        ///     This is used to set up 'external' names that you want to
        ///     map into existing _fonts.
        ///     Normally you'd use this for (say) serif mapping to times new
        ///     roman and sans-serif to "arial"
        /// </summary>
        /// <param name="xmlName"></param>
        /// <param name="fontName"></param>
        public void setFontSubstitution(string xmlName, string fontName) {
            lock (m_lock) {
                // the real font
                FontList entry = m_fonts[fontName.ToLower()];

                // map the virtual font name (like serif) to this
                if (entry != null) {
                    // An alias shares the same FontList instance, so faces added later to the real
                    // family also show up under the alias.
                    m_fonts[xmlName] = entry;
                }
            }
        }

        /// <summary>
        /// Scan a directory tree (or a file) for files matching the extension pattern.
        /// Builds up a list of files that need to be looked at later, so that we can
        /// delay opening files till we need them
        /// </summary>
        internal void RecursivelyFindFonts(string path, string extension, ExtendedList<string> fontFiles, List<string> Whitelist) {
            try {
                if (Directory.Exists(path)) {
                    foreach (string curFont in Directory.EnumerateFiles(path, extension, SearchOption.AllDirectories)) {
                        // Files under the Windows "Deleted" fonts folder are skipped. The prefix
                        // test is case-sensitive.
                        if (!curFont.StartsWith(@"c:\windows\fonts\Deleted") && BlackAndWhitelistHelper.MatchesWhitelist(Whitelist, curFont)) {
                            fontFiles.Add(curFont);
                        }
                    }

                    return;
                }

                // A path can also name a single font file directly.
                if (File.Exists(path) && BlackAndWhitelistHelper.MatchesWhitelist(Whitelist, path)) {
                    fontFiles.Add(path);
                }
            } catch (Exception) {
                // ignored (eg file access violation, or unauthorized access exception)
            }
        }

        /// <summary>
        /// take a filename with a real .ttf, read it and add entries to the database
        /// for the font, or if it's a .ttc collection, do all the fonts inside the .ttc
        /// </summary>
        internal void LoadOneFont(string path) {
            string file_name = new FileInfo(path).Name;

            // Test to see whether the extension is ttc, which signifies
            // a TrueType collection: A TTC may contain more than one
            // font, each of which has its own index
            if (path.ToLower().EndsWith("ttc")) {
                try {
                    TTFileInMemory whole_file = new TTFileInMemory();
                    whole_file.Load(new FRenderingContext(), path);
                    whole_file.readTTCCollectionTable(); // read directory only, NOT the tables yet!

                    // how many sub _fonts are actually in here?
                    long countOfSubFontsInThisFile = whole_file.GetCollectionSize();

                    // iterate over each subfile in the TTC collection
                    for (int k = 1; k <= countOfSubFontsInThisFile; k++) {
                        // just get the font name and other loadables from the file
                        TTFFileReader fontloader = new TTFFileReader();
                        // Each face gets its own reader and context, because this method runs in
                        // parallel across files.
                        FRenderingContext rCtx = new FRenderingContext();
                        FontHeader header = fontloader.LoadNameTableOnly(rCtx, path, k);
                        // build the list of _fonts but straight from the TTF
                        if (header != null) {
                            MakeEntriesForOneTTFFromTTForTTC2(header, path, k);
                        }
                    }
                } catch (Exception exc) {
                    // this can happen if the file is not really a truetype file
                    // in all cases we ignore the problematic file
                    Logger.getLogger().info("problem loading font from \"" + path + "\" " + exc.Message);
                }
            } else {
                // Else its a plain vanilla .ttf file
                try {
                    TTFFileReader fontloader = new TTFFileReader();
                    FRenderingContext rCtx = new FRenderingContext();
                    // A problematic .ttf file is logged and ignored, like a .ttc file.
                    FontHeader header = fontloader.LoadNameTableOnly(rCtx, path, 0);
                    // build the list of _fonts but straight from the TTF
                    if (header != null) {
                        MakeEntriesForOneTTFFromTTForTTC2(header, path, 0);
                    }
                } catch (Exception exc) {
                    Logger.getLogger().info("problem loading font from \"" + path + "\" " + exc.Message);
                }
            }
        }

        /// <summary>
        /// Search for all fonts under a set of directories specified in
        /// the passed in paths, then load them, in parallel when there
        /// are enough cores
        /// </summary>
        internal void LoadFontsFromSearchPaths(ExtendedList<string> paths, List<string> Whitelist) {
            if (paths.empty()) {
                Logger.getLogger().info("No font search paths specified");
                return;
            }

            ExtendedList<string> fontFiles = new ExtendedList<string>();

            // We have a list of paths: look recursively inside and add any files found
            // to a fontFiles list.
            foreach (string path in paths) {
                RecursivelyFindFonts(path, "*.ttf", fontFiles, Whitelist);
                RecursivelyFindFonts(path, "*.ttc", fontFiles, Whitelist);
                if (OSWrapper.IsLinux()) {
                    // Linux file matching is case-sensitive, so the upper-case extensions are
                    // searched as well. On Windows they would find the same files twice.
                    RecursivelyFindFonts(path, "*.TTF", fontFiles, Whitelist);
                    RecursivelyFindFonts(path, "*.TTC", fontFiles, Whitelist);
                }
            }

            // Count how many cores we've got:

            var coreCount = Environment.ProcessorCount;
            var watch = new Stopwatch();
            watch.Start();
            if (coreCount >= IbexSettings.MinimumCoreCountForParallelFontLoading) {
                // LoadOneFont runs concurrently, so every write to m_fonts goes through AddFont
                // under m_lock.
                Parallel.ForEach(fontFiles, LoadOneFont);
            } else {
                foreach (string path in fontFiles) {
                    LoadOneFont(path);
                }
            }
            watch.Stop();
            if (IbexSettings.LogFontLoadingTime) {
                Logger.getLogger().warning("Font loading core count "+coreCount);
                Logger.getLogger().warning("Font loading time "+ watch.ElapsedMilliseconds+"ms");
            }
        }


        /// <summary>
        ///  Make entries in the font list
        ///  for one single font, one for its main name
        ///  and one for each additional name in its header
        /// </summary>
        /// <param name="header"></param>
        /// <param name="file_name"></param>
        /// <param name="index_in_ttc_file"></param>
        private void MakeEntriesForOneTTFFromTTForTTC2(FontHeader header, string file_name, int index_in_ttc_file) {
            if (header.fontName == null) {
                return;
            }
            if ((file_name == null) || (file_name == "")) {
                return;
            }

            List<string> rezultz = new List<string>();
            rezultz.Add(header.fontName);
            // Each alternate name in the header gets its own entry, so one face can be found under
            // several family names.
            if ((header.additionalFontNames != null) && (header.additionalFontNames.Count > 0)) {
                rezultz.AddRange(header.additionalFontNames);
            }

            foreach (string str in rezultz) {
                FontDatabaseEntry entry = new FontDatabaseEntry(constants.font_type.truetype);
                entry.name = str.ToLower().Trim();
                entry.truetype_collection_index = index_in_ttc_file;
                entry.bold = header.bold();
                entry.italic_or_oblique = header.italic();
                entry.filename = file_name;

                // ignore the mapsym.ttf file because it's useless for any working character ranges
                if (file_name.ToLower().IndexOf("mapsym.ttf") <= -1) {
                    AddFont(entry);
                }
            }
        }

        public void AddFont(FontDatabaseEntry entry) {
            if (StringHelper.empty(entry.name)) {
                return;
            }

            lock (m_lock) {
                // if there's no entry already use it
                FontList list = m_fonts[entry.name];
                // The first face seen for a name also fills the roman slot, so a family made only
                // of bold faces still has a roman face. A real regular face loaded later
                // overwrites it.
                if (list == null) {
                    list = new FontList();
                    m_fonts[entry.name] = list;
                    list.roman = entry;
                }

                if (entry.bold &&
                    entry.italic_or_oblique) {
                    list.bolditalic = entry;
                } else if (entry.bold) {
                    list.bold = entry;
                } else if (entry.italic_or_oblique) {
                    list.italic = entry;
                } else {
                    list.roman = entry;
                }
            }
        }

        private ExtendedMap<string, FontList> m_fonts = new ExtendedMap<string, FontList>();
        /// <summary>
        /// This object is used only as the lock for m_fonts.
        /// </summary>
        private byte[] m_lock = new byte[0];
        private string DirectorySeparatorChar = new string(Path.DirectorySeparatorChar, 1);
    }
}
