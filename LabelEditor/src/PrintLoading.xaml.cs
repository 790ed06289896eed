/*
 * Shows a progress window for a print job whose labels other threads update through
 * Dispatcher.Invoke, and which they can close. The cancel button sets isStop and starts a
 * background thread that polls isPrint every 200 ms: while printing continues it shows a waiting
 * text, and once printing stops it closes the window. Closing the window aborts both the
 * registered print thread and that polling thread. On load the window moves down past other open
 * progress windows that share its position.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace LabelEditor
{
    /// <summary>
    /// PrintLoading.xaml 的交互逻辑
    /// </summary>
    public partial class PrintLoading : Window
    {
        /// <summary>
        /// Assigned from outside and aborted when this window closes.
        /// </summary>
        public Thread thisPrintThread;

        Thread thread;


        /// <summary>
        /// Polled by the cancel thread, which keeps the window open while this is true.
        /// </summary>
        public bool isPrint;
        public int step;
        public bool isStop;
        public PrintLoading()
        {
            stepNumTxt = "";
            InitializeComponent();
        }

        public string stepNumTxt = "";
        /// <summary>
        /// 修改打印条数 执行次数
        /// </summary>
        /// <param name="num">总数</param>
        public void StepNum(string txt, int num)
        {
            // Stored so the one-argument overload can reformat new text with the same count.
            this.step = num;
            // stepNumTxt caches the formatted text so RestoreStepText can later restore it after ShowText
            // overwrites the label.
            stepNumTxt = string.Format(txt, step);

            // For example, txt "Remaining {0}" with num 3 shows "Remaining 3".
            textb.Dispatcher.Invoke(new Action(() => { textb.Text = string.Format(txt, step); }));//更新UI线程
        }

        /// <summary>
        /// Shows a remaining count, or a text whose {0} is the current step.
        /// </summary>
        public void StepNum(string txt)
        {
            // Reuses the last stored step, which is 0 if the two-argument overload was never
            // called.
            StepNum(txt, step);
        }

        public void ShowText(string txt)
        {
            // This writes without Dispatcher.Invoke, so it must be called from the window's own
            // thread.
            textb.Text = txt;
        }

        public void RestoreStepText()
        {
            // Nothing is restored until StepNum or SetNumColorAndTitle has stored a text.
            if(stepNumTxt != "")
            {
                textb.Dispatcher.Invoke(new Action(() => { textb.Text = stepNumTxt; }));//更新UI线程
            }
        }

        public void SetTitle(string txt)
        {

            textb.Dispatcher.Invoke(new Action(() => { textb1.Text = txt; }));//更新UI线程
        }

        public void SetNumColorAndTitle(string txt, System.Windows.Media.Brush fontColor)
        {
            // Stored so that RestoreStepText brings back this text. The new foreground color stays
            // after a restore.
            stepNumTxt = txt;
            textb.Dispatcher.Invoke(new Action(() => { textb.Text = txt; textb.Foreground = fontColor; }));//更新UI线程
        }

        /// <summary>
        /// 关闭加载进度窗口
        /// </summary>
        public void CloseLoading()
        {
            this.Dispatcher.Invoke(new Action(() => { this.Close(); }));//更新UI线程
        }

        private void CancalBt_Click(object sender, RoutedEventArgs e)
        {
            // Set before the thread check, so every click sets the flag.
            isStop = true;
            // A second click before the button is disabled starts no second wait loop.
            if (thread != null)
                return;
            thread = new Thread(new ThreadStart(() =>
            {
                bool b = true;
                // The loop has no exit of its own. After it closes the window, Window_Closed
                // aborts this thread.
                while (b)
                {
                    if (isPrint)
                    {
                        // Shows the waiting text and disables the button so further cancel clicks
                        // cannot happen.
                        this.Dispatcher.Invoke(new Action(() => { cancalBt.Content = Application.Current.Resources["waitCanlePrint"] + "..."; cancalBt.IsEnabled = false; }));
                        b = true;
                    }
                    else
                    {
                        this.Dispatcher.Invoke(new Action(() => { this.Close(); }));
                    }

                    Thread.Sleep(200);
                }

            }));
            thread.IsBackground = true;
            thread.Start();
            
        }

        public void thisPrintThreadClose()
        {
            // Thread.Abort ends the print thread when the window goes away.
            if (thisPrintThread != null)
            { thisPrintThread.Abort(); }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            thisPrintThreadClose();
            if (thread != null)
            { thread.Abort(); }
        }


        private void TitleBar_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
                this.DragMove();
        }

        int clickCount = 0;
        private void TitleBar_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            clickCount++;
            // Each click starts its own one-shot 300 ms timer that resets clickCount to zero.
            DispatcherTimer timer = new DispatcherTimer();
            timer.Interval = new TimeSpan(0, 0, 0, 0, 300);
            timer.Tick += (s, e1) => { timer.IsEnabled = false; clickCount = 0; };
            timer.IsEnabled = true;



        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            List<PrintLoading> loadingWindows = new List<PrintLoading>();
            foreach (System.Windows.Window window in Application.Current.Windows)
            {
                if (window is PrintLoading)
                {
                    loadingWindows.Add((PrintLoading)window);
                }
            }

            foreach (PrintLoading item in loadingWindows)
            {
                if (this != item)
                {
                    // For example, two windows both at Top 100 with Height 150 put this one at Top
                    // 250. Each match in the loop adds another height.
                    if (this.Top == item.Top || this.Left == item.Left)
                    {
                        this.Top = this.Top + item.Height;
                    }
                }
            }
        }

        private delegate void SetTextCallback(string text);
    }

}
