/*
 * Holds a horizontal and a vertical resolution, both starting at 96, plus a landscape flag, and
 * raises PropertyChanged with Owner as the sender when any of them changes. An event goes out only
 * when handlers are attached, an owner is set and notifications are not locked; otherwise a
 * pending flag is set instead. Unlock turns that pending flag into one event with an empty
 * property name. GetVisualResolution swaps the two resolutions when a visual's 90 or 270 degree
 * rotation disagrees with the landscape flag.
 */
namespace Milelix.PixelAlignShape
{
    using System; // IDisposable
    using System.ComponentModel; // INotifyPropertyChanged
    using System.Windows;//设置图形显示属性
    using System.Windows.Media;//设置图形显示属性

    /// <summary>
    /// 以适应打印机的分辨率在屏幕上绘图。
    /// </summary>
    public class PixelAlignScaler : INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// 发生属性更改时发生。
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 默认缩放器，可代表默认分辨率。
        /// </summary>
        public static PixelAlignScaler Default = new PixelAlignScaler();

        /// <summary>
        /// 水平方向分辨率。
        /// </summary>
        protected double _horizontalResolution;

        /// <summary>
        /// 是否有未发出的属性更改通知。
        /// </summary>
        protected bool _isChanged;

        /// <summary>
        /// 是否是水平打印？
        /// </summary>
        protected bool _isLandscape;

        /// <summary>
        /// 属性修改通知是否被锁定？
        /// </summary>
        protected bool _isLocked;

        /// <summary>
        /// 垂直方向分辨率。
        /// </summary>
        protected double _verticalResolution;

        /// <summary>
        /// 初始化 PixelAlignScaler 类型的新实例。
        /// </summary>
        public PixelAlignScaler()
        {
            this._horizontalResolution = 96;
            this._verticalResolution = 96;
        }

        /// <summary>
        /// 初始化 PixelAlignScaler 类型的新实例。
        /// </summary>
        /// <param name="owner">关联的对象。</param>
        /// <param name="horizontalResolution">水平方向分辨率。</param>
        /// <param name="verticalResolution">垂直方向分辨率。</param>
        /// <param name="isLandscape">是否是水平打印？</param>
        public PixelAlignScaler(object owner, double horizontalResolution, double verticalResolution, bool isLandscape)
        {
            // The fields start at 96 so the setters below compare against 96: an argument equal to
            // 96 raises nothing, while any other value marks a pending change, since Owner is
            // still null here.
            this._horizontalResolution = 96;
            this._verticalResolution = 96;
            this.HorizontalResolution = horizontalResolution;
            this.VerticalResolution = verticalResolution;
            this.IsLandscape = isLandscape;
            // Owner is assigned last, so none of the setters above can raise the event. For
            // example, passing 300 and 600 only sets _isChanged, which a later Unlock turns into
            // one notification.
            this.Owner = owner;
        }

