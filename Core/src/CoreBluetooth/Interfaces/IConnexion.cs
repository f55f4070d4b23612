namespace CoreBluetooth.Interfaces
{
    /// <summary>
    /// Callbacks from the Bluetooth layer to the app; implementers may be called off the UI thread.
    /// </summary>
    public interface IConnexion
    {
        /// <summary>
        /// Short user-facing message, distinct from Error which reports communication failures.
        /// </summary>
        void ShowToast(string msg);

        /// <summary>
        /// Notify the error listener.
        ///
        /// Used for communication error.
        /// </summary>
        /// <param name="err">The error message.</param>
        void Error(string err);

        /// <summary>
        /// Paired with HideLoading around long operations such as connecting.
        /// </summary>
        void ShowLoading();

        void HideLoading();

        /// <summary>
        /// Notify the listener that a valid connection has been established.
        /// </summary>
        void Connected(string fw);

        /// <summary>
        /// Notify the listener that the connection has been lost.
        /// </summary>
        void Disconnected();

        /// <summary>
        /// Notify the listener that the mechanical key is off.
        /// </summary>
        /// <param name="off">Is it off ?</param>
        void MechanicalKey(bool off);

        /// <summary>
        /// Notify the listener that new data are ready to be read on the main characteristic.
        /// </summary>
        void ReqUpdate();

        /// <summary>
        /// Notify the listener that a trouble in available.
        /// </summary>
        void Trouble();

        /// <summary>
        /// Notify the listener that the current command is finished (or completed).
        /// </summary>
        void EndCmd();

        /// <summary>
        /// Notify the listener that the open method has changed.
        /// </summary>
        /// <param name="type">The new method.</param>
        void StatusTypeUpdate(StatusType type);

        /// <summary>
        /// Notify the listener that the status has changed.
        /// (Open/Close).
        /// </summary>
        /// <param name="status">The kind of status.</param>
        /// <param name="value">Is it open or close.</param>
        void StatusUpdate(Status status, bool value);

        /// <summary>
        /// Notify the listener that the opening percentage has changed.
        /// </summary>
        /// <param name="percent">The new percent.</param>
        void CoverPercent(int percent);
        /// <summary>
        /// Diagnostic text only; not meant for the user.
        /// </summary>
        void Debug(string msg);
    }
}
