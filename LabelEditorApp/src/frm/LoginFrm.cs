/*
 * A login window that is owned by the main window and is reused by hiding it instead of closing
 * it. The click handler sends the trimmed user name and the password to ApiLink.userLogin and
 * wraps the reply in ApiDictionary. If the reply carries a non-empty session, it stores the
 * session, user name and time in ApiHelp's static fields, tells the owning MainWindow that login
 * succeeded and hides itself. InitialiseFrmForShow should run before each showing so that an
 * earlier password is not left in the box.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Runtime.InteropServices;
using CommonLibrary.ApiBLL;
using CommonLibrary.Comm;

namespace LabelEditorApp.frm
{
    /// <summary>
    /// LoginFrm.xaml 的互動邏輯
    /// </summary>
    public partial class LoginFrm : Window , ISubMainWindowFrm
    {
        Window _parentFrm;
        public LoginFrm(Window parentFrm)
        {
            InitializeComponent();
            //設定上層母畫面
            this.Owner = parentFrm;
            _parentFrm = parentFrm;
        }

        /// <summary>
        /// Clears only the password box, so the user name typed last time is still there when the
        /// window is shown again.
        /// </summary>
        public void InitialiseFrmForShow()
        {
            this.pwdt.Password = "";
        }

        private void TabControl1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged bubbles, so selectors nested inside the tabs raise it here too; the
            // Source check limits the handling to a TabControl itself.
            if (e.Source is TabControl)
            {
                // WPF's default TabIndex is int.MaxValue, so -1 moves the focused text or password
                // box ahead of the other controls in tab order.
                if (Keyboard.FocusedElement is TextBox)
                {
                    (Keyboard.FocusedElement as TextBox).TabIndex = -1;
                }
                else if (Keyboard.FocusedElement is PasswordBox)
                {
                    (Keyboard.FocusedElement as PasswordBox).TabIndex = -1;
                }
            }
        }

        private void loginbt_Click(object sender, RoutedEventArgs e)
        {
            string user = this.usdt.Text.Trim();
            string pwd;
            // The BSTR is an unmanaged copy of the secure password; the finally block zeroes and
            // frees it even if reading it into a string throws.
            IntPtr bstr = Marshal.SecureStringToBSTR(this.pwdt.SecurePassword);
            try
            {
                pwd = Marshal.PtrToStringBSTR(bstr);
            }
            finally
            {
                Marshal.ZeroFreeBSTR(bstr);
            }
            var r = new ApiDictionary(ApiLink.userLogin(user, pwd));
            string desc = "";
            // A false code means the server refused the login; the message is shown and the
            // entered password is kept.
            if (!r.GetCode(ref desc))
            {
                MessageBox.Show("没有登录成功，请检查用户名密码是否正确#v#");
                return;
            }

            // A missing key gives "", so a successful code that lacks a session still ends in the
            // failure branch below.
            string session = r.GetDataValue<string>("session", "");
            string username = r.GetDataValue<string>("user_name", "");
            if (session != "")
            {
                ApiHelp.MyLoginSession = session;
                ApiHelp.MyLoginName = username;
                ApiHelp.MyLoginTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                
                ((MainWindow)this.Owner).functionPanel_SelectionChanged_Fun(LabelEditor.Objects.EnumFunctionItem.LoginSuccess);
                this.Hide();
            }
            else
            {
                MessageBox.Show("没有登录成功，请检查用户名密码是否正确#v#");
                this.pwdt.Password = "";
            }
        }
    }
}
