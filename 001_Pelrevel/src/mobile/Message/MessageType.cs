namespace pelrevel.mobile.Message
{
    /// <summary>
    /// Kind of a toast message; the platform picks its colour from it.
    /// </summary>
    public enum MessageType
    {
        Error,
        Info,
        Notify,
        Success
    }
}
