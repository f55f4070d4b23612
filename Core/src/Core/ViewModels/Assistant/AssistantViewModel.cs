/*
 * Base for screens that let the user pick parts from a list loaded from the service and attach a
 * date and notes. The constructor wires the reactive projections: a formatted date that follows
 * Date, and a stream of the currently selected parts from which a comma-separated name summary is
 * built. InitAsync loads the part list once and shares a load already in progress. ForceInitAsync
 * reloads the list and restores the previous selection by Id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Text;
using System.Threading.Tasks;
using Core.Dto;
using Core.Extensions;
using Core.Services;
using Core.Storage;
using ReactiveUI;
using Splat;

namespace Core.ViewModels.Assistant
{
    public abstract class AssistantViewModel : BaseViewModel
    {
        private readonly ReactiveList<RegisterInterventionPartViewModel> _parts =
            new ReactiveList<RegisterInterventionPartViewModel>();

        private readonly ObservableAsPropertyHelper<string> _dateString;
        private readonly ObservableAsPropertyHelper<string> _partsString;
        private string _notesString = "";
        private bool _initSuccefully;
        private Task _init;
        private DateTime _dateTime = DateTime.Now;

        protected AssistantViewModel(string coverCode, string coverName)
        {
            CoverCode = coverCode;
            CoverName = coverName;

            _dateString = this.WhenAnyValue(vm => vm.Date, (date) => date.ToString("dd MMMMM yyyy"))
                .ToProperty(this, vm => vm.DateString, "");

            // Change tracking makes ItemChanged fire for property changes on the parts themselves,
            // not only for additions and removals. The selection stream depends on it.
            _parts.ChangeTrackingEnabled = true;
            // Emits a fresh list of the selected parts only when some part's Selected property
            // changes, not at construction or when the list is cleared.
            SelectedItemsChange =
                _parts.ItemChanged.Where(i => i.PropertyName == "Selected")
                    .Select(i => _parts.Where(p => p.Selected).ToList());

            _partsString = SelectedItemsChange.Select(items =>
            {
                var sb = new StringBuilder();

                foreach (var item in items)
                {
                    sb.Append(item.Name).Append(", ");
                }

                // Drops the trailing separator. Names A and B give "A, B, ", which is trimmed to
                // "A, B", and an empty selection yields an empty string.
                if (sb.Length > 0)
                    sb.Remove(sb.Length - 2, 2);

                return sb.ToString();
            }).ToProperty(this, v => v.PartsString, "");
        }

        protected IObservable<IList<RegisterInterventionPartViewModel>> SelectedItemsChange { get; }

        public RegisterInterventionPartViewModel[] SelectedItems =>
            _parts.Where(e => e.Selected).ToArray();

        public string CoverCode { get; }

        public string CoverName { get; }

        public DateTime Date
        {
            get => _dateTime;
            set => this.RaiseAndSetIfChanged(ref _dateTime, value);
        }

        public string DateString => _dateString.Value;
        public string PartsString => _partsString.Value;

        public string NotesString
        {
            get => _notesString;
            set => this.RaiseAndSetIfChanged(ref _notesString, value);
        }

        public IReadOnlyReactiveList<RegisterInterventionPartViewModel> PartsItems => _parts;

        public async Task ForceInitAsync()
        {
            // Clearing the flag makes LoadAsync fetch again. The ids are captured first because
            // the reload replaces every part object, and the loop below marks the matching new
            // parts as selected.
            _initSuccefully = false;
            List<int> selectedIds = SelectedItems.Select(item => item.Id).ToList();
            await InitAsync();

            foreach (var part in _parts)
            {
                if (selectedIds.Contains(part.Id))
                {
                    part.Selected = true;
                }
            }
        }

        /// <summary>
        /// A call while the list is loading waits for that load instead of starting another, whose
        /// new part objects would replace the ones a screen already shows.
        /// </summary>
        public override Task InitAsync()
        {
            if (_init == null || _init.IsCompleted) _init = LoadAsync();
            return _init;
        }

        private async Task LoadAsync()
        {
            if (_initSuccefully) return;

            try
            {
                SetLoading(true);
                var rsp = await Service.GetRegisterIntervationParts().ToTask();
                if (!rsp.IsValid) throw rsp.AppException;
                _parts.Clear();
                // A null data array is treated as empty, so a valid response without data leaves
                // the list cleared.
                var data = rsp.data ?? new RegisterInterventionPartsDto[] { };
                foreach (var item in data)
                {
                    _parts.Add(new RegisterInterventionPartViewModel(item.part_id, item.name));
                }

                _initSuccefully = true;
            }
            catch (Exception ex)
            {
                // The error is reported and not rethrown, so the returned task completes normally.
                // The success flag stays false, which lets the next InitAsync retry.
                OnError(ex);
            }
            finally
            {
                SetLoading(false);
            }
        }
    }
}
