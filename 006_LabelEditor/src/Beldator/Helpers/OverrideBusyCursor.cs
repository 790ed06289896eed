using System;
using System.Windows.Input;
using System.Windows.Threading;

namespace Beldator.Helpers
{
    /// <summary>
    /// Shows the wait cursor over the whole application until Dispose, then the cursor it
    /// replaced.
    /// </summary>
    public class OverrideBusyCursor : IDisposable
    {
        private readonly Cursor previous;
        private bool disposed;

        public OverrideBusyCursor()
            : this(false)
        {
        }

        /// <summary>
        /// With untilIdle the cursor also goes back by itself once the application is idle, so
        /// the object may be dropped without Dispose.
        /// </summary>
        public OverrideBusyCursor(bool untilIdle)
        {
            previous = Mouse.OverrideCursor;
            Mouse.OverrideCursor = Cursors.Wait;
            if (untilIdle)
                Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(Dispose));
        }

        public void Dispose()
        {
            if (disposed)
                return;
            disposed = true;
            Mouse.OverrideCursor = previous;
        }
    }
}
