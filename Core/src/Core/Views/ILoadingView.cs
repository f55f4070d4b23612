namespace Core.Views
{
    /// <summary>
    /// A screen's loading indicator; the key tells apart overlapping loads.
    /// </summary>
    public interface ILoadingView
    {
        void Show(int? key = null);
        void Hide(int? key = null);
    }
}
