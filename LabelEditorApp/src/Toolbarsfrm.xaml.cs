using System.ComponentModel;
using System.Windows;
using LabelEditor;
using LabelEditor.Objects;
using LabelEditorApp.frm;

namespace LabelEditorApp
{
    /// <summary>
    /// The floating tool window: the tool palette out of the main window.
    /// </summary>
    public partial class Toolbarsfrm : Window, ISubMainWindowFrm
    {
        private MainWindow mainWindow;

        public Toolbarsfrm(Window parentFrm)
        {
            InitializeComponent();
            mainWindow = (MainWindow)parentFrm;
        }

        public void InitialiseFrmForShow()
        {
        }

        /// <summary>
        /// Places the window where the palette stands docked in the main window.
        /// </summary>
        public void showPosition()
        {
            Point position = mainWindow.editControlPanelBorder.TranslatePoint(new Point(), mainWindow);
            Left = mainWindow.Left + position.X;
            Top = mainWindow.Top + position.Y;
        }

        /// <summary>
        /// Runs the tool picked in either palette on the designer.
        /// </summary>
        public void ToolBarsFrmSelectionChanged(DesignerCanvas designer, EnumFunctionItem item)
        {
            // As for the menus: a tool picked ends pan mode.
            if (designer.ScrollViewerMove)
                mainWindow.MyScrollViewScrollViewerMove(false);
            mainWindow.functionPanel_SelectionChanged_Fun(item);
            designer.Focus();
        }

        private void editControlPanel_SelectionChanged(object sender, RoutedEventArgs e)
        {
            ToolBarsFrmSelectionChanged(mainWindow.MyDesigner, editControlPanel.SelectedItem);
        }

        /// <summary>
        /// Closing the window docks the palette back into the main window (toggleBarTools hides
        /// the window); the palette's ToggleBt floats it again. Once the main window is gone the
        /// window closes.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (!mainWindow.IsVisible)
                return;
            e.Cancel = true;
            mainWindow.editControlPanelBorder.Visibility = Visibility.Collapsed;
            mainWindow.toggleBarTools();
        }
    }
}
