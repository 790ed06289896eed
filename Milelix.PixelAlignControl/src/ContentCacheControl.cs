/*
 * Adds a two-stage cache to the pixel-aligned control: a content stage computed by
 * UpdateContentCache, and a visual stage computed by UpdateVisualCache and then redrawn. Two flags
 * suspend work: locking blocks the full content-plus-visual pass and also the visual-only pass
 * started by property callbacks, while freezing blocks only visual passes. BeginInit and EndInit
 * lock and unlock around initialization, so property assignments made during it cause one
 * regeneration at the end instead of one each. Scaler changes and the constructor both request the
 * full pass.
 */
using System.Windows;
using System.Windows.Threading;
using System.Windows.Controls;
using System.ComponentModel;

namespace Milelix.PixelAlignControl
{
    /// <summary>
    /// 带内容缓存运算的控件
    /// </summary>
    public abstract class ContentCacheControl
        :PixelAlignControl
    {
        static ContentCacheControl()
        {
            // LayoutTransform changes are routed through the lock- and freeze-aware visual
            // refresh; the coerce callback passes the value through unchanged.
            LayoutTransformProperty.OverrideMetadata(typeof(ContentCacheControl),new FrameworkPropertyMetadata(OnVisualValueChanged,OnDummyCoerceValueCallback));
        }

        public ContentCacheControl()
            :base()
        {
            // The derived overrides of UpdateContentCache and UpdateVisualCache run here, before
            // derived constructor bodies, so they see derived fields at their initializer or
            // default values.
            UpdateContentAndVisualCache();
        }

        /// <summary>
        /// Both flags are plain booleans rather than counters, so one UnFreeze or Unlock ends the
        /// state however many Freeze or Lock calls preceded it.
        /// </summary>
        private bool m_isFreezed = false;

        private bool m_isLocked = false;

        public void Freeze()
        {
            m_isFreezed = true;
        }

        public void Lock()
        {
            m_isLocked = true;
        }

        protected static void OnContentValueChanged(DependencyObject d,DependencyPropertyChangedEventArgs e)
        {
            (d as ContentCacheControl).UpdateContentAndVisualCache();
        }

        protected static object OnDummyCoerceValueCallback(DependencyObject d,object baseValue)
        {
            return baseValue;
        }

        /// <summary>
        /// Hides PixelAlignControl.OnVisualValueChanged, so properties registered in this class and
        /// its subclasses with this callback get the gated visual-cache rebuild instead of a bare
        /// InvalidateVisual.
        /// </summary>
        protected static new void OnVisualValueChanged(DependencyObject d,DependencyPropertyChangedEventArgs e)
        {
            ContentCacheControl control = d as ContentCacheControl;
            if(!control.IsLocked && !control.IsFreezed) { control._UpdateVisualCache(); }
        }

        /// <summary>
        /// Any scaler change, including the empty-name call made when the scaler is swapped, leads
        /// to a full regeneration because the resolution affects the content.
        /// </summary>
        protected override void OnControlScalerChanged(string propertyName)
        {
            base.OnControlScalerChanged(propertyName);
            UpdateContentAndVisualCache();
        }

        /// <summary>
        /// 需要派生类实现，生成内容缓存数据的方法
        /// </summary>
        public abstract void UpdateContentCache();

        /// <summary>
        /// 需要派生类实现，生成视觉缓存数据的方法
        /// </summary>
        public abstract void UpdateVisualCache();

        /// <summary>
        ///当处于冻结状态时，可视属性改变以实现可视内容更新，会暂时挂起。
        /// <para>处于冻结状态，并不会使内容更新的事件挂起。</para>
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsFreezed
        { get { return m_isFreezed; } }

        /// <summary>
        /// 当处于锁定状态时，内容属性改变会暂时挂起，视觉属性改变以实现可视内容更新也会挂起。
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsLocked
        { get { return m_isLocked; } }

        /// <summary>
        /// 强制立刻更新视觉缓存数据，以便重绘视觉呈现效果，不考虑内容缓存数据是否更新过。
        /// <para>如果对象处于冻结状态，不起任何操作。</para>
        /// </summary>
        protected virtual void _UpdateVisualCache()
        {
            // Only freezing is checked here; callers such as UnFreeze reach this path even while
            // the control is locked.
            if(!IsFreezed)
            {
                UpdateVisualCache();
                InvalidateVisual();
            }
        }

        public override void BeginInit()
        {
            base.BeginInit();
            // Locking first means every property assigned during initialization skips regeneration
            // until EndInit.
            Lock();
        }

        public override void EndInit()
        {
            base.EndInit();
            // Unlock performs the single full regeneration for everything set during
            // initialization.
            Unlock();
        }

        /// <summary>
        /// 解除冻结状态，并立刻更新当前可视呈现。
        /// </summary>
        public void UnFreeze()
        {
            // Unfreezing a control that is not frozen is a no-op, so no redundant redraw occurs.
            if(m_isFreezed)
            {
                m_isFreezed = false;
                _UpdateVisualCache();
            }
        }

        /// <summary>
        /// 解除锁定状态，并立刻更新内容缓存数据和视觉缓存数据，以便重绘视觉呈现效果
        /// </summary>
        public void Unlock()
        {
            if(m_isLocked)
            {
                m_isLocked = false;
                // If the control is still frozen, the content cache is rebuilt here but the visual
                // stage waits for UnFreeze.
                UpdateContentAndVisualCache();
            }
        }

        /// <summary>
        /// 强制立刻更新内容缓存数据和视觉缓存数据，以便重绘视觉呈现效果
        /// <para>如果对象处于锁定状态，不起任何操作，直到状态被解除。</para>
        /// </summary>
        public virtual void UpdateContentAndVisualCache()
        {
            if(!IsLocked)
            {
                // Content is rebuilt before the visual stage so the visual cache is built from
                // current content.
                UpdateContentCache();
                _UpdateVisualCache();
            }
        }
    } // End Class
} // End Namespace
