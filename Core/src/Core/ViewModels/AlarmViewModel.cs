using ReactiveUI;

namespace CORE.ViewModels
{
    /// <summary>
    /// One pump alarm: its text and its code.
    /// </summary>
    public class AlarmViewModel : ReactiveObject
    {
        public AlarmViewModel(string description, string code)
        {
            Description = description;
            Code = code;
        }

        public string Description { get; }
        public string Code { get; }
    }
}
