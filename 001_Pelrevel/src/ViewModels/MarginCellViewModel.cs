namespace Pelrevel.ViewModels
{
    /// <summary>
    /// An empty spacer row between groups of a list (MarginCell/MarginView).
    /// </summary>
    public class MarginCellViewModel
    {
    }
}
