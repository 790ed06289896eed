/*
 * Starts the updater window only when the first argument is "update"; with no arguments it exits
 * at once. Seven positional arguments are read: a Base64 UTF-8 language code, an auto-start flag,
 * then four strings and a version handed to DownFileProcess. A language dictionary is merged into
 * the application resources before app.Run shows the window. Any failure, including too few
 * arguments, ends in a message box.
 */
using System;
using System.Text;

namespace ApplicationUpdater
{
    class Program
    {
        [STAThread()]
        static void Main(string[] args)
        {
            if (args.Length == 0)
                return;
            if (args[0] == "update")
            {
                try
                {
                    // A malformed Base64 value throws FormatException, which the outer catch shows
                    // in the message box.
                    var language = Encoding.UTF8.GetString(System.Convert.FromBase64String(args[1]));
                    // The comparison is exact and case-sensitive, so "True" leaves auto-start off.
                    var autoStart = args[2].Equals("true");

                    var callExeName = args[3];
                    var updateLoc = args[4];
                    var appBasePath = args[5];
                    var version = args[6];
                
                    // Constructing App makes it Application.Current, which the resource merging
                    // below relies on.
                    System.Windows.Application app = new App();
                    var ui = new ApplicationUpdater.UI.DownFileProcess(callExeName, updateLoc, appBasePath, version, autoStart) { WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen };
                    // Only "zh-CN" loads its own dictionary; every other code falls back to en-US.
                    // A dictionary that fails to load is ignored and the current resources stay as
                    // they are.
                    if (language.Equals("zh-CN"))
                    {
                        System.Windows.ResourceDictionary dict = null;
                        try
                        {
                            dict = System.Windows.Application.LoadComponent(new System.Uri(@"/Language;component/" + language + ".xaml", System.UriKind.Relative)) as System.Windows.ResourceDictionary;
                        }
                        catch { }
                        if (dict != null)
                        {
                            // Clearing first leaves exactly one language dictionary merged.
                            System.Windows.Application.Current.Resources.MergedDictionaries.Clear();
                            System.Windows.Application.Current.Resources.MergedDictionaries.Add(dict);
                        }
                    }
                    else
                    {
                        System.Windows.ResourceDictionary dict = null;
                        try
                        {
                            dict = System.Windows.Application.LoadComponent(new System.Uri(@"/Language;component/en-US.xaml", System.UriKind.Relative)) as System.Windows.ResourceDictionary;
                        }
                        catch { }
                        if (dict != null)
                        {
                            System.Windows.Application.Current.Resources.MergedDictionaries.Clear();
                            System.Windows.Application.Current.Resources.MergedDictionaries.Add(dict);
                        }
                    }
                    app.Run(ui);
                }
                catch (Exception ex)
                {
                    System.Windows.MessageBox.Show(ex.Message);
                }
            }
        }
    }
}
