/*
 * Shows a toast with a message type, or an alert with a title and message.
 */
namespace pelrevel.mobile
{
    public interface IDisplayMessage
    {
        void ShowToastMessage(string message, Message.MessageType mt);

        void ShowAlertMessage(string title, string message);
    }
}
