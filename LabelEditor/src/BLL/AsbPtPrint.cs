/*
 * Serves as the abstract base for a label-printer driver. It holds the print settings (mirror,
 * reverse, density, speed, margins, paper gap type, copies and head width), the list of
 * PrintItemCache items to print, and the device path VPath copied from the PrintType. Subclasses
 * turn bitmaps, image files or a canvas into printer command bytes, and the base sends those bytes
 * and reads short replies through the native PrintInterface calls on VPath. PrintController sets
 * PVHanleCmdTaskFinish once every item of a driver has been handed out, and PrintTaskFactory runs
 * and removes the driver as a task. Dispose cleans each item's cache, deletes the cache folder and
 * closes the loading window.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
namespace LabelEditor.BLL
{
    using System.Windows; using System.Windows.Media;using System.Windows.Controls;
    using System.Windows.Media.Imaging;

    public abstract class AsbPtPrint : IDisposable
    {
        /// <summary>
        /// The loading window most recently opened by ShowPrintLoadFrm; Dispose closes it through
        /// the ptliading property.
        /// </summary>
        private PrintLoading _ptliading;

        public PrintLoading ptliading
        {
            get { return _ptliading; }
        }

        /// <summary>
        /// 是否镜像打印
        /// </summary>
        public bool Mirror = false;
        

        /// <summary>
        /// 是否反相打印
        /// </summary>
        public bool Reverse = false;

        public System.Windows.Window ParentWindow;

        private string _TaskId = "";

        /// <summary>
        /// Defaults to Gap; PrintFactory overwrites it on dc drivers with its own PaperType each
        /// time it hands one out.
        /// </summary>
        protected PaperGapType printPaperType = PaperGapType.Gap;

        public PaperGapType PrintPaperType
        {

            get { return printPaperType; }
            set { printPaperType = value; }
        }

        public string TaskId
        {
            get { return _TaskId; }
            set { _TaskId = value; }
        }

        private string _vpath;

        public List<PrintItemCache> itemCaches;

        public abstract bool DoPrintImage();
        public abstract bool DoAsynPrintImage();

        private bool _PVHanleCmdTaskFinish = false;

        /// <summary>
        /// Hands this driver to PrintTaskFactory.RemovePrintTask and returns true without checking
        /// anything.
        /// </summary>
        public bool CloseTask() {
            PrintTaskFactory.RemovePrintTask(this);
            return true;
        }
        protected PrintType _type;


        public int CutCacheHeightpx
        {
            get { return cutCacheHeightpx; } 
            set { cutCacheHeightpx = value; }
        }

        /// <summary>
        /// Creates a fresh PrintLoading owned by ParentWindow and shows it non-modally, so the call
        /// returns at once while printing goes on. The new window replaces the stored reference.
        /// </summary>
        protected PrintLoading ShowPrintLoadFrm() {
            if (_ptliading != null)
            {
                _ptliading = null;
            }
            _ptliading = new PrintLoading();
            _ptliading.Owner = this.ParentWindow;
            _ptliading.Show();
            return _ptliading;
        }


        /// <summary>
        /// Stays -1 until a caller sets CutCacheHeightpx.
        /// </summary>
        private int cutCacheHeightpx = -1;



        public int Copies = 1;

        /// <summary>
        /// 打印份数
        /// </summary>
        public int GetCopipsN
        {
            // For the CPCL command mode the count is forced to 1 and Copies is ignored. Every
            // other mode returns Copies as is, so Copies = 3 gives 3. This reads _type, which only
            // the constructors set, and only from a non-null PrintType.
            get {
                if (_type.PrintCmdMode == PrintCmdModeEnum.CPCL)
                {
                    return 1;
                }
                return Copies;
            }
        }


        public byte _Density = 3;
        public virtual byte Density
        {
            get
            {
                return _Density;
            }
            set
            {
                _Density = value;
            }
        }

        public bool PVHanleCmdTaskFinish
        {
            get { return _PVHanleCmdTaskFinish; }
            set { _PVHanleCmdTaskFinish = value; }
        }

        /// <summary>
        /// 打印机vid
        /// </summary>
        public string VPath
        {
            get { return _vpath; }
            set { _vpath = value; }
        }



        /// <summary>
        /// PrintController compares this limit against its running PV total plus the next item's
        /// FileSize before it prepares that item. The default sums to 133120, and subclasses may
        /// override it.
        /// </summary>
        public virtual int MaxSpace
        { get { return 131072 + 2048; } }

        public byte LabelType = 1;

        public byte Speed = 3;

        /// <summary>
        /// The default head width is 384; PrintMaxWidth lets a caller change it.
        /// </summary>
        protected int _PrintMaxWidth = 384;
        /// <summary>
        /// 打印头宽度。
        /// </summary>
        public int PrintMaxWidth
        {
            get { return _PrintMaxWidth; }
            set { _PrintMaxWidth = value; }
        }


        private double _spacew;

        private double _spaceh;

        public double spacew
        {
            get
            {
                return _spacew; }
            set { _spacew = value; }
        }


        public double spaceh
        {
            get {
                return _spaceh; }
            set { _spaceh = value; }
        }
        public abstract bool PrintImageBegin();
        public abstract bool PrintImageBody(IPrintTask task = null);

        /// <summary>
        /// 将打印BitmapSource转换成 cmd 命令
        /// </summary>
        /// <param name="Image">打印BitmapSource图像</param>
        /// <returns>打印机指令</returns>
        public abstract byte[] GetPrintImageCmd(BitmapSource Image);
        public abstract byte[] GetPrintImageCmd(string imagePath);


        public abstract byte[] GetPrintImageCmd(string[] imagePaths);


        public abstract BitmapSource CroppedBitmap(LablePropertyCache labelProperty, Canvas canvas);



        public abstract string[] CreateBitmapFiles(LablePropertyCache labelProperty, Canvas canvas, RotateTransform rotate = null);

        /// <summary>
        /// A null type leaves VPath and _type unset. An empty imagePath leaves itemCaches null; any
        /// other path becomes the first item, as a PrintItemCache built from it. PrintFactory
        /// passes an empty path, so its drivers start without items.
        /// </summary>
        public AsbPtPrint(string imagePath , PrintType type) {
            if (type != null)
            {
                this.VPath = type.vPath;
                this._type = type;
            }
            if (imagePath != string.Empty)
            {
                PrintItemCache item = new PrintItemCache(imagePath, this);
                if (item != null)
                {
                    if (itemCaches == null)
                    {
                        itemCaches = new List<PrintItemCache>();
                    }
                    itemCaches.Add(item);
                }
            }            
        }

        public AsbPtPrint(PrintItemCache image, PrintType type)
        {
            if (type != null)
            {
                this.VPath = type.vPath;
                this._type = type;
            }
            if (itemCaches == null)
            {
                itemCaches = new List<PrintItemCache>();
            }
            // Creates the list only if it is still null, then adds image even when image is null.
            itemCaches.Add(image);
        }

        public AsbPtPrint(List<PrintItemCache> _itemCaches, PrintType type) {
            if (type != null)
            {
                this.VPath = type.vPath;
                this._type = type;
            }
            // Keeps the caller's list by reference, so this driver sees any items the caller adds
            // or removes later.
            itemCaches = _itemCaches;
        }     
        /// <summary>
        /// A public object for callers to lock on; nothing in this class locks it.
        /// </summary>
        public object synObj = new object();

        public string CurrentPrintCacheId { get; set; }

        /// <summary>
        /// The result comes from PrintTaskFactory.DoPrint, which takes this whole driver as the
        /// task.
        /// </summary>
        public bool DoAsynTaskPrintImage()
        {

            return PrintTaskFactory.DoPrint(this);
        }

        /// <summary>
        /// 打印机指令
        /// </summary>
        /// <param name="cmd">打印指令</param>
        /// <param name="isFinish">是否为最后一包指令</param>
        /// <param name="sleep">等待时间</param>
        /// <returns>是否打印成功。</returns>
        public bool DoPrint(byte[] cmd , bool isFinish = false, int sleep = 0)
        {

            Console.WriteLine("开始发送数据==========================================================" + DateTime.Now.ToString() + cmd);
            // Sends the whole buffer to VPath in one native write; the length is the array length
            // cast to uint.
            bool sent = PrintInterface.Send_Print_write_Cmd(cmd, this.VPath, (uint)cmd.Length);

            // The pause runs only after the last packet. With the default sleep of 0 the call
            // returns at once.
            if (isFinish)
            {
                System.Threading.Thread.Sleep(sleep);
            }
            return sent;
        }

        /// <summary>
        /// Does the same native write as DoPrint, but to a path the caller gives, so no driver
        /// instance is needed.
        /// </summary>
        public static bool DoCmdPrint(byte[] cmd, string vtPath)
        {
            return PrintInterface.Send_Print_write_Cmd(cmd, vtPath, (uint)cmd.Length);
        }

        public string ReadAsynCmdPrint(byte[] cmd)
        {
            string readstr = "";
            try
            {
                // Uses a fixed 100-byte reply buffer. The native call gets a reference to its
                // first byte and writes the reply there.
                byte[] output = new byte[100];
                bool ok = PrintInterface.Send_Print_read_Cmd(cmd, this.VPath, (uint)cmd.Length, ref output[0]);
                if (ok)
                {
                    // Decodes the reply with the system ANSI code page, keeps the text before the
                    // first NUL and strips underscores, so the bytes "OK_1" followed by zeros
                    // become "OK1". A failed call or any exception gives an empty string, so ""
                    // cannot tell an error from an empty reply.
                    readstr = System.Text.Encoding.Default.GetString(output, 0, output.Length);
                    readstr = readstr.Split('\0')[0];
                    readstr = readstr.Replace("_", "");
                }
            }
            catch (Exception)
            {

            }
            return readstr;
        }

        public string ReadOverTimeCmdPrint(byte[] cmd,int overtime)
        {
            string readstr = "";
            try
            {
                byte[] output = new byte[100];
                // Works like ReadAsynCmdPrint but passes overtime to the native call as a uint
                // timeout; the reply is cleaned the same way.
                bool ok = PrintInterface.Send_Print_read_Cmd1(cmd, this.VPath, (uint)cmd.Length, ref output[0], (uint)overtime);
                if (ok)
                {
                    readstr = System.Text.Encoding.Default.GetString(output, 0, output.Length);
                    readstr = readstr.Split('\0')[0];
                    readstr = readstr.Replace("_", "");
                }
            }
            catch (Exception)
            {

            }
            return readstr;
        }

        /// <summary>
        /// Uses 180 dpi by default. getDpiY follows getDpiX, so a subclass that overrides only
        /// getDpiX changes both axes.
        /// </summary>
        public virtual double getDpiX(DesignerCanvas designerCanvas) { return 180.0; }
        public virtual double getDpiY(DesignerCanvas designerCanvas) { return getDpiX(designerCanvas); }

        /// <summary>
        /// Builds a group holding one rotation by Angle about (CenterX, CenterY). Unlike the canvas
        /// overload, it adds no translation.
        /// </summary>
        public TransformGroup SetAngleXY(double Angle, double CenterX, double CenterY)
        {
            TransformGroup transformGroup = new TransformGroup();
            RotateTransform rotateTransform = new RotateTransform();
            rotateTransform.Angle = Angle;
            rotateTransform.CenterX = CenterX;
            rotateTransform.CenterY = CenterY;
            transformGroup.Children.Add(rotateTransform);
            return transformGroup;
        }

        public void SetAngleXY(RotateTransform rt, Canvas canvas)
        {
            if (rt == null)
            {
                return;
            }
            double cwidth; //画布宽度
            double cheight; //画布高度
            TranslateTransform translateTransform = null;
            //设置画布旋转中心点
            if (rt == null || (rt != null && ((Math.Abs(rt.Angle) / 90) % 2 == 0)))
            {
                // Multiples of 180 degrees (0, 180, 360 and so on) keep the canvas size, so a
                // rotation about the center is enough. Right-angle turns and every other angle
                // take the path below.
                rt.CenterX = cwidth = canvas.Width / 2;
                rt.CenterY = cheight = canvas.Height / 2;
                TransformGroup rotateGroup = new TransformGroup();
                rotateGroup.Children.Add(rt);
                canvas.RenderTransform = rotateGroup;
                return;
            }
            //旋转
            TransformGroup transformGroup = new TransformGroup();
            double w;
            double h;
            double sw;//正方形的宽
            h = canvas.Height;
            w = canvas.Width;
            // Padding the canvas to a square of its larger side keeps the content inside the
            // canvas while it rotates about the center.
            sw = canvas.Width > canvas.Height ? canvas.Width : canvas.Height;
            //先调整长度,成为正方形
            canvas.Height = sw;
            canvas.Width = sw;

            rt.CenterX = cwidth = canvas.Width / 2;
            rt.CenterY = cheight = canvas.Height / 2;

            transformGroup.Children.Add(rt);

            // Example: a 400 x 200 canvas at 90 degrees becomes 400 x 400 and rotates about (200,
            // 200), so the content lands at x 200..400. The shift of h - w = -200 moves it back to
            // x 0, and the canvas ends 200 wide and 400 tall. A negative angle on a tall canvas is
            // shifted up by w - h instead; the other two cases already land at the origin.
            if (rt.Angle > 0 && w > h)
            {
                translateTransform = new TranslateTransform(h - w, 0);
                transformGroup.Children.Add(translateTransform);
            }
            else if (rt.Angle < 0 && w < h)
            {
                double t = w - h;
                translateTransform = new TranslateTransform(0, t);
                transformGroup.Children.Add(translateTransform);
            }
            canvas.RenderTransform = transformGroup;

            //交换原先的长宽
            canvas.Height = w;
            // Width and height are swapped only after RenderTransform is set, so the canvas ends
            // with the rotated content's footprint.
            canvas.Width = h;
        }

        /// <summary>
        /// Sets each entry to null, but the list keeps its count. The collect, wait-for-finalizers,
        /// collect sequence also reclaims objects that only finalizers released.
        /// </summary>
        public void Dispose()
        {
            try {
                if (itemCaches != null)
                {
                    for (int i = 0; i < itemCaches.Count; i++)
                    {
                        if (itemCaches[i] != null)
                        {
                            itemCaches[i].CleanCache();
                        }
                        itemCaches[i] = null;
                    }
                }
            }catch
            {
                Console.WriteLine("err");
            }finally
            {
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
            }
            
            try
            {
                // Directory.Delete without recursion throws while files remain in the folder. The
                // empty catch swallows that, and the finally still clears isPrint and closes the
                // loading window.
                string cachePath = PrintItemCache.CachedPath;
                if (cachePath != string.Empty && System.IO.Directory.Exists(cachePath))
                {
                    System.IO.Directory.Delete(cachePath);
                }
            }
            catch {

            }
            finally
            {
                if (ptliading != null)
                {
                    ptliading.isPrint = false;
                    ptliading.CloseLoading();
                }
            }
         
        }
    }
}
