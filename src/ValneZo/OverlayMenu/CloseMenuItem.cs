/*
 * Menu entry named "Close" that steps back one menu when activated.
 */
namespace ValneZo.OverlayMenu
{
    public class CloseMenuItem : AnimatableMenuItem
    {
        public CloseMenuItem()
        {
            name = "Close";
        }
    }
}
