/*
 * Runs queued print jobs one after another on background threads. AddTask runs a job's begin step
 * and stores the job by id in a dictionary shared with a PrintController. DoPtPrintTasks starts
 * one drain thread that takes a job, runs its PrintImageBody on a thread of its own and waits for
 * it, then removes and disposes the job. During each job a second thread runs the controller's
 * PVHanleCmdTask, and access to the dictionary and to StartThread goes through locker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace LabelEditor.BLL
{
    public class PrintTask : IPrintTask
    {
        private PrintController printController;
        public PrintTask()
        {
            // Reading PrintTasks here creates the dictionary, so the controller works on the same
            // instance that this class fills and empties.
            printController = new PrintController(this.PrintTasks);
        }
        private Dictionary<string, AsbPtPrint> printTasks;
        public bool IsStart
        {
            get
            {
                return true;
            }
        }

        public bool IsEnd(string currentTaskId)
        {
            return true;
        }

        //任务队列
        public Dictionary<string, AsbPtPrint> PrintTasks
        {
            get
            {
                if (printTasks == null)
                {
                    printTasks = new Dictionary<string, AsbPtPrint>();
                }
                return printTasks;
            }
        }

        private Thread StartThread;
        private Thread PVThread;
        private bool _IsStart = true;
        public void IsSetBackGo()
        {
        }
        /// <summary>
        /// Returns false only when creating or starting the drain thread throws. AddTask does not
        /// call this, so queued jobs wait until it is called.
        /// </summary>
        public bool DoPtPrintTasks()
        {
            // Cleared first so that the drain loop starts a handler thread for the job it takes
            // next.
            printController.isfinishTasks = false;
            // Starts a new drain thread only if none is running; a call made while draining just
            // adds to the existing run. The drain thread clears StartThread under the same lock
            // when it ends, so a job added as it ends is not left behind.
            lock (locker)
            if (StartThread == null || ((StartThread != null && !StartThread.IsAlive)))
            {
                try
                {
                    StartThread = new Thread(doThisTasks);
                    StartThread.Name = "StartThreadThread";
                    StartThread.IsBackground = true;
                    StartThread.Start();
                }
                catch (Exception ex)
                {
                    return false;
                }
            }

            return true;
        }
        private object locker = new object();
        private void doThisTasks()
        {
            string oldTaskId = "";
            int i = 0;
            while (PrintTasks.Count > 0)
            {
                bool isFi = false;
                string currentTaskId = "";
                // Each pass re-reads the keys under the lock and, with oldTaskId left empty and i
                // at 0, takes the first key; the finished job is removed before the next pass, so
                // that key is the next queued job.
                while (true)
                {
                    lock (locker)
                    {
                        List<string> keys = new List<string>(PrintTasks.Keys);
                        if (keys.Count - 1 < i)
                        {
                            isFi = true;
                            break;
                        }
                        if (oldTaskId != keys[i])
                        {
                            currentTaskId = keys[i];
                            break;
                        }
                        i++;
                        oldTaskId = keys[i];
                    }
                }

                if (isFi || currentTaskId == "")
                {
                    break;
                }

                AsbPtPrint task = null;
                lock (locker) PrintTasks.TryGetValue(currentTaskId, out task);
                if (task != null)
                {
                    if (PVThread == null || ((PVThread != null && !PVThread.IsAlive)))
                    {
                        if (!printController.isfinishTasks)
                        {
                            PVThread = new Thread(() =>
                            {
                                printController.PVHanleCmdTask();
                            });
                            PVThread.Name = "PVThreadThread";
                            PVThread.IsBackground = true;
                            PVThread.Start();

                        }
                    }
                    Thread pThread = new Thread(() =>
                    {
                        IsSetBackGo();
                        // Its progress window closes with the job, so a job left unprinted (a page
                        // not made, a send refused) is told here.
                        if (!task.PrintImageBody(this))
                            Application.Current.Dispatcher.BeginInvoke(new Action(() => MessageBox.Show((string)Application.Current.Resources["PrintError"])));
                        // The lambda captures this same variable, so the drain thread's task is
                        // cleared too; removal below goes by id, not by this reference.
                        task = null;
                    });
                    pThread.Name = "PrintImageBodyThread";
                    pThread.IsBackground = true;
                    // Stored on the job's progress window before the thread starts, so that window
                    // holds the thread running the body.
                    task.ptliading.thisPrintThread = pThread;
                    pThread.Start();

                    // The drain thread blocks until the body returns, so jobs print strictly one
                    // at a time and a job is removed only after it has run.
                    pThread.Join();
                    RemoveTask(currentTaskId);

                    // After each job, the handler thread is aborted if still alive and recreated
                    // for the next one, also when it finished before that job was queued.
                    if (PVThread != null && PVThread.IsAlive)
                    {
                        PVThread.Abort();
                    }
                    printController.isfinishTasks = false;
                    if (pThread != null && pThread.IsAlive)
                    {
                        pThread.Abort();
                    }
                }
            }
            // A job added after the loop found the queue empty starts the next drain thread.
            lock (locker)
            {
                StartThread = null;
                if (PrintTasks.Count > 0) DoPtPrintTasks();
            }
        }
        /// <summary>
        /// 添加任务队列
        /// </summary>
        /// <param name="TaskId"></param>
        /// <param name="ptPrint"></param>
        public bool AddTask(string TaskId, AsbPtPrint ptPrint)
        {
            // The begin step runs on the caller's thread before anything is queued. A job whose
            // begin step fails is not queued, and an id already present makes Add throw after the
            // begin step has run.
            bool isOk = ptPrint.PrintImageBegin();
            if (isOk)
            {
                lock (locker) PrintTasks.Add(TaskId, ptPrint);
                IsSetBackGo();
            }
            return isOk;
        }

        /// <summary>
        /// 移除任务队列
        /// </summary>
        public bool RemoveTask(string TaskId)
        {
            AsbPtPrint task;
            lock (locker) task = PrintTasks[TaskId];
            if (task.itemCaches != null)
            {
                foreach (var item in task.itemCaches)
                {
                    item.printItemCasheStatus = PrintItemCasheStatus.GiveUp;
                }
            }

            // The entry leaves the dictionary inside the using block, so the job is disposed only
            // once it can no longer be fetched by id.
            using (task)
            {
                lock (locker)
                {
                    PrintTasks[TaskId] = null;
                    PrintTasks.Remove(TaskId);
                }
                IsSetBackGo();
            }
            return true;
        }
    }
}
