/*
 * Represents one selectable day; every assignment to Selected, including the constructor's and
 * repeats of the same value, notifies bindings and pushes the value on SelectionChanged.
 */
using Prism.Commands;
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Yummy.Types;
namespace ZensaRix.Work
{
    public class WeekdayDisplayViewModel: BindableBase
    {
        private Subject<bool> checkedSubject = new();

        private DateTime day;

        private bool selected;
        public IObservable<bool> SelectionChanged => checkedSubject.AsObservable();

        public DateTime Day
        {
            get => day;
            set
            {
                day = value;
                OnPropertyChanged("Day");
            }
        }

        public bool Selected
        {
            get => selected;
            set
            {
                selected = value;
                OnPropertyChanged(nameof(Selected));
                // The constructor's assignment pushes before anyone can subscribe, so subscribers
                // see only later selections.
                checkedSubject.OnNext(value);
            }
        }

        public WeekdayDisplayViewModel(DateTime date, bool selected)
        {
            this.Day = date;
            this.Selected = selected;
        }
    }
}
