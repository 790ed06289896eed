/*
 * Hands out printer drivers for one PrintType. A chain of `is` tests on the type's runtime type
 * picks the driver class, and one driver is kept per family (dc, T3200, T3210, T6000AC), so
 * repeated calls reuse it. GetAsbPtPrint returns that cached driver after applying margins, window
 * and paper type, while GetDoPrintImg returns it after attaching the items to print and refreshing
 * VPath. CloneAsbPtPrint instead returns a new driver built by a separate factory, so several jobs
 * can hold separate drivers.
 */
using System;
using System.Collections.Generic;


namespace LabelEditor.BLL
{
    public class PrintFactory
    {
        private PrintType _Type;

        /// <summary>
        /// The cached driver for every PtDcBase type; its model-specific subclass is chosen when it
        /// is first created.
        /// </summary>
        private PTBaseDCPrint ptdc;

        private T3200Print t3200;

        private T3210Print t3210;

        private T6000ACPrint t6000ac;
        public System.Windows.Window ParentWindow;

        /// <summary>
        /// The left and top print margins; GetAsbPtPrint copies them to the driver's spacew and
        /// spaceh.
        /// </summary>
        private int _PrintLeftDistance;
        private int _PrintTopDistance;
        public PrintFactory(PrintType Type)
        {
            this._Type = Type;
        }

        /// <summary>
        /// The new driver shares the given list by reference. The items are attached after the
        /// driver is built without any.
        /// </summary>
        public AsbPtPrint CloneAsbPtPrint(List<PrintItemCache> _itemCaches)
        {
            AsbPtPrint clone = GetAsbPtPrint(true);
            clone.itemCaches = _itemCaches;
            return clone;
        }

        private PaperGapType _PaperType = PaperGapType.Gap;

        public int PrintLeftDistance
        {
            get { return _PrintLeftDistance; }
            set { _PrintLeftDistance = value; }
        }

        public int PrintTopDistance
        {
            get { return _PrintTopDistance; }
            set { _PrintTopDistance = value; }
        }

        public PaperGapType PaperType
        {
            get { return _PaperType; }
            set { _PaperType = value; }
        }

        /// <summary>
        /// Wraps a single item in a new list and clones as above.
        /// </summary>
        public AsbPtPrint CloneAsbPtPrint(PrintItemCache Image)
        {
            List<PrintItemCache> _itemCaches = new List<PrintItemCache> { Image };

            return CloneAsbPtPrint(_itemCaches);
        }

