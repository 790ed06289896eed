/*
 * Lets the user pick one of four UI languages and stores the choice in the Language setting. Combo
 * box indexes map to culture names in a fixed order: zh-CN, zh-TW, en-US, ru-RU. That order is
 * repeated in the constructor, the Change handler and the selection handler, so all three must
 * change together. The constructor selects the saved language, SelectionChanged enables Change
 * only for a language other than the saved one, and Change saves the setting, shows a confirmation
 * and closes the dialog.
 */
using System;
using System.Windows;
using System.Windows.Controls;




using LabelEditorApp.Properties;
using System.Windows.Markup;
using System.Resources;
using Beldator.Helpers;

namespace LabelEditorApp
{
    /// <summary>
    /// LanguageChangeDialog.xaml 的交互逻辑
    /// </summary>
    public partial class LanguageChangeDialog : Window
    {
        /// <summary>
        /// Filled from settings in the constructor; the handlers read the setting again rather than
        /// this field.
        /// </summary>
        String savedLanguage = "zh-CN";


        public LanguageChangeDialog()
        {
            InitializeComponent();

            if (xCbxLan.SelectedIndex < -1)
            {
                this.xCbxLan.SelectedIndex = 0;
            }

            // Any value outside the four known names falls to index 0, so the box shows zh-CN
            // while the stored setting stays unchanged.
            savedLanguage = (string)LabelEditorApp.Properties.Settings.Default["Language"];
            switch (savedLanguage)
            {
                case "zh-CN":
                    this.xCbxLan.SelectedIndex = 0;
                    break;
                case "zh-TW":
                    this.xCbxLan.SelectedIndex = 1;
                    break;
                case "en-US":
                    this.xCbxLan.SelectedIndex = 2;
                    break;
                case "ru-RU":
                    this.xCbxLan.SelectedIndex = 3;
                    break;
                default:
                    this.xCbxLan.SelectedIndex = 0;
                    break;
            }

            // Attached only after the initial selection is made, so that selection does not run
            // xCbxLan_SelectionChanged and the Change button keeps its initial state until the
            // user picks.
            this.xCbxLan.SelectionChanged += new SelectionChangedEventHandler(xCbxLan_SelectionChanged);
        }

        private void xBtnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.EndDialog(false);
        }

        private void xBtnChange_Click(object sender, RoutedEventArgs e)
        {
            // Save writes the name to user settings, and App reads Language in Main and OnStartup,
            // where it picks the splash image, the thread culture and the dictionaries.
            if (this.xCbxLan.SelectedIndex == 0)
            {
                LabelEditorApp.Properties.Settings.Default.Language = "zh-CN";
                LabelEditorApp.Properties.Settings.Default.Save();
                // The text comes from the dictionaries merged at startup, so it is worded in the
                // previous language; a missing key casts to null and that part drops out of the
                // concatenation.
                MessageBox.Show((string)App.Current.Resources["LanguageChangeDone"] +
                                (string)App.Current.Resources["LanguageChangeCHS"]);

            }
            else if (this.xCbxLan.SelectedIndex == 1)
            {
                LabelEditorApp.Properties.Settings.Default.Language = "zh-TW";
                LabelEditorApp.Properties.Settings.Default.Save();
                MessageBox.Show((string)App.Current.Resources["LanguageChangeDone"] +
                                (string)App.Current.Resources["LanguageChangeCHT"]);

            }else if (this.xCbxLan.SelectedIndex == 2)
            {
                LabelEditorApp.Properties.Settings.Default.Language = "en-US";
                LabelEditorApp.Properties.Settings.Default.Save();
                MessageBox.Show((string)App.Current.Resources["LanguageChangeDone"] +
                                (string)App.Current.Resources["LanguageChangeEN"]);
            }
            else if (this.xCbxLan.SelectedIndex == 3)
            {
                LabelEditorApp.Properties.Settings.Default.Language = "ru-RU";
                LabelEditorApp.Properties.Settings.Default.Save();
                MessageBox.Show((string)App.Current.Resources["LanguageChangeDone"] +
                                (string)App.Current.Resources["LanguageChangeRU"]);
            }
            // Reached for every index, so an index outside 0 to 3 closes the dialog with true
            // without saving anything.
            this.EndDialog(true);
        }

        void xCbxLan_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Each branch compares the picked culture with the saved one; for example, saved en-US
            // with index 2 sets IsEnabled to false. Index -1 matches no branch and leaves the
            // button unchanged.
            if (this.xCbxLan.SelectedIndex == 0)
            {
                string currentLanguage = (string)LabelEditorApp.Properties.Settings.Default["Language"];
                this.xBtnChange.IsEnabled = !currentLanguage.Equals("zh-CN");

            }
            else if (this.xCbxLan.SelectedIndex == 1)
            {
                string currentLanguage = (string)LabelEditorApp.Properties.Settings.Default["Language"];
                this.xBtnChange.IsEnabled = !currentLanguage.Equals("zh-TW");

            }
            else if (this.xCbxLan.SelectedIndex == 2)
            {
                string currentLanguage = (string)LabelEditorApp.Properties.Settings.Default["Language"];
                this.xBtnChange.IsEnabled = !currentLanguage.Equals("en-US");

            }
            else if (this.xCbxLan.SelectedIndex == 3)
            {
                string currentLanguage = (string)LabelEditorApp.Properties.Settings.Default["Language"];
                this.xBtnChange.IsEnabled = !currentLanguage.Equals("ru-RU");

            }
        }
    }
}
