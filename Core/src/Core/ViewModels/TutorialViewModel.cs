/*
 * Drives the tutorial from CurrentPage: a page change reloads the texts and the next button, and
 * the commands move the page or call finish.
 */
using System;
using System.Reactive;
using ReactiveUI;
using ReactiveUI.SourceGenerators;

namespace CORE.ViewModels
{
    /// <summary>
    /// The tutorial pages: the current page's texts, next and skip; skip, or next on the last page, ends it.
    /// </summary>
    public partial class TutorialViewModel : ReactiveObject
    {
        public TutorialViewModel(object[] items, Action finish)
        {
            Items = items;
            // WhenAnyValue fires at once with page 0, so the first page's texts are set here.
            this.WhenAnyValue(vm => vm.CurrentPage).Subscribe(page =>
            {
                (PageTitle, PageDescription) = TTutorial.Translations[page];
                // With 3 items, pages 0 and 1 show the next action and page 2 hides it.
                NextActionVisible = page < Items.Length - 1;
            });
            SkipCommand = ReactiveCommand.Create(finish);
            // Relies on NextActionVisible for the current page, so on the last page it calls
            // finish instead of advancing.
            NextCommand = ReactiveCommand.Create(() => { if (NextActionVisible) CurrentPage++; else finish(); });
        }

        public object[] Items { get; }
        public string SkipText => TTutorial.Skip;
        public ReactiveCommand<Unit, Unit> SkipCommand { get; }
        public ReactiveCommand<Unit, Unit> NextCommand { get; }

        [Reactive]
        public partial int CurrentPage { get; set; }

        [Reactive]
        public partial string PageTitle { get; set; }

        [Reactive]
        public partial string PageDescription { get; set; }

        [Reactive]
        public partial bool NextActionVisible { get; set; }
    }
}
