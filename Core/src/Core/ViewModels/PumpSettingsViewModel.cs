using System.Drawing;
using ReactiveUI;
using ReactiveUI.SourceGenerators;

namespace CORE.ViewModels
{
    /// <summary>
    /// One row of the pump settings list: icon (a drawable id), name and value, shown in ValidColor
    /// or InvalidColor, with an action icon when ShowAction is set.
    /// </summary>
    public partial class PumpSettingsViewModel : ReactiveObject
    {
        [Reactive]
        public partial int Icon { get; set; }

        [Reactive]
        public partial string Name { get; set; }

        [Reactive]
        public partial string Value { get; set; }

        [Reactive]
        public partial bool IsValid { get; set; }

        [Reactive]
        public partial bool ShowAction { get; set; }

        public Color ValidColor => Colors.ValidColor;

        public Color InvalidColor => Colors.InvalidColor;
    }
}
