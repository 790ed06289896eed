using System;
using System.IO;
using System.Windows.Input;
using System.Windows.Threading;

namespace Beldator.Helpers
{
    /// <summary>
    /// Shows the wait cursor over the whole application until Dispose, then the cursor it
    /// replaced. Where the WPF assemblies are missing there is no cursor to show and it does
    /// nothing.
    /// </summary>
    public class OverrideBusyCursor : IDisposable
    {
        private readonly object previous;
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
            try { previous = Override(true, null); }
            catch (FileNotFoundException) { disposed = true; return; }
            if (untilIdle)
                Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(Dispose));
        }

        public void Dispose()
        {
            if (disposed)
                return;
            disposed = true;
            Override(false, previous);
        }

        /// <summary>
        /// Sets the wait cursor, or the cursor given, and returns the one it replaces. The WPF
        /// types stay in here, so a missing WPF fails this call and not the class.
        /// </summary>
        private static object Override(bool wait, object cursor)
        {
            object replaced = Mouse.OverrideCursor;
            Mouse.OverrideCursor = wait ? Cursors.Wait : (Cursor)cursor;
            return replaced;
        }
    }
}
