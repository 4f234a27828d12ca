/*
 * A trigger action for an Editor that broadcasts "Focus" or "Unfocus" through MessagingCenter,
 * chosen by its Focused property.
 */
using Xamarin.Forms;

namespace Pelrevel.Triggers
{
    class EditorFocusedAction : TriggerAction<Editor>
    {
        public bool Focused {
            get; set;
        }

        protected override void Invoke(Editor entry)
        {
            if (Focused) MessagingCenter.Send(this, "Focus");
            else MessagingCenter.Send(this, "Unfocus");
        }
    }
}
