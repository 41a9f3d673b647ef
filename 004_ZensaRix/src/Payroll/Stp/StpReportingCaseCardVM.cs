/*
 * Groups the attempts of one reporting case into a card with a selectable chip for each attempt.
 * The card sorts attempts by attempt number and copies the employer name and ABN from the
 * lowest-numbered one. It starts with the highest-numbered attempt selected. A chip's command
 * calls back into the card's SelectAttempt, which changes the selection and then tells every chip
 * to re-raise IsSelected. This is needed because a chip computes IsSelected from the card instead
 * of storing it.
 */
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Yummy.Types;

namespace ZensaRix.Payroll.Stp
{
    /// <summary>
    /// Presentation-only reporting-case grouping. StpHistory rows remain transaction boundaries.
    /// A reporting case may contain multiple physical attempts.
    /// </summary>
    public sealed class StpReportingCaseCardVM : BindableBase
    {
        private PayEventVM? selectedAttempt;

        /// <summary>Creates the reporting-case tab.</summary>
        /// <param name="attempts">Immutable physical attempts in this reporting case.</param>
        public StpReportingCaseCardVM(IEnumerable<PayEventVM> attempts)
        {
            // A null source is treated as empty and then rejected on the next line. The sorted
            // array is a snapshot, so later changes to the source do not affect the card; for
            // example, attempts numbered 3, 1, 2 become [1, 2, 3].
            Attempts = (attempts ?? Array.Empty<PayEventVM>()).OrderBy(a => a.AttemptNumber).ToArray();
            if (Attempts.Count == 0) throw new ArgumentException("A reporting-case card requires at least one attempt.", nameof(attempts));
            EmployerDisplayName = Attempts[0].EmployerDisplayName;
            ABN = Attempts[0].ABN;
            // Chips are created before the first selection so that SelectAttempt's refresh reaches
            // every chip.
            AttemptChips = new ObservableCollection<StpAttemptChipVM>(Attempts.Select(a => new StpAttemptChipVM(this, a)));
            // With attempts 1 to 3, attempt 3 starts selected.
            SelectAttempt(Attempts[Attempts.Count - 1]);
        }

        public IReadOnlyList<PayEventVM> Attempts { get; }
        public ObservableCollection<StpAttemptChipVM> AttemptChips { get; }
        public string EmployerDisplayName { get; }
        public string ABN { get; }
        public bool HasMultipleAttempts => Attempts.Count > 1;

        public PayEventVM SelectedAttempt
        {
            // The null-forgiving operator holds because the constructor has already selected an
            // attempt from a non-empty list.
            get => selectedAttempt!;
            private set
            {
                // Uses reference identity, so reselecting the same instance raises no
                // notification.
                if (ReferenceEquals(selectedAttempt, value)) return;
                selectedAttempt = value;
                OnPropertyChanged(nameof(SelectedAttempt));
            }
        }

        internal void SelectAttempt(PayEventVM attempt)
        {
            // A null attempt, or one that is not in this card, is ignored and the current
            // selection is kept.
            if (attempt is null || !Attempts.Contains(attempt)) return;
            SelectedAttempt = attempt;
            // Every chip is refreshed because both the old and the new selection change their
            // IsSelected value.
            foreach (var chip in AttemptChips) chip.RefreshSelection();
        }
    }

    public sealed class StpAttemptChipVM : BindableBase
    {
        private readonly StpReportingCaseCardVM reportingCase;

        internal StpAttemptChipVM(StpReportingCaseCardVM reportingCase, PayEventVM attempt)
        {
            this.reportingCase = reportingCase;
            Attempt = attempt;
            SelectCommand = new DelegateCommand(() => reportingCase.SelectAttempt(Attempt));
        }

        public PayEventVM Attempt { get; }
        public DelegateCommand SelectCommand { get; }
        /// <summary>
        /// Computed on each read from the card's selection; nothing is stored on the chip.
        /// </summary>
        public bool IsSelected => ReferenceEquals(reportingCase.SelectedAttempt, Attempt);

        public string ToolTip
        {
            get
            {
                var badges = new List<string>();
                if (Attempt.IsLatestInReportingCase) badges.Add("latest attempt");
                if (Attempt.IsEffectiveAcceptedTransmission) badges.Add("effective accepted transmission");
                // For example, "Accepted" with both flags set gives "Accepted — latest attempt,
                // effective accepted transmission". With no flags set, the status appears alone.
                return badges.Count == 0 ? Attempt.Status : $"{Attempt.Status} — {string.Join(", ", badges)}";
            }
        }

        internal void RefreshSelection() => OnPropertyChanged(nameof(IsSelected));
    }
}