        /// <summary>
        /// 水平方向分辨率。
        /// </summary>
        [Description("水平方向分辨率。")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double HorizontalResolution
        {
            get { return this._horizontalResolution; }
            set
            {
                // Assigning the current value is ignored, so no notification or pending flag
                // results from it.
                if (this._horizontalResolution != value)
                {
                    this._horizontalResolution = value;
                    this.InvokePropertyChanged("HorizontalResolution");
                }
            }
        }

        /// <summary>
        /// 是否是水平打印？
        /// </summary>
        [Description("是否是水平打印？")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsLandscape
        {
            get { return this._isLandscape; }
            set
            {
                if (this._isLandscape != value)
                {
                    this._isLandscape = value;
                    this.InvokePropertyChanged("IsLandscape");
                }
            }
        }

        /// <summary>
        /// 属性修改通知是否被锁定？
        /// </summary>
        [Description("属性修改通知是否被锁定？")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsLocked
        {
            get { return this._isLocked; }
        }

        /// <summary>
        /// 关联的对象。
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public object Owner { get; protected set; }

        /// <summary>
        /// 垂直方向分辨率。
        /// </summary>
        [Description("垂直方向分辨率。")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double VerticalResolution
        {
            get { return this._verticalResolution; }
            set
            {
                if (this._verticalResolution != value)
                {
                    this._verticalResolution = value;
                    this.InvokePropertyChanged("VerticalResolution");
                }
            }
        }

        /// <summary>
        /// 添加一个属性修改通知处理器。
        /// </summary>
        /// <param name="handler">要添加的属性修改通知处理器。</param>
        public void AddPropertyChangedHandler(PropertyChangedEventHandler handler)
        {
            // Without an owner the handler is silently dropped, so a scaler built with the
            // parameterless constructor, such as Default, keeps no handlers unless a derived class
            // sets Owner.
            if (this.Owner != null)
            {
                this.PropertyChanged += handler;
            }
        }

        /// <summary>
        /// 释放此对象所使用的所有资源。
        /// </summary>
        public void Dispose()
        {
            // After this, Add and Remove do nothing, and every change only sets the pending flag,
            // because Owner is null.
            this.Owner = null;
            this.PropertyChanged = null;
        }

        /// <summary>
        /// 获取指定可视化元素的可视化分辨率。
        /// </summary>
        /// <param name="reference">用作参考值的可视化元素。</param>
        /// <returns>指定可视化元素的可视化分辨率。</returns>
        public Size GetVisualResolution(Visual reference)
        {
            // When both axes are equal, rotation cannot change the result, so the transform lookup
            // is skipped.
            if (this.HorizontalResolution == this.VerticalResolution)
            {
                return new Size(this.HorizontalResolution, this.VerticalResolution);
            }
            bool isRotated = false;
            // Only the visual's own transform is examined. Either it is a RotateTransform itself,
            // or the first RotateTransform directly inside a TransformGroup is used; nested groups
            // are not searched.
            Transform transform = VisualTreeHelper.GetTransform(reference);
            if (transform != null)
            {
                RotateTransform rotate = transform as RotateTransform;
                if (rotate == null && transform is TransformGroup)
                {
                    foreach (Transform t in (transform as TransformGroup).Children)
                    {
                        if (t is RotateTransform)
                        {
                            rotate = t as RotateTransform;
                            break;
                        }
                    }
                }
                if (rotate != null)
                {
                    // Adding 0.5 and truncating rounds non-negative angles to the nearest degree:
                    // 89.6 becomes 90 and counts as rotated, while 269.4 becomes 269 and does not.
                    // Negative angles such as -90 or angles such as 450 match neither case.
                    switch ((int)(rotate.Angle + 0.5))
                    {
                        case 90:
                        case 270:
                            {
                                isRotated = true;
                                break;
                            }
                    }
                }
            }
            // With H=300, V=600 and portrait, an unrotated visual gets (300, 600) and one rotated
            // by 90 gets (600, 300). In landscape the swap is reversed, so a rotated visual gets
            // (300, 600).
            return isRotated == this.IsLandscape ? new Size(this.HorizontalResolution, this.VerticalResolution) : new Size(this.VerticalResolution, this.HorizontalResolution);
        }

        /// <summary>
        /// 处理属性更改。
        /// </summary>
        /// <param name="propertyName">属性名称。</param>
        public void InvokePropertyChanged(string propertyName)
        {
            // The event is raised with Owner, not this scaler, as the sender.
            if (this.PropertyChanged != null && this.Owner != null && !this.IsLocked)
            {
                this.PropertyChanged(this.Owner, new PropertyChangedEventArgs(propertyName));
            }
            else
            {
                // The flag is set whenever any condition fails, including when no handler is
                // attached, so Unlock may raise an event even if Lock was never called.
                this._isChanged = true;
            }
        }

        /// <summary>
        /// 锁定属性修改通知。
        /// </summary>
        public void Lock()
        {
            // Locking leaves any pending flag in place, so changes from before the lock are still
            // reported on Unlock.
            this._isLocked = true;
        }

        /// <summary>
        /// 移除一个属性修改通知处理器。
        /// </summary>
        /// <param name="handler">要移除的属性修改通知处理器。</param>
        public void RemovePropertyChangedHandler(PropertyChangedEventHandler handler)
        {
            if (this.Owner != null)
            {
                this.PropertyChanged -= handler;
            }
        }

        /// <summary>
        /// 解除属性修改通知的锁定。
        /// </summary>
        public void Unlock()
        {
            // The lock is cleared before notifying, otherwise InvokePropertyChanged would only set
            // the flag again.
            this._isLocked = false;
            if (this._isChanged)
            {
                // The flag is reset before the call, so if the notification still cannot be sent,
                // InvokePropertyChanged sets it back to true. The empty name signals that all
                // properties may have changed.
                this._isChanged = false;
                this.InvokePropertyChanged(string.Empty);
            }
        }
    }
}
