namespace MFORMATSLib {
    /// <summary>
    /// State of an asynchronous operation, as IMFAsyncOperation.OperationGetState reports it. Its
    /// values are not declared: nothing in the suite reads them.
    /// </summary>
    public enum eMState {
    }

    /// <summary>
    /// Kind of output device the SDK lists. Its values are not declared: the suite names none of
    /// them.
    /// </summary>
    public enum eMFDeviceType {
    }
}
