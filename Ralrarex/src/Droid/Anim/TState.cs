namespace Ralrarex.Droid.Anim
{
    /// <summary>
    /// The phase of a touch a touch effect reacts to: finger down, finger up, gesture cancelled.
    /// </summary>
    public enum TState
    {
        Pressing,
        Unpressing,
        Cancel
    }
}
