using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Simulator.Controls.Common
{
    /// <summary>
    /// A button whose owner opens its context menu and reads its Tag.
    /// </summary>
    public class IconButton : Button
    {
    }

    /// <summary>
    /// A toolbar button; a click opens its context menu below it.
    /// </summary>
    public class TextIconButton : Button
    {
        protected override void OnClick()
        {
            base.OnClick();
            if (ContextMenu == null) return;
            ContextMenu.PlacementTarget = this;
            ContextMenu.Placement = PlacementMode.Bottom;
            ContextMenu.IsOpen = true;
        }
    }
}
