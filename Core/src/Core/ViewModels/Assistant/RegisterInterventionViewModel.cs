/*
 * Saves the chosen parts of a cover as intervention records. The Save command is enabled while the
 * latest selection holds at least one part. It sends one record per selected part, and every
 * record shares the cover code, cover name, date, service name and notes, all in a single
 * replacement request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using Core.Dto;
using Core.Extensions;
using Core.Screens;
using Core.Services;
using ReactiveUI;

namespace Core.ViewModels.Assistant
{
    public class RegisterInterventionViewModel : AssistantViewModel
    {
        public RegisterInterventionViewModel(string coverCode, string coverName)
            : base(coverCode, coverName)
        {
            IObservable<bool> enableButton =
                SelectedItemsChange.Select(items => items.Count > 0);

            Save = ReactiveCommand.CreateFromTask(() => SaveInternalAsync(), enableButton);
            WireCommand(Save);
        }

        public string ServiceName
        {
            get => _service_name;
            set => this.RaiseAndSetIfChanged(ref _service_name, value);
        }
        private string _service_name = "";
        
        public ReactiveCommand<Unit, Unit> Save { get; }

        public Action<bool> OnSave { get; set; }

        private async Task SaveInternalAsync()
        {
            List<RegisterInterventionDto> items = new List<RegisterInterventionDto>();
            var partItems = SelectedItems.Where(p => p.Selected);
            // The date is converted once by FromDateTime, so every record carries the same integer
            // value.
            int date = Date.FromDateTime();
            foreach (var item in partItems)
            {
                items.Add(new RegisterInterventionDto()
                {
                    code = CoverCode,
                    name_number = CoverName,
                    date = date,
                    part_id = item.Id,
                    part_name = item.Name,
                    service_name = ServiceName,
                    notes = NotesString,
                });
            }
            var rsp = await Service.ReplaceIntervention(items).ToTask();
            // A null response counts as saved, as does a valid one.
            if (rsp is null || rsp.IsValid)
            {
                ShowToast(TGeneral.Saved);
                OnSave?.Invoke(true);
                return;
            }
            // A failed save reports false to OnSave before throwing. The listener learns of the
            // failure, and the command still ends with the service's exception.
            OnSave?.Invoke(false);
            throw rsp.AppException;
        }
    }
}
