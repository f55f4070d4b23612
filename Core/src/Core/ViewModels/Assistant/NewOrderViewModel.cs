/*
 * Builds a new-order request from the shared part form and sends it through the Send command. The
 * request carries the cover code, date, cover name, joined part names and notes. An invalid
 * response rethrows its AppException; any other outcome shows the order-created toast.
 */
using System;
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
    public class NewOrderViewModel : AssistantViewModel
    {
        public NewOrderViewModel(string coverCode, string coverName): base(coverCode, coverName)
        {
            // Send requires a cover name and at least one selected part name.
            IObservable<bool> valid =
                this.WhenAnyValue(vm => vm.CoverName, vm => vm.PartsString,
                    (name, parts) => !string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(parts));

            // PartsString starts as "", so Send stays disabled until a Selected change yields at
            // least one part name.
            Send = ReactiveCommand.CreateFromTask(() => CreateOrderAsync(), valid);
            WireCommand(Send);
        }

        public ReactiveCommand<Unit, Unit> Send { get; }

        private async Task CreateOrderAsync()
        {
            // All selected parts travel in one order as a single joined string such as "A, B",
            // unlike the intervention save, which sends one DTO per part.
            var order = new NewOrderDto()
            {
                cover_code = CoverCode,
                date = Date.FromDateTime(),
                name_number = CoverName,
                part_name = PartsString,
                description = NotesString
            };
            var rsp = await Service.CreateNewOrderAsync(order).ToTask();
            // A null response is treated as success, as in the intervention save.
            if (!(rsp is null) && !rsp.IsValid)
            {
                throw rsp.AppException;
            }
            // Reached only when no exception was thrown above.
            ShowToast(TNewOrder.OrderCreated);
        }
    }
}
