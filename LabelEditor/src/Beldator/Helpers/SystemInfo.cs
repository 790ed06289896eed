using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using LabelEditor;

namespace Beldator.Helpers
{
    /// <summary>
    /// Tells the pages and canvases that subscribed when the clock, the clipboard or the data they
    /// show has changed (Date when the day changes, Time each minute, TimeSS each second), and
    /// hands out the document and system values.
    /// </summary>
    public static class SystemInfo
    {
        private static readonly Dictionary<ISpyInfoChange, InfoChangeType> spies = new Dictionary<ISpyInfoChange, InfoChangeType>();
        private static readonly Dispatcher dispatcher = Dispatcher.CurrentDispatcher;
        private static DispatcherTimer timer;
        private static InfoChangeType pending = InfoChangeType.None;
        private static DateTime now = DateTime.Now;
        private static string clipboardText = string.Empty;

        /// <summary>
        /// The document values (company, department, author). Whoever changes one reports
        /// DocumentData.
        /// </summary>
        public static readonly Dictionary<string, string> DocumentVariables = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "Company", string.Empty },
            { "Department", string.Empty },
            { "Author", Environment.UserName },
        };

        /// <summary>
        /// The document values, or the system values for DataType.System, by name.
        /// </summary>
        public static IDictionary<string, string> GetVariables(DataType type)
        {
            if (type != DataType.System)
                return DocumentVariables;
            return new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                { "ComputerName", Environment.MachineName },
                { "UserName", Environment.UserName },
                { "UserDomainName", Environment.UserDomainName },
                { "OSVersion", Environment.OSVersion.VersionString },
            };
        }

        /// <summary>
        /// Subscribes spy to the given changes; None unsubscribes it.
        /// </summary>
        public static void SetSpyInfoChangeType(ISpyInfoChange spy, InfoChangeType type)
        {
            lock (spies)
            {
                if (type == InfoChangeType.None)
                    spies.Remove(spy);
                else
                    spies[spy] = type;
            }
        }

        /// <summary>
        /// Checks the clock and the clipboard and reports what changed. The first call starts
        /// checking them four times a second.
        /// </summary>
        public static void CheckChange()
        {
            if (timer == null)
                timer = new DispatcherTimer(TimeSpan.FromMilliseconds(250), DispatcherPriority.Background, delegate { CheckChange(); }, dispatcher);
            NotifyChange(Sample());
        }

        /// <summary>
        /// Reports the change to the subscribers once the dispatcher gets to it; changes made
        /// before then are reported together.
        /// </summary>
        public static void NotifyChange(InfoChangeType type)
        {
            if (type == InfoChangeType.None)
                return;
            bool posted;
            lock (spies)
            {
                posted = pending != InfoChangeType.None;
                pending |= type;
            }
            if (!posted)
                dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(Deliver));
        }

        /// <summary>
        /// Moves the clock on and reports it with every change still waiting, before it returns
        /// (before each printed page).
        /// </summary>
        public static void NotifyChangeSync()
        {
            InfoChangeType changed = Sample();
            lock (spies)
                pending |= changed;
            Deliver();
        }

        private static void Deliver()
        {
            InfoChangeType type;
            List<KeyValuePair<ISpyInfoChange, InfoChangeType>> targets;
            lock (spies)
            {
                type = pending;
                pending = InfoChangeType.None;
                targets = spies.ToList();
            }
            if (type == InfoChangeType.None)
                return;
            foreach (var spy in targets)
            {
                InfoChangeType wanted = spy.Value & type;
                if (wanted != InfoChangeType.None)
                    spy.Key.OnInfoChanged(wanted);
            }
        }

        private static InfoChangeType Sample()
        {
            DateTime old = now;
            now = DateTime.Now;
            InfoChangeType changed = InfoChangeType.None;
            if (now.Ticks / TimeSpan.TicksPerDay != old.Ticks / TimeSpan.TicksPerDay)
                changed |= InfoChangeType.Date;
            if (now.Ticks / TimeSpan.TicksPerMinute != old.Ticks / TimeSpan.TicksPerMinute)
                changed |= InfoChangeType.Time;
            if (now.Ticks / TimeSpan.TicksPerSecond != old.Ticks / TimeSpan.TicksPerSecond)
                changed |= InfoChangeType.TimeSS;

            bool clipboardWanted;
            lock (spies)
                clipboardWanted = spies.Values.Any(t => (t & InfoChangeType.Clipboard) != 0);
            if (clipboardWanted)
            {
                string text = ReadClipboard();
                if (text != clipboardText)
                {
                    clipboardText = text;
                    changed |= InfoChangeType.Clipboard;
                }
            }
            return changed;
        }

        private static string ReadClipboard()
        {
            try
            {
                return Clipboard.ContainsText() ? Clipboard.GetText() : string.Empty;
            }
            catch (System.Runtime.InteropServices.ExternalException)
            {
                // Another program holds the clipboard; look again at the next check.
                return clipboardText;
            }
        }
    }
}