        /// <summary>
        /// Margins (and the dc paper type) are reapplied on every call, so later changes reach a
        /// cached driver. A clone is built by a factory of its own and never replaces the cached
        /// driver. Returns null for any other PrintType.
        /// </summary>
        public AsbPtPrint GetAsbPtPrint(bool isClone = false)
        {
            // Copies margins, paper type and parent window into a new factory, whose empty cache
            // forces a new driver.
            if (isClone)
            {
                return new PrintFactory(_Type) { PrintLeftDistance = this.PrintLeftDistance, PrintTopDistance = this.PrintTopDistance,
                    PaperType = this.PaperType, ParentWindow = this.ParentWindow }.GetAsbPtPrint();
            }

            // The first matching test wins, so the order of the branches decides the driver for a
            // type that passes more than one of them. The model checks inside the dc branch work
            // the same way.
            if (_Type is PtDcBase)
            {
                if (ptdc == null)
                {
                    if (_Type is PT50DC)
                    {
                        // The empty image path leaves the new driver without items.
                        ptdc = new PT50DCPrint("",_Type);
                    }
                    else if (_Type is PT66DC)
                    {
                        ptdc = new PT66DCPrint("", _Type);
                    }
                    else if (_Type is C51DC)
                    {
                        ptdc = new C51DCPrint("", _Type);
                    }
                    else if (_Type is C56DC)
                    {
                        ptdc = new C56DCPrint("",_Type);
                    }
                    else if (_Type is PT55DC)
                    {
                        ptdc = new PT55DCPrint("",_Type);
                    }
                    else if (_Type is PT51DC)
                    {
                        ptdc = new PT51DCPrint("",_Type);
                    }
                    else if (_Type is PT80DC)
                    {
                        ptdc = new PT80DCPrint("",_Type);
                    }
                    else if (_Type is PT82DC)
                    {
                        ptdc = new PT82DCPrint("",_Type);
                    }
                    else if (_Type is PT112DC)
                    {
                        ptdc = new PT112DCPrint("", _Type);
                    }
                    else if (_Type is PT3100P_1)
                    {
                        ptdc = new PT3100PPrint("", _Type);
                    }else
                    {
                        // dc types not matched above get the generic dc driver.
                        ptdc = new PTBaseDCPrint("", _Type);
                    }
                }

                // Margins and window are pushed on every call, even to a cached driver.
                ptdc.spaceh = this.PrintTopDistance;
                ptdc.spacew = this.PrintLeftDistance;                 
                ptdc.PrintPaperType = this.PaperType;
                ptdc.ParentWindow = this.ParentWindow;
                return ptdc;
            }
            else if (_Type is T3200)
            {
                if (t3200 == null)
                {
                    t3200 = new T3200Print("" ,_Type);
                }
                t3200.spaceh = this.PrintTopDistance;
                t3200.spacew = this.PrintLeftDistance;
                t3200.ParentWindow = this.ParentWindow;
                return t3200;
            }
            else if (_Type is T3210)
            {
                if (t3210 == null)
                {
                    t3210 = new T3210Print("", _Type);
                }
                t3210.spaceh = this.PrintTopDistance;
                t3210.spacew = this.PrintLeftDistance;
                t3210.ParentWindow = this.ParentWindow;
                return t3210;
            }
            else if (_Type is T6000AC)
            {
                if (t6000ac == null)
                {
                    t6000ac = new T6000ACPrint("",_Type);
                }
                t6000ac.spaceh = this.PrintTopDistance;
                t6000ac.spacew = this.PrintLeftDistance;
                t6000ac.ParentWindow = this.ParentWindow;
                return t6000ac;
            }

            return null;
        }

        public AsbPtPrint GetDoPrintImg(PrintItemCache image)
        {
            List<PrintItemCache> List = new List<PrintItemCache> { image };
            return GetDoPrintImg(List);
        }

        /// <summary>
        /// The items replace the driver's list by reference, and VPath is reread from the
        /// PrintType, so a reused driver prints to the type's current vPath.
        /// </summary>
        public AsbPtPrint GetDoPrintImg(List<PrintItemCache> images)
        {
            if (_Type is PtDcBase)
            {
                // A first-time dc driver here is the model-specific one GetAsbPtPrint chooses.
                if (ptdc == null)
                {
                    // GetAsbPtPrint stores the new driver in ptdc, so ptdc is no longer null at
                    // the return below.
                    GetAsbPtPrint().itemCaches = images;
                }
                else
                {
                    ptdc.itemCaches = images;
                    ptdc.VPath = _Type.vPath;
                }
                return ptdc;
            }
            else if (_Type is T3200)
            {
                if (t3200 == null)
                {
                    // A first-time T3200 driver takes the list and VPath from its constructor. Its
                    // margins and ParentWindow stay at their defaults until GetAsbPtPrint is
                    // called, and the T3210 and T6000AC branches work the same way.
                    t3200 = new T3200Print(images ,_Type);
                }
                else
                {
                    t3200.itemCaches = images;
                    t3200.VPath = _Type.vPath;
                }
                return t3200;
            }
            else if (_Type is T3210)
            {
                if (t3210 == null)
                {
                    t3210 = new T3210Print(images , _Type);
                }
                else
                {
                    t3210.itemCaches = images;
                    t3210.VPath = _Type.vPath;
                }
                return t3210;
            }
            else if (_Type is T6000AC)
            {
                if (t6000ac == null)
                {
                    t6000ac = new T6000ACPrint(images , _Type);
                }
                else
                {
                    t6000ac.itemCaches = images;
                    t6000ac.VPath = _Type.vPath;
                }
                return t6000ac;
            }

            // Returns null for any type outside the four families, as GetAsbPtPrint does.
            return null;
        }
    }
}
