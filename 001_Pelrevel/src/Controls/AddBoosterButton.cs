namespace Pelrevel.Controls
{
    /// <summary>
    /// The StateButton showing the booster list's expand arrow (RightImage, RotateImages, IsPressed).
    /// </summary>
    public class AddBoosterButton : StateButton
    {
    }
}
