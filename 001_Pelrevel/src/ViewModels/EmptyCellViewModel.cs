namespace Pelrevel.ViewModels
{
    /// <summary>
    /// A list row that only shows a message, such as "no balance" (EmptyCell/EmptyView).
    /// </summary>
    public class EmptyCellViewModel
    {
        public string Text { get; set; }
    }
}
