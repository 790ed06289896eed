/*
 * Fills a printer combo box and offers static printer helpers. The constructor and Refresh both
 * take the installed names, sorted case-insensitively, plus a PT3100P entry (the constructor only
 * when a device is found). They rank each name, add the names from the highest rank down, and
 * select the first one ranked above 1. The constructor then falls back to the system default queue
 * or the first item, while Refresh restores the earlier choice and appends a hidden placeholder.
 * Other helpers open print queues, build per-printer .ini paths and inspect driver details through
 * MyPrinterSetting.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Printing;
using Beldator.Utilities;
using System.Linq;

namespace LabelEditor
{
    /// <summary>
    /// Printer combo box that lists printers by rank: "BrimeVio" names, then "Beldator" names, then
    /// drivers recognised by IsPrtDataPrinter, then all others.
    /// </summary>
    public class MyLocalPrinters : CommandComboBox
    {
		/// <summary>
		/// Shared by the constructor and GetPT3100PDevice to list connected PT3100P devices.
		/// </summary>
		public static printers.PT3100P PT3100PControl = new printers.PT3100P();
        public static string[] InstalledPrinters
        {
            get
            {
                var printerCollection = System.Drawing.Printing.PrinterSettings.InstalledPrinters;
                string[] installedPrinters = new string[printerCollection.Count];
				printerCollection.CopyTo(installedPrinters, 0);
                Array.Sort(installedPrinters, new System.Collections.CaseInsensitiveComparer());
                return installedPrinters;
            }
        }
		public string SelectedPrinter
		{
			get
			{
				// A non-string selection, such as the placeholder Refresh adds, yields null.
				if(SelectedIndex >= 0)
				{
					return (Items[SelectedIndex] as string);
				}
				return string.Empty;
			}
			set
			{
				if (string.IsNullOrEmpty(value))
				{
					SelectedIndex = -1;
				}
				else
				{
					try
					{
						// An exact case-insensitive match wins; only then is a prefix match in
						// either direction accepted, so "PT3100P" finds the constructor's "PT3100P
						// (port)" entry.
						for (int i = 0; i < Items.Count; i++)
						{
							if (string.Equals(Items[i] as string, value, StringComparison.OrdinalIgnoreCase))
							{
								SelectedIndex = i;
								return;
							}
						}
						for (int i = 0; i < Items.Count; i++)
						{
							string printerName = Items[i] as string;
							if (printerName.StartsWith(value, StringComparison.OrdinalIgnoreCase)
								|| value.StartsWith(printerName, StringComparison.OrdinalIgnoreCase))
							{
								SelectedIndex = i;
								return;
							}
						}
						// No match, or any exception during the search, clears the selection.
						SelectedIndex = -1;
					}
					catch
					{
						SelectedIndex = -1;
					}
				}
			}
		}
		public static printers.PT3100P.PT3100PDevice GetPT3100PDevice(string printName)
		{
			// Returns the first device reported, or null when there is none.
			printers.PT3100P.PT3100PDevice[] devices = PT3100PControl.GetDeviceList();
			foreach (printers.PT3100P.PT3100PDevice device in devices)
			{
				return device;
			}
			return null;
		}
		public static bool IsPT3100P(string printName)
		{
			if (printName.Length < 7)
			{
				return false;
			}
			// Tests the first seven characters, case-sensitive; shorter names never qualify.
			return printName.Substring(0, 7).Equals("PT3100P");
		}


		public void Refresh()
		{
			string strSelectedPrinter = SelectedPrinter;
			Items.Clear();
			ComboBoxItem NotConnectPrinterItem = new ComboBoxItem();
			NotConnectPrinterItem.Content = (string)Application.Current.Resources["ConnectPrinter"];
			NotConnectPrinterItem.IsSelected = true;
			NotConnectPrinterItem.HorizontalContentAlignment = HorizontalAlignment.Center;
			NotConnectPrinterItem.Visibility = Visibility.Collapsed;
			// Unlike the constructor, this always puts a bare "PT3100P" first, whether a device is
			// connected or not.
			string[] printNames = new string[1 + InstalledPrinters.Length];
            printNames[0] = "PT3100P";
            Array.Copy(InstalledPrinters, 0, printNames, 1, InstalledPrinters.Length);
			
			if (printNames == null || printNames.Count() <= 0)
			{
				Items.Add(NotConnectPrinterItem);
			}
			else
			{
				// Ranks: 8 for names containing BrimeVio, 5 for Beldator, 4 when the driver check
				// matches, otherwise 1.
				byte[] printStyle = new byte[printNames.Count()];
				for (int i = 0; i < printStyle.Count(); i++)
				{
					printStyle[i] = printNames[i].IndexOf("BrimeVio", StringComparison.OrdinalIgnoreCase) >= 0 ? (byte)8
							  : printNames[i].IndexOf("Beldator", StringComparison.OrdinalIgnoreCase) >= 0
							  || printNames[i].IndexOf("BeldatorTech", StringComparison.OrdinalIgnoreCase) >= 0 ? (byte)5
							  : IsPrtDataPrinter(printNames[i]) ? (byte)4 : (byte)1;
				}
				// Counting down from 9 groups names by rank and keeps their sorted order within a
				// rank. SelectedIndex is -1 after Items.Clear, so the first name ranked above 1 is
				// selected. Example: ranks [1, 5, 8, 1] add names 2, 1, 0, 3 and select name 2.
				for (byte nPrinterStyle = 9; nPrinterStyle >= 1; nPrinterStyle--)
				{
					for (int i = 0; i < printStyle.Count(); i++)
					{
						if (printStyle[i] == nPrinterStyle)
						{
							if (nPrinterStyle > 1 && SelectedIndex < 0)
							{
								SelectedIndex = Items.Add(printNames[i]);
							}
							else
							{
								Items.Add(printNames[i]);
							}
						}
					}
				}
				// Added after every printer, so the placeholder never shifts their indices.
				Items.Add(NotConnectPrinterItem);
				if (Items.Count > 1)
				{
					// Restoring goes through the SelectedPrinter setter, so a vanished name leaves
					// nothing selected.
					if (!string.IsNullOrEmpty(strSelectedPrinter)) {
						SelectedPrinter = strSelectedPrinter;
					}
				}
			}
		}

		public bool InternalChangeFlag = false;

        public MyLocalPrinters()
        {
			printers.PT3100P.PT3100PDevice[] PT3100PDevices = PT3100PControl.GetDeviceList();
            // The PT3100P entry, labelled with the first device's port, occupies slot 0 only when
            // a device is found; the installed names follow it.
            string[] printNames = new string[(PT3100PDevices.Length == 0 ? 0 : 1) + InstalledPrinters.Length];
			if(PT3100PDevices.Length > 0)
			{
				printNames[0] = "PT3100P (" + PT3100PDevices[0].Info.Port + ")";
			}
			Array.Copy(InstalledPrinters, 0, printNames, PT3100PDevices.Length == 0 ? 0 : 1, InstalledPrinters.Length);

            if (printNames == null || printNames.Count() <= 0) return;         //没有任何打印机
            byte[] printStyle = new byte[printNames.Count()];
            for (int i = 0; i < printStyle.Count(); i++)
            {
                printStyle[i] = printNames[i].IndexOf("BrimeVio", StringComparison.OrdinalIgnoreCase) >= 0 ? (byte)8
                              : printNames[i].IndexOf("Beldator", StringComparison.OrdinalIgnoreCase) >= 0
                              || printNames[i].IndexOf("BeldatorTech", StringComparison.OrdinalIgnoreCase) >= 0 ? (byte)5
                              : IsPrtDataPrinter(printNames[i]) ? (byte)4 : (byte)1;
            }
            for (byte nPrinterStyle = 9; nPrinterStyle >= 1; nPrinterStyle--)
            {
                for (int i = 0; i < printStyle.Count(); i++)
                {
                    if (printStyle[i] == nPrinterStyle)
                    {
                        if (nPrinterStyle > 1 && SelectedIndex < 0)
                        {
                            SelectedIndex = Items.Add(printNames[i]);
                        }
                        else
                        {
                            Items.Add(printNames[i]);
                        }
                    }
                }
            }
            // With nothing ranked above 1, the default queue is tried; errors there are ignored
            // and the first item is taken instead.
            if (SelectedIndex < 0 && Items.Count > 0)
            {
                LocalPrintServer printServer = new System.Printing.LocalPrintServer();
                try
                {
                    if (printServer.DefaultPrintQueue != null)
                    {
                        SelectedPrinter = (printServer.DefaultPrintQueue.Name);
                    }
                }
                catch
                {
                }

                if (SelectedIndex < 0)
                {
                    SelectedIndex = 0;
                }
            }
        }

        public static PrintQueue GetPrintQueue(string printerName)
		{
			try
			{
				using (System.Printing.LocalPrintServer spooler = new System.Printing.LocalPrintServer())
				{
					return new System.Printing.PrintQueue(spooler, printerName);
				}
			}
			catch
			{
				// Any failure creating the queue, such as an unknown name, gives null.
				return null;
			}
		}
        
        public static bool IsIniPrinter(string printerName)
        {
            if (string.IsNullOrEmpty(printerName))
            {
                return false;
            }
            // Uses a case-insensitive substring test; null or empty names never match.
            return printerName.IndexOf("KP100", StringComparison.OrdinalIgnoreCase) >= 0 || printerName.IndexOf("KP4300", StringComparison.OrdinalIgnoreCase) >= 0;
        }
        public static string GetIniPrinterIniFile(string printerName)
        {
            if (!(IsIniPrinter(printerName)))
            {
                return string.Empty;
            }
            else
            {
                // The path is GetSafePath of the Windows folder, then Temp\, the printer name and
                // .ini.
                return FileName.GetSafePath(Environment.GetFolderPath(Environment.SpecialFolder.Windows)) + @"Temp\" + printerName + ".ini";
            }
        }

        public static bool IsPrtDataPrinter(string printerName)
        {
            // The handle is opened just for the check and closed after it; a name that cannot be
            // opened does not match.
            IntPtr hPrinter = MyPrinterSetting.OpenPrinter(printerName);
            if (hPrinter == IntPtr.Zero)
            {
                return false;
            }
            bool b = IsPrtDataPrinter(hPrinter);
            MyPrinterSetting.ClosePrinter(hPrinter);
            return b;
        }
        public static bool IsPrtDataPrinter(IntPtr hPrinter)
        {
            // The caller keeps the handle; it is not closed here.
            if (hPrinter == IntPtr.Zero)
            {
                return false;
            }
            MyPrinterSetting.DRIVER_INFO_6 info = MyPrinterSetting.GetDriverInfo6(hPrinter);
            // A driver with no name never matches.
            if (string.IsNullOrEmpty(info.pName))
            {
                return false;
            }
            // True when the hardware ID or manufacturer name contains BrimeVio or BeldatorTech,
            // ignoring case.
            if (!string.IsNullOrEmpty(info.pszHardwareID) && info.pszHardwareID.IndexOf("BrimeVio", StringComparison.OrdinalIgnoreCase) >= 0
             || !string.IsNullOrEmpty(info.pszMfgName) && info.pszMfgName.IndexOf("BrimeVio", StringComparison.OrdinalIgnoreCase) >= 0
             || !string.IsNullOrEmpty(info.pszHardwareID) && info.pszHardwareID.IndexOf("BeldatorTech", StringComparison.OrdinalIgnoreCase) >= 0
             || !string.IsNullOrEmpty(info.pszMfgName) && info.pszMfgName.IndexOf("BeldatorTech", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
