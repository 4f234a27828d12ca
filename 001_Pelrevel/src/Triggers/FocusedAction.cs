/*
 * Broadcasts "Focus" or "Unfocus" through MessagingCenter when the trigger fires, and the Focused
 * property set in XAML chooses which message is sent.
 */
using Xamarin.Forms;

namespace Pelrevel.Triggers
{
    /// <summary>
    /// Entry focus unfocus
    /// </summary>
    class FocusedAction : TriggerAction<Entry>
    {
        public bool Focused { get; set; }
		protected override void Invoke(Entry entry)
		{
            if (Focused)
            {
               MessagingCenter.Send<FocusedAction>(this, "Focus");
            }
            else
            {
                MessagingCenter.Send<FocusedAction>(this, "Unfocus");
            }
		}
    }
}
