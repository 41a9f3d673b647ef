/*
 * Holds the change bars that are currently open while content is processed. Each block reached is
 * added to every open bar. Bars are closed by matching the change-bar class of an end marker, and
 * their block lists can be cleared without closing them.
 */
using ibex4.constants;
using ibex4.formattingobjects;
using ibex4.logging;
using ibex4.logical;

namespace ibex4.renderer {
    internal class ChangeBarGeneration {
        public const int NO_CHANGE_BARS = -1;
        readonly ExtendedList<object> _bars = new();
        public int generation;

        public bool empty() {
            return ExtendedList<object>.empty(_bars);
        }

        /// <summary>
        /// Each open bar is also listed in change_bars_appearing_on_page, skipping bars already
        /// there, so the caller's list names each bar that touches the page once.
        /// </summary>
        public void addTargetToAllBars(ObjectWithAttributes target, ExtendedList<object> change_bars_appearing_on_page) {
            if(!empty()) {
                foreach(ChangeBar bar in _bars) {
                    bar.addBlock(target);
                    if(change_bars_appearing_on_page != null && !change_bars_appearing_on_page.contains(bar)) {
                        change_bars_appearing_on_page.push_back(bar); // used to work out which change bars
                    }                       // are actually rendered onto a page.
                }
            }
        }

        public void addBar(ChangeBar bar) {
            _bars.push_back(bar);
        }

        public void addBars(ExtendedList<object> others) {
            if(!ExtendedList<object>.empty(others)) {
                _bars.add_range(others);
            }
        }

        public void addBars(ChangeBarGeneration other) {
            if(other == null || other.empty()) {
                return;
            }
            _bars.add_range(other._bars);
        }

        /// <summary>
        /// Searches from the most recently added bar backwards and removes only the first bar whose
        /// change-bar class equals the end marker's, so bars sharing a class close innermost first.
        /// If no bar matches, nothing is removed and no warning is logged.
        /// </summary>
        public void remove(ObjectWithAttributes end) {
            if(empty()) {
                Logger.getLogger().warning("found a change-bar-end at " + end.getXMLLocation() + " cannot find matching change-bar-begin");
                return;
            }
            var end_bar_id = end.@get(Ids.CHANGE_BAR_CLASS).getSpecifiedWithUnits();
            for(var lp = _bars.size() - 1; lp >= 0; lp--) {
                var begin = (ChangeBar)_bars.getAt(lp);
                var trial_bar_id = begin.@get(Ids.CHANGE_BAR_CLASS).getSpecifiedWithUnits();
                if(end_bar_id.Equals(trial_bar_id)) {
                    _bars.remove(begin);
                    return;
                }
            }
        }

        public void clearChangeBarBlockLists() {
            if(ExtendedList<object>.empty(_bars)) {
                return;
            }
            foreach(var obj in _bars) {
                var change_bar = (ChangeBar)obj;
                change_bar.clearBlocksList();
            }
        }
    }
}
