/*
 * Chooses one of several conditional page master references for each page. References are tested
 * against the page state in the order they were added, and the first match wins. If none matches
 * with the finished flag false, a second pass repeats the test with it true.
 * getCurrentSimplePageMasterName records page creation on the summary afterwards. GetMatchForState
 * makes the same choice without changing the summary, so it can be used for looking ahead. The
 * base class counts pages and reports completion against maximum-repeats.
 */
using System;
using ibex4.collections;
using ibex4.constants;
using ibex4.exceptions;
using ibex4.logging;
using ibex4.properties;
using ibex4.masters;
using ibex4.renderer;

namespace ibex4.formattingobjects {
    internal class FORepeatablePageMasterAlternatives : PageMasterWithMaximumRepeats {
        /// <summary>
        /// The order of add calls sets the order of testing.
        /// </summary>
        ExtendedList<ConditionalPageMasterReference> Alternatives = new ExtendedList<ConditionalPageMasterReference>();

        public FORepeatablePageMasterAlternatives(FRenderingContext rc) : base(rc) { }

        public override string getCurrentSimplePageMasterName(FStateSummary StateSummary) {
            string result = null;

            ExtendedList<ConditionalPageMasterReference>.Enumerator enumerator = Alternatives.GetEnumerator();

            while (enumerator.MoveNext()) {
                ConditionalPageMasterReference c = enumerator.Current;
                bool maybeFinished = false;

                if (c.matches(StateSummary, maybeFinished)) {
                    result = c.get(Ids.MASTER_REFERENCE).getString(c); ;
                    break;
                }
            }

            // When the first pass finds nothing, a warning is logged only if this is the first
            // page.
            if (result == null) {
                if (StateSummary.IsFirstPageInPageSequence) {
                    Logger.getLogger().warning("Error in fo:repeatable-page-master-alternatives, line " + this.getXMLLocationLine() + ", no fo:conditional-page-master-reference matches for first page");
                }
                enumerator = Alternatives.GetEnumerator();
                while (enumerator.MoveNext()) {
                    ConditionalPageMasterReference c = enumerator.Current;
                    bool maybeFinished = true;
                    if (c.matches(StateSummary, maybeFinished)) {
                        result = c.get(Ids.MASTER_REFERENCE).getString(c); ;
                        break;
                    }
                }
            }
            // Runs even when nothing matched, so each call clears the first-page flag and adds one
            // to the allocated page count.
            StateSummary.updateForNewPageCreation();
            // Null when neither pass matched.
            return result;
        }

        /// <summary>
        /// public for use in setting up logic, before the real page masters start
        /// coming out. 
        /// </summary>
        public string GetMatchForState(FStateSummary StateSummary) {
            // Same two-pass choice, but the summary is never updated.
            string result = null;

            ExtendedList<ConditionalPageMasterReference>.Enumerator enumerator = Alternatives.GetEnumerator();

            while (enumerator.MoveNext()) {
                ConditionalPageMasterReference c = enumerator.Current;
                bool maybeFinished = false;
                if (c.matches(StateSummary, maybeFinished)) {
                    result = c.get(Ids.MASTER_REFERENCE).getString(c);
                    break;
                }
            }

            if (result == null) {
                enumerator = Alternatives.GetEnumerator();
                while (enumerator.MoveNext()) {
                    ConditionalPageMasterReference c = enumerator.Current;
                    bool maybeFinished = true;
                    if (c.matches(StateSummary, maybeFinished)) {
                        result = c.get(Ids.MASTER_REFERENCE).getString(c);
                        break;
                    }
                }
            }

            return result;
        }

        internal void add(ConditionalPageMasterReference a) {
            this.Alternatives.push_back(a);
        }

        /// <summary>
        /// Scans in order and stops at the first decisive entry. A "last" entry returns its master,
        /// an "any" entry returns null, and a "first" entry returns null only while on the first
        /// page; other positions are skipped. For example, with [first, last], the result is null
        /// on the first page and the "last" master's name otherwise.
        /// </summary>
        public string getNameOfPagePositionLastLayout(bool now_on_first_page) {
            ExtendedList<ConditionalPageMasterReference>.Enumerator enumerator = this.Alternatives.GetEnumerator();

            while (enumerator.MoveNext()) {
                ConditionalPageMasterReference c = enumerator.Current;
                string pos = c.get(Ids.PAGE_POSITION).getString(c);
                if ("last".Equals(pos)) {
                    return c.get(Ids.MASTER_REFERENCE).getString(c);
                } else if (now_on_first_page && "first".Equals(pos)) {
                    return null;
                } else if ("any".Equals(pos)) {
                    return null;
                }
            }

            return null;
        }

        /// <summary>
        /// used by FOpagesequencemaster in isomorph
        /// </summary>
        public override void getAllSinglePageMasterNames(ExtendedList<object> names) {
            // Every reference's master name is appended, duplicates included.
            ExtendedList<ConditionalPageMasterReference>.Enumerator enumerator = Alternatives.GetEnumerator();

            while (enumerator.MoveNext()) {
                ConditionalPageMasterReference c = enumerator.Current;
                string masterName = c.get(Ids.MASTER_REFERENCE).getString(c);
                names.push_back(masterName);
            }
        }
    }
}
