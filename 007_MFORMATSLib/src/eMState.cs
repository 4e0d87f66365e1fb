namespace MFORMATSLib {
    /// <summary>
    /// State of an asynchronous operation, as IMFAsyncOperation.OperationGetState reports it. Its
    /// values are in the SDK's type library, which is not at hand; nothing in the suite reads them.
    /// </summary>
    public enum eMState {
    }

    /// <summary>
    /// Kind of output device the SDK lists. Its values are in the SDK's type library, which is not
    /// at hand; the suite names none of them.
    /// </summary>
    public enum eMFDeviceType {
    }
}
