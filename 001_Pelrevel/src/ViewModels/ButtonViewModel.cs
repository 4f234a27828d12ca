using System.Windows.Input;

namespace Pelrevel.ViewModels
{
    /// <summary>
    /// A button row in a list (ButtonCell/ButtonView).
    /// </summary>
    public class ButtonViewModel
    {
        public string Text { get; set; }
        public ICommand Command { get; set; }
    }
}
