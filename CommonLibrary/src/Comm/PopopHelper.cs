using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace CommonLibrary.Comm
{
    /// <summary>
    /// Keeps a hint popup beside its target. A popup is a window of its own and stays put when
    /// the window holding its target moves, so it is re-placed on every move.
    /// </summary>
    public class PopopHelper
    {
        private static readonly List<Popup> popups = new List<Popup>();

        public static void SetPopupPlacementTarget(Popup popup, UIElement target)
        {
            popup.PlacementTarget = target;
            if (!popups.Contains(popup)) popups.Add(popup);
            Window window = Window.GetWindow(target);
            if (window != null)
            {
                // Removing first keeps one handler per window however often this is called.
                window.LocationChanged -= Window_Moved;
                window.LocationChanged += Window_Moved;
                window.SizeChanged -= Window_Moved;
                window.SizeChanged += Window_Moved;
            }
        }

        private static void Window_Moved(object sender, EventArgs e)
        {
            foreach (Popup popup in popups)
            {
                if (!popup.IsOpen) continue;
                // Changing an offset makes the popup compute its place again.
                double offset = popup.HorizontalOffset;
                popup.HorizontalOffset = offset + 1;
                popup.HorizontalOffset = offset;
            }
        }
    }
}
