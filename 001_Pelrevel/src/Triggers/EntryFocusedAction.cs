/*
 * A trigger action for an Entry that broadcasts "Focus" or "Unfocus" through MessagingCenter,
 * chosen by its Focused property.
 */
using Xamarin.Forms;

namespace Pelrevel.Triggers
{
    class EntryFocusedAction : TriggerAction<Entry>
    {
        public bool Focused
        {
            get; set;
        }

        protected override void Invoke(Entry entry)
        {
            if (Focused) MessagingCenter.Send(this, "Focus");
            else MessagingCenter.Send(this, "Unfocus");
        }
    }
}
