/*
 * Edits a designer item's properties through up to three pages: general, data, and a page supplied
 * by the item's content. The pages are stacked in gridContainer and shown one at a time as tabs
 * change. On OK, table and barcode input is checked first. Then every changed page applies its
 * edits, and the combined change flags and any preferred size are published for the caller. The
 * tab last used for each content type is kept in a static dictionary, so it is reopened the next
 * time an item of that type is edited.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.Generic;
using Beldator.Helpers;
using LabelEditor.Objects;
using System.ComponentModel;
using Milelix.Barcode1D.Encoding;
using System.Text.RegularExpressions;

namespace LabelEditor
{
    public partial class ItemPropertyDialog : Window,LabelEditor.Objects.IForUcpopData
    {
        /// <summary>
        /// Set only by the item constructor; with the parameterless constructor it stays null, and
        /// the tab memory methods return early.
        /// </summary>
        protected DesignerItem item;

        protected UcPropGeneral propGeneral;
        protected UcPropData propData;
        protected UcPropertyPage propDefined;

        public Size? PreferSize { get; protected set; }
        public UcPPChangeType ChangeType { get; protected set; }

        /// <summary>
        /// True when any page that exists reports an edit; btnOK_Click uses it to decide whether
        /// anything has to be applied.
        /// </summary>
        public bool ContentIsChanged
        {
            get
            {
                return (propGeneral != null && propGeneral.ContentIsChanged)
                    || (propData != null && propData.ContentIsChanged)
                    || (propDefined != null && propDefined.ContentIsChanged);
            }
        }

        /// <summary>
        /// Enables or disables the shown-data box and OK for the data type chosen on the data page,
        /// which receives this dialog in its constructor. For a constant type with empty text on a
        /// barcode, the error label is shown and OK is disabled. In that case the label keeps
        /// whatever text it already had. Database, Document and System types need a usable
        /// selection in their combo box. Any other type keeps both flags true.
        /// </summary>
        public void SetUcpopDataChange(UcPropData ucPropData)
        {
            bool shownDataLengthIsRight = true;
            bool shownDataEnabled = true;
            switch (ucPropData.cboDataType.GetSelectedTag<DataType>())
            {
                case DataType.Const:
                    if (ucPropData.txtShownData.Text.Trim() == ""
                        &&this.item!=null&&this.item.Content!=null&&this.item.Content is LabelEditor.Objects.Barcode1DEncoding)
                    {
                        shownDataLengthIsRight = false;
                        shownDataEnabled = true;
                    }

                    break;
                case DataType.Database:
                    if (ucPropData.cboFieldName.Items == null || ucPropData.cboFieldName.Items.Count <= 0 || !ucPropData.cboFieldName.IsEnabled || ucPropData.cboFieldName.SelectedIndex < 0)
                    {
                        shownDataEnabled = shownDataLengthIsRight = false;
                        ucPropData.lblErr.Content = Application.Current.Resources["noneData"].ToString();
                    }
                    break;
                case DataType.Document:
                case DataType.System:
                    // Document and System also reject a selected variable whose DataContext equals
                    // the "None" resource text.
                    if (ucPropData.cboVariableName.Items == null || ucPropData.cboVariableName.Items.Count <= 0
                        || !ucPropData.cboVariableName.IsEnabled || ucPropData.cboVariableName.SelectedIndex < 0
                        || ((ComboBoxItem)ucPropData.cboVariableName.SelectedItem).DataContext.ToString() == Application.Current.Resources["None"].ToString())
                    {
                        shownDataEnabled = shownDataLengthIsRight = false;
                        ucPropData.lblErr.Content = Application.Current.Resources["noneData"].ToString();
                    }
                    break;
            }

            ucPropData.txtShownData.IsEnabled =shownDataEnabled;
            if (!shownDataLengthIsRight)
            {
                ucPropData.lblErr.Visibility = System.Windows.Visibility.Visible;


            }
            else
            {
                ucPropData.lblErr.Visibility = System.Windows.Visibility.Collapsed;
            }
            this.btnOK.IsEnabled = shownDataLengthIsRight;
            
        }


        public ItemPropertyDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Pages are created only when they apply, and the tab of any missing page is removed.
        /// Table cells get no general page, content that is not IItemData gets no data page, and
        /// the font tab is always removed.
        /// </summary>
        public ItemPropertyDialog(DesignerItem item)
            : this()
        {
            this.item = item;
            object content = item.Content;

            propGeneral = new UcPropGeneral();
            propGeneral.Item = item;
            if (!(item.Content is ObjectTableCell))
            {
                SetTabControl(tabGeneral, propGeneral);
            }
            else
            {
                tabCtrl.Items.Remove(tabGeneral);
            }

            if (content is IItemData)
            {
                propData = new UcPropData(this);
                propData.Item = content as IItemData;
                SetTabControl(tabData, propData);
            }
            else
            {
                tabCtrl.Items.Remove(tabData);
            }

            tabCtrl.Items.Remove(tabFont);

            if (content is IItemContent)
            {
                // CreatePropertyPage may return null; the check below then removes the
                // type-specific tab.
                propDefined = (content as IItemContent).CreatePropertyPage();
            }
            if (propDefined != null)
            {
                ItemTypeDesc desc = (item.Content as IItemContent).ItemTypeDesc;
                imgDefined.Source = MyApplication.LoadImage(desc.IconFile);
                tbDefined.Text = desc.TypeName;

                SetTabControl(tabDefined, propDefined);
            }
            else
            {
                tabCtrl.Items.Remove(tabDefined);
            }
        }

        /// <summary>
        /// The handler is called directly so that page visibility matches the selected tab even if
        /// LoadSelectedTab did not change the selection. The handler ignores its event argument, so
        /// null is accepted.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            LoadSelectedTab();

            tabCtrl_SelectionChanged(this, null);
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
         
            SaveSelectedTab();

        }

        /// <summary>
        /// The page starts hidden and is its own focus scope, so each page keeps its own focused
        /// element. Storing the page in the tab's Tag links the two; the selection, save and select
        /// methods all find pages through it.
        /// </summary>
        protected void SetTabControl(TabItem item, UserControl ctrl)
        {
            ctrl.HorizontalAlignment = HorizontalAlignment.Stretch;
            ctrl.VerticalAlignment = VerticalAlignment.Stretch;
            ctrl.Visibility = System.Windows.Visibility.Hidden;
            FocusManager.SetIsFocusScope(ctrl, true);

            item.Tag = ctrl;
            gridContainer.Children.Add(ctrl);
        }

        /// <summary>
        /// Shows and focuses the page of the selected tab and hides the others. Hidden rather than
        /// Collapsed keeps their layout space in the shared grid.
        /// </summary>
        private void tabCtrl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            foreach (TabItem tabItem in tabCtrl.Items)
            {
                Control ctrl = tabItem.Tag as Control;
                if (ctrl != null)
                {
                    if (tabItem.IsSelected)
                    {
                        ctrl.Visibility = Visibility.Visible;
                        ctrl.Focus();
                    }
                    else
                    {
                        ctrl.Visibility = Visibility.Hidden;
                    }
                }
            }
        }

        /// <summary>
        /// Marking the event handled cancels the focus move. A button therefore keeps keyboard
        /// focus instead of handing it to the window itself.
        /// </summary>
        protected override void OnPreviewLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            if (e.NewFocus == this)
            {
                if (e.OldFocus is System.Windows.Controls.Primitives.ButtonBase)
                {
                    e.Handled = true;
                    return;
                }
            }
            base.OnPreviewLostKeyboardFocus(e);
        }

        /// <summary>
        /// If nothing changed, the dialog closes with false. A failed check shows a message and
        /// returns, leaving the dialog open with nothing applied. Even after the pages apply their
        /// edits, the dialog closes with false if none of them reports a change type.
        /// </summary>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            if (ContentIsChanged)
            {
                Size? preferSize = null;
                UcPPChangeType changeType = UcPPChangeType.None;

                if (propDefined != null && propDefined is UcPropTable)
                {
                    UcPropTable table = propDefined as UcPropTable;
                    int rowcount = table.txtRowCount.GetInteger();
                    int colcount = table.txtColumnCount.GetInteger();
                    // Limits a table to 150 cells with at least one row and one column. For
                    // example, 10 × 15 = 150 passes, while 10 × 16 = 160 is rejected, and so are 0
                    // rows.
                    if (rowcount * colcount > 150 || rowcount<=0 || colcount<=0)
                    {
                        MessageBox.Show((string)Application.Current.Resources["tablerowcolerr"]);
                        return;
                    }
                }

                // Every check comes before any page applies its changes. The shown data is also
                // checked against an encoding type changed on the barcode page.
                if (propData != null && (propData.ContentIsChanged || (propDefined != null && propDefined.ContentIsChanged)))
                {

                    if (this.item != null && this.item.Content != null && this.item.Content is LabelEditor.Objects.Barcode1DEncoding)
                    {
                        string shownData = propData.txtShownData.Text;



                        // Relies on the type-specific page being UcPropBarcode1D whenever the
                        // content is a 1D barcode.
                        var encodeType = ((UcPropBarcode1D)propDefined).cboEncodeType.GetSelectedTag<CodeEncodingType>();     // 编码类型
                        string charPattern = @"^[0-9a-zA-Z\-\:\/\.\+\$]+$";


                        // Code128 accepts any 7-bit ASCII character. Code39 and Code93 accept
                        // letters, digits, space and + - * / % $ . characters. Every other
                        // encoding accepts letters, digits and - : / . + $ characters. Every
                        // pattern needs at least one character, so empty shown data fails.
                        switch (encodeType)
                        {
                            case CodeEncodingType.Code128:
                                charPattern = @"^^[\x00-\x7f]+$";
                                break;
                            case CodeEncodingType.Code39:
                            case CodeEncodingType.Code93:
                                charPattern = @"^[A-Za-z0-9\+\-*/\%\$\. ]+$";
                                break;
                            default:
                                charPattern = @"^[0-9a-zA-Z\-\:\/\.\+\$]+$";
                                break;
                        

                        }




                         bool   isValid = Regex.IsMatch(shownData, charPattern);
                        if (!isValid)
                        {
                            propData.lblErr.Content = Application.Current.Resources["inputDataIscharNumner"].ToString();
                            propData.lblErr.Visibility = System.Windows.Visibility.Visible;
                            return;
                        }
                       
                    }
                }

                if (propGeneral != null && propGeneral.ContentIsChanged)
                   
                {
                    // Pages apply in the order general, data, then type-specific. Each may set
                    // preferSize through the ref parameter, so a later page can overwrite an
                    // earlier one's size, and the change flags from all pages are OR-ed together.
                    changeType |= propGeneral.AcceptChanges(ref preferSize);
                }

                if (propData != null && propData.ContentIsChanged)
                {
                    changeType |= propData.AcceptChanges(ref preferSize);
                }

                if (propDefined != null && propDefined.ContentIsChanged)
                {
                    changeType |= propDefined.AcceptChanges(ref preferSize);
                }
                if (changeType != UcPPChangeType.None)
                {
                    this.PreferSize = preferSize;
                    this.ChangeType = changeType;
                    this.EndDialog(true);
                }
                else
                {
                    this.EndDialog(false);
                }
            }
            else
            {
                this.EndDialog(false);
            }
        }

        /// <summary>
        /// Static, so it is shared by every instance for the life of the process. It maps a content
        /// type to the type of the page last shown for it.
        /// </summary>
        protected static Dictionary<Type, Type> s_LastSelectedTab = new Dictionary<Type, Type>();

        /// <summary>
        /// First tries the remembered page for this content type, then the data page, then the
        /// type-specific page. If none of these is found, the tab control's own default selection
        /// stays.
        /// </summary>
        protected void LoadSelectedTab()
        {
            if (item == null)
                return;
            
            Type contentType = item.Content.GetType();
            if (s_LastSelectedTab.ContainsKey(contentType))
            {
                if (SelectTab(s_LastSelectedTab[contentType]))
                    return;
            }
            if (propData != null)
            {
                if (SelectTab(propData.GetType()))
                    return;
            }
            if (propDefined != null)
            {
                SelectTab(propDefined.GetType());
            }
        }

        /// <summary>
        /// Runs on closing whether the dialog was confirmed or cancelled, and records the page type
        /// of the selected tab under the item's content type.
        /// </summary>
        protected void SaveSelectedTab()
        {
            if (item == null)
            {
                return;
            }
            var tab = tabCtrl.SelectedItem as TabItem;
            Type tabContentType = tab.Tag.GetType();

            s_LastSelectedTab[item.Content.GetType()] = tabContentType;

        }

        /// <summary>
        /// Selects the first tab whose page is exactly the given type and reports whether one was
        /// found.
        /// </summary>
        protected bool SelectTab(Type contentType)
        {
            foreach (TabItem tabitem in tabCtrl.Items)
            {
                if (tabitem.Tag.GetType().Equals(contentType))
                {
                    tabitem.IsSelected = true;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Only the type-specific page is told to revert; the general and data pages get no call
        /// here.
        /// </summary>
        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            if (propDefined != null)
            {
                propDefined.CancelChanges();
            }
        }
    }
}
