/*
 * Feeds print items to their drivers in turn while keeping PV, a running total of the sizes of
 * items whose commands have been prepared. PVHanleCmdTask walks each driver's items and waits
 * while adding the next one would push PV past that driver's MaxSpace. It then prepares the item
 * and adds its size. RemovePVCache takes sizes off again, and the lock lets other threads do that
 * safely.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Threading;

namespace LabelEditor.BLL
{
    public class PrintController
    {
        /// <summary>
        /// Shared with the caller by reference.
        /// </summary>
        private Dictionary<string, AsbPtPrint> _PrintTasks;

        private int _PV;

        // Render threads release space while the controller thread adds it.
        private readonly object _PVLock = new object();

        /// <summary>
        /// Set to true once a pass finishes or there are no tasks; after that, PVHanleCmdTask
        /// returns at once.
        /// </summary>
        public bool isfinishTasks = false;

        public PrintController(Dictionary<string, AsbPtPrint> PrintTasks)
        {
            _PrintTasks = PrintTasks;
        }

        public int PV
        {
            get { return _PV; }
        }

        /// <summary>
        /// The total is clamped at zero, so PV 50 minus an item of size 80 gives 0.
        /// </summary>
        public bool RemovePVCache(PrintItemCache cache)
        {
            lock (_PVLock)
            {
                this._PV = _PV - cache.FileSize;
                this._PV = this._PV <= 0 ? 0 : this._PV;
            }
            return true;
        }

        public bool AddPVCache(PrintItemCache cache)
        {

            lock (_PVLock)
            {
                this._PV = _PV + cache.FileSize;
                this._PV = this._PV <= 0 ? 0 : this._PV;
            }
            return true;
        }

        public void PVHanleCmdTask()
        {
            if (isfinishTasks) return;

            if (_PrintTasks == null || _PrintTasks.Count <= 0)
            {
                isfinishTasks = true;
                return;
            }
            // The keys are copied first, so the loop walks a fixed snapshot in key order.
            List<string> taskKeys = new List<string>(this._PrintTasks.Keys);
            int i = 0;
            int count = taskKeys.Count;
            do
            {
                string keyN = taskKeys[i++];
                if (_PrintTasks[keyN] == null) continue;

                AsbPtPrint ptPrint = _PrintTasks[keyN];

                // A finished task is skipped; the later tasks are still rendered.
                if (ptPrint.PVHanleCmdTaskFinish) continue;

                List<PrintItemCache> caches = ptPrint.itemCaches;

                PrintItemCache cacheItem = null;

                int idx = 0;

                do
                {
                    cacheItem = null;

                    if (caches == null || caches.Count <= 0 || caches.Count - 1 < idx)
                    {
                        ptPrint.PVHanleCmdTaskFinish = true;
                        break;
                    }

                    cacheItem = caches[idx++];

                    if (cacheItem == null) continue;

                    // Items at or past Initialised have already been handled and are skipped.
                    if (cacheItem.printItemCasheStatus >= PrintItemCasheStatus.Initialised)
                    {
                        continue;
                    }

                    double casheSize = cacheItem.FileSize;

                    // Waits in 200 ms steps until released space lets the item fit. With MaxSpace
                    // 133120, PV 130000 and a size of 5000, it waits until PV drops to 128120 or
                    // less. An item too large on its own goes ahead once PV reaches 0.
                    if (this._PV + casheSize > ptPrint.MaxSpace)
                    {
                        while (this._PV + casheSize > ptPrint.MaxSpace)
                        {
                            if (this._PV <= 0) break;

                            Thread.Sleep(200);
                        }
                    }

                    // The size is counted and the controller attached only if SetPrintCmd reports
                    // success.
                    if (cacheItem.SetPrintCmd())
                    {
                        this.AddPVCache(cacheItem);

                        cacheItem.printController = this;
                    }

                } while (true);

            } while (count > i);

            this.isfinishTasks = true;
            return;
        }
    }
}
