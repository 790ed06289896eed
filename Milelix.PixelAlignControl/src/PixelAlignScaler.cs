/*
 * Stores a horizontal and a vertical resolution plus a landscape flag, and gives a visual the
 * resolution pair matching its rotation. Each setter reports a real change through
 * InvokePropertyChanged. That method raises PropertyChanged, with Owner as sender, only when a
 * handler, an Owner and an unlocked state are all present; otherwise it records a pending change
 * in _isChanged. Unlock later replays that pending change as a single event with an empty property
 * name.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace Milelix.PixelAlignControl
{
   /// <summary>
   /// 像素对齐定位器。
   /// 类变更的时机主要分为两种情况：合法变更和非法变更。
   /// 非法变更，即在控件配置文件解析过程中，已经给出了分辨率的值。
   /// 非法变更应该被抑制，不会向控件公布属性变更信息（触发 PropertyChanged 事件）。
   /// 合法变更主要是指：首先发起属性变更通知默认是打开的（即，PropertyChanged 事件句柄不为空）。
   /// 然后，当前打印方向改变了（这是目前唯一合法的变更）。
   /// 当前打印方向变更后，应该发送属性变更通知。不过，有可能由于打印配置窗口还没有初始化完毕，
   /// 接收不到这个通知。没有接收到属性变更通知时，会设置 _isChanged 标签。
   /// </summary>
   public class PixelAlignScaler : INotifyPropertyChanged, IDisposable
   {
      /// <summary>
      /// Both resolutions default to 96. Because they are equal, GetVisualResolution returns them
      /// unchanged until one is set differently.
      /// </summary>
      protected double _horizontalResolution = 96;
      /// <summary>
      /// Pending-change flag. It is set whenever a change could not be reported, and cleared only
      /// in Unlock.
      /// </summary>
      protected bool _isChanged;
      protected bool _isLandscape;
      protected bool _isLocked;
      protected double _verticalResolution = 96;
      public PixelAlignScaler() { }
      /// <summary>
      /// Owner is assigned last, so the three setters still see a null Owner. Any value that
      /// differs from the defaults therefore only sets _isChanged instead of raising an event.
      /// </summary>
      public PixelAlignScaler(object owner, double horizontalResolution, double verticalResolution, bool isLandscape)
      {
         this.HorizontalResolution = horizontalResolution;
         this.VerticalResolution = verticalResolution;
         this.IsLandscape = isLandscape;
         this.Owner = owner;
      }

      public event PropertyChangedEventHandler PropertyChanged;
      /// <summary>
      /// A shared instance with no Owner. It can never raise events, and AddPropertyChangedHandler
      /// ignores handlers given to it.
      /// </summary>
      public static PixelAlignScaler Default = new PixelAlignScaler();
      [Description("水平方向分辨率。")]
      [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
      public double HorizontalResolution
      {
         get
         {
            return _horizontalResolution;
         }
         set
         {
            // A plain double comparison, so assigning NaN always counts as a change, because NaN
            // != NaN.
            if (_horizontalResolution != value)
            {
               _horizontalResolution = value;
               InvokePropertyChanged("HorizontalResolution");
            }
         }
      }
      [Description("是否是水平打印？")]
      [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
      public bool IsLandscape
      {
         get
         {
            return _isLandscape;
         }
         set
         {
            if (_isLandscape != value)
            {
               _isLandscape = value;
               InvokePropertyChanged("IsLandscape");
            }
         }
      }

      /// <summary>
      /// 属性修改通知是否被锁定？
      /// [说明]
      /// 配置控件往往会修改一些配置属性。对于这些配置属性，实际上不应该被公布。
      /// 比如说，像素级打印支持方案类。
      /// </summary>
      [Description("属性修改通知是否被锁定？")]
      [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
      public bool IsLocked
      {
         get
         {
            return _isLocked;
         }
      }

      [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
      public object Owner { get; protected set; }

      [Description("垂直方向分辨率。")]
      [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
      public double VerticalResolution
      {
         get
         {
            return _verticalResolution;
         }
         set
         {
            if (_verticalResolution != value)
            {
               _verticalResolution = value;
               InvokePropertyChanged("VerticalResolution");
            }
         }
      }

      /// <summary>
      /// 添加属性改变事件通知。
      /// </summary>
      /// <param name="handler">通知句柄。</param>
      public void AddPropertyChangedHandler(PropertyChangedEventHandler handler)
      {
         // Handlers are silently dropped while Owner is null, for example after Dispose or on
         // Default.
         if (Owner != null)
            PropertyChanged += handler;
      }

      /// <summary>
      /// 将所属的资源归还给父类。
      /// </summary>
      public void Dispose()
      {
         // After this, changes only set _isChanged, and new handlers are ignored.
         Owner = null;
         PropertyChanged = null;
      }

      /// <summary>
      /// 通过视觉指针获取合适的分辨率，以保证自己希望的分辨率能顺利使用。
      /// 打印过程中，通常会假定一个统一的分辨率。但是，这个分辨率经常是根据目标宽高计算
      /// 出来的。在进行直线填充的时候，就会出现抖动。解决的办法是：强制固定一个统一的分
      /// 辨率。因而，将合适的分辨率送给填充器是解决这个问题的最终出路。在横竖版不一致的
      /// 情况下，分辨率的使用就会出现问题。这个问题应该在这个类中来弥补。
      /// </summary>
      /// <param name="reference">视觉元素，通常只是方便获得旋转角度。</param>
      /// <returns>适合绑定该视觉元素的分辨率。</returns>
      public Size GetVisualResolution(Visual reference)
      {
         // With equal resolutions, orientation cannot matter, so the transform lookup is skipped.
         if (this.HorizontalResolution == this.VerticalResolution)
            return new Size(this.HorizontalResolution, this.VerticalResolution);

         bool ifReverse = false;
         // This reads only the visual's own transform, which may be null. Transforms on ancestors
         // are not considered.
         Transform transform = VisualTreeHelper.GetTransform(reference);
         if (transform != null)
         {
            RotateTransform rotateTransform = transform as RotateTransform;
            // Only the first RotateTransform directly inside the group is used. Nested groups are
            // not searched.
            if (rotateTransform == null && transform is TransformGroup)
            {
               foreach (var tran in (transform as TransformGroup).Children)
                  if (tran is RotateTransform)
                  {
                     rotateTransform = tran as RotateTransform;
                     break;
                  }
            }
            if (rotateTransform != null)
            {
               // Rounds half up and then truncates toward zero. So 89.6 gives 90, but -90 gives
               // -89 and 450 stays 450; neither of those counts as a quarter turn.
               int rotate = (int)(rotateTransform.Angle + 0.5);
               if (rotate == 90 || rotate == 270)
                  ifReverse = true;
            }
         }
         // The pair is swapped when the rotation state differs from IsLandscape. For example, with
         // H=300, V=600, IsLandscape false and a 90° rotation, the result is (600,300); with no
         // rotation it is (300,600).
         if (ifReverse == this.IsLandscape)
            return new Size(this.HorizontalResolution, this.VerticalResolution);
         else
            return new Size(this.VerticalResolution, this.HorizontalResolution);
      }

      /// <summary>
      /// 核验是否接收属性改变事件通知？
      /// 如果不可以接收属性改变事件，则只是将属性改变标签设置为 TRUE，然后退回。
      /// 如果可以接收属性改变事件，则发送属性改变事件。
      /// </summary>
      /// <param name="propertyName">属性名称。</param>
      public void InvokePropertyChanged(string propertyName)
      {
         if (this.PropertyChanged != null && Owner != null && this.IsLocked == false)
         {
            // An empty name, as sent by Unlock, follows the convention that all properties may
            // have changed.
            this.PropertyChanged(this.Owner, new PropertyChangedEventArgs(propertyName));
         }
         else
            _isChanged = true;
      }

      /// <summary>
      /// 锁定所属资源。锁定后禁止属性改变事件通知。但是，属性事件通知的标签
      /// 将会发生变化。解锁的时候，应该根据属性改变标签来决定是否发送属性改变
      /// 事件。
      /// </summary>
      public void Lock()
      {
         // A single flag rather than a counter, so one Unlock ends any number of Lock calls.
         _isLocked = true;
      }

      /// <summary>
      /// 移除属性改变事件通知。
      /// </summary>
      /// <param name="handler">通知句柄。</param>
      public void RemovePropertyChangedHandler(PropertyChangedEventHandler handler)
      {
         if (Owner != null)
            PropertyChanged -= handler;
      }

      /// <summary>
      /// 解锁所属资源。
      /// </summary>
      public void Unlock()
      {
         _isLocked = false;
         if (this._isChanged)
         {
            // Cleared before invoking. If the event still cannot be raised, InvokePropertyChanged
            // sets the flag again, so the pending change is kept.
            _isChanged = false;
            this.InvokePropertyChanged(string.Empty);
         }
      }
   }
}
