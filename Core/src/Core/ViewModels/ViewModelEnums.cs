namespace Core.ViewModels
{
    /// <summary>
    /// General is type 1, the fallback of TNews.GetNewsType.
    /// </summary>
    public enum NewsType
    {
        General = 1,
        Telranex = 2
    }

    public enum UpdateState
    {
        Begin,
        Start,
        Ended,
        Completed,
        Error
    }
}
