using ReactiveUI;
using ReactiveUI.SourceGenerators;

namespace Core.ViewModels.Assistant
{
    /// <summary>
    /// A part that can be picked for an intervention; Selected raises its change for ItemChanged.
    /// </summary>
    public partial class RegisterInterventionPartViewModel : ReactiveObject
    {
        public RegisterInterventionPartViewModel(int id, string name)
        {
            Id = id;
            Name = name;
        }

        public int Id { get; }
        public string Name { get; }

        [Reactive]
        public partial bool Selected { get; set; }
    }
}
