namespace Core.ViewModels
{
    public enum ActionsType
    {
        Month,
        Year,
        AllActions
    }
}

namespace Core
{
    /// <summary>
    /// An action as the server counts it: Uncover opens the cover, Cover closes it.
    /// </summary>
    public enum ActionType
    {
        Uncover = 0,
        Cover = 1
    }
}
