using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace LabelEditor
{
    /// <summary>
    /// Canvas around the scroll viewer that shows the designer canvas (the chain is DesignerCanvas,
    /// its Canvas, the ScrollViewer, this). The scroll viewer fills it, and the designer's
    /// Viewport follows what the scroll viewer shows. A drag started on the empty area around the
    /// label draws a selection mark; on release the items it touches are selected.
    /// </summary>
    public class ContainerCanvas : Canvas
    {
        public static readonly DependencyProperty SelectionItemMarkEnProperty = DependencyProperty.Register("SelectionItemMarkEn", typeof(bool), typeof(ContainerCanvas),
            new FrameworkPropertyMetadata(false, new PropertyChangedCallback(OnSelectionItemMarkEnChanged)));

        /// <summary>
        /// True while a selection mark is being dragged; setting false drops the mark.
        /// </summary>
        public bool SelectionItemMarkEn
        {
            get { return (bool)GetValue(SelectionItemMarkEnProperty); }
            set { SetValue(SelectionItemMarkEnProperty, value); }
        }

        private Rectangle mark;
        private Point markStart;

        public ContainerCanvas()
        {
            // A background makes the empty area take the mouse.
            Background = Brushes.Transparent;
            mark = new Rectangle() { Stroke = Brushes.Gray, StrokeDashArray = new DoubleCollection(new double[] { 2, 2 }), IsHitTestVisible = false, Visibility = Visibility.Collapsed };
            SetZIndex(mark, int.MaxValue);
            Children.Add(mark);
            AddHandler(ScrollViewer.ScrollChangedEvent, new ScrollChangedEventHandler(OnScrollChanged));
        }

        protected ScrollViewer ScrollViewer
        {
            get { return Children.OfType<ScrollViewer>().FirstOrDefault(); }
        }

        protected DesignerCanvas Designer
        {
            get
            {
                ScrollViewer scrollViewer = ScrollViewer;
                Panel panel = scrollViewer == null ? null : scrollViewer.Content as Panel;
                return panel == null ? null : panel.Children.OfType<DesignerCanvas>().FirstOrDefault();
            }
        }

        private static void OnSelectionItemMarkEnChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ContainerCanvas container = (ContainerCanvas)d;
            if (!(bool)e.NewValue)
            {
                container.mark.Visibility = Visibility.Collapsed;
                container.ReleaseMouseCapture();
            }
        }

        /// <summary>
        /// The scroll viewer is measured and arranged at the canvas's own size; other children
        /// keep the Canvas layout.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            base.MeasureOverride(constraint);
            ScrollViewer scrollViewer = ScrollViewer;
            if (scrollViewer != null)
                scrollViewer.Measure(constraint);
            return new Size();
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            base.ArrangeOverride(arrangeSize);
            ScrollViewer scrollViewer = ScrollViewer;
            if (scrollViewer != null)
                scrollViewer.Arrange(new Rect(arrangeSize));
            return arrangeSize;
        }

        private void OnScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            DesignerCanvas designer = Designer;
            if (designer != null && e.OriginalSource == ScrollViewer)
            {
                designer.Viewport = new Size(e.ViewportWidth, e.ViewportHeight);
                if (designer != zoomedDesigner)
                {
                    zoomedDesigner = designer;
                    designer.ZoomRateChanged += delegate { FitScrollContent(designer); };
                    designer.SizeChanged += delegate { FitScrollContent(designer); };
                    designer.CenterViewRequest += delegate { CenterView(designer); };
                    FitScrollContent(designer);
                }
            }
        }

        private DesignerCanvas zoomedDesigner;

        /// <summary>
        /// The designer is zoomed by its RenderTransform, which layout does not see: the Canvas it
        /// sits in takes the zoomed label's size, so the scroll viewer scrolls over all of it.
        /// </summary>
        private static void FitScrollContent(DesignerCanvas designer)
        {
            Panel panel = designer.Parent as Panel;
            Rect bounds = designer.RenderTransform.TransformBounds(new Rect(0, 0, designer.ActualWidth, designer.ActualHeight));
            panel.Width = bounds.Right;
            panel.Height = bounds.Bottom;
        }

        /// <summary>
        /// After a zoom step the middle of the label is scrolled to the middle of the view.
        /// </summary>
        private void CenterView(DesignerCanvas designer)
        {
            Panel panel = designer.Parent as Panel;
            ScrollViewer.ScrollToHorizontalOffset(Math.Max(0, (panel.Width - designer.Viewport.Width) / 2));
            ScrollViewer.ScrollToVerticalOffset(Math.Max(0, (panel.Height - designer.Viewport.Height) / 2));
        }

        /// <summary>
        /// Reached only by presses that nothing inside handled, that is on the empty area.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            // A press that pans the view (Space held) marks nothing.
            DesignerCanvas designer = Designer;
            if (designer != null && designer.ScrollViewerMove)
                return;
            markStart = e.GetPosition(this);
            SelectionItemMarkEn = CaptureMouse();
            e.Handled = true;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (!SelectionItemMarkEn)
                return;
            Rect rect = new Rect(markStart, e.GetPosition(this));
            SetLeft(mark, rect.X);
            SetTop(mark, rect.Y);
            mark.Width = rect.Width;
            mark.Height = rect.Height;
            mark.Visibility = Visibility.Visible;
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (!SelectionItemMarkEn)
                return;
            Rect rect = new Rect(markStart, e.GetPosition(this));
            SelectionItemMarkEn = false;
            DesignerCanvas designer = Designer;
            if (designer == null)
                return;
            // The mark is taken into the designer's coordinates, where item positions are kept.
            rect = TransformToDescendant(designer).TransformBounds(rect);
            List<DesignerItem> items = new List<DesignerItem>();
            foreach (DesignerItem item in designer.GetAllItems())
            {
                if (rect.IntersectsWith(new Rect(GetLeft(item), GetTop(item), item.ActualWidth, item.ActualHeight)))
                    items.Add(item);
            }
            designer.SelectSelected(items, true);
            designer.Focus();
        }

        protected override void OnLostMouseCapture(MouseEventArgs e)
        {
            base.OnLostMouseCapture(e);
            SelectionItemMarkEn = false;
        }
    }
}
