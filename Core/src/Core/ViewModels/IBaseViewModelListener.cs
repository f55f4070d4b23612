using System;

namespace Core.ViewModels
{
    /// <summary>
    /// The screen that shows what the view models report.
    /// </summary>
    public interface IBaseViewModelListener
    {
        void Toast(string message);
        void Error(Exception ex);
        void Loading(bool isLoading);
        void Update(UpdateState state);
    }
}
