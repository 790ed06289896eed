/*
 * Links a show flag to a resize adorner. When ShowDecorator turns true, the control creates a
 * ResizeAdorner for its DataContext on the nearest adorner layer; after that it only switches the
 * adorner between Visible and Collapsed. Unloaded detaches and drops the adorner, so the next
 * Loaded or true flag builds a new one. Chrome returns the adorner's chrome, or null while no
 * adorner exists.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace LabelEditor
{
    public class ResizeDecorator : System.Windows.Controls.Control
    {
        public static readonly DependencyProperty ShowDecoratorProperty = DependencyProperty.Register("ShowDecorator", typeof(bool), typeof(ResizeDecorator), new FrameworkPropertyMetadata(false, new PropertyChangedCallback(ShowDecoratorProperty_Changed)));

        public ResizeChrome Chrome
        {
            get
            {
                if (adorner == null)
                {
                    return null;
                }
                return adorner.chrome;
            }
        }
        ResizeAdorner adorner;
        public bool ShowDecorator
        {
            get
            {
                return (bool)GetValue(ShowDecoratorProperty);
            }
            set
            {
                SetValue(ShowDecoratorProperty, value);
            }
        }
        public ResizeDecorator()
        {
            Unloaded += new System.Windows.RoutedEventHandler(ResizeDecorator_Unloaded);
            // An item selected while off the canvas (undo of a delete, redo of a create) gets its
            // adorner once it is back in the tree.
            Loaded += delegate { ShowAdorner(); };
        }
        /// <summary>
        /// Runs on each change of ShowDecorator. True may create the adorner; false only hides one
        /// that already exists.
        /// </summary>
        private static void ShowDecoratorProperty_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ResizeDecorator decorator = (ResizeDecorator)d;

            if ((bool)e.NewValue)
            {
                decorator.ShowAdorner();
            }
            else
            {
                decorator.HideAdorner();
            }
        }

        /// <summary>
        /// Collapsing instead of removing keeps the adorner, so a later show reuses it.
        /// </summary>
        private void HideAdorner()
        {
            if (adorner == null)
            {
                return;
            }
            adorner.Visibility = Visibility.Collapsed;
        }
        private void ShowAdorner()
        {
            // Creating an adorner needs both the flag and a layer. Until the control sits in a
            // tree with an adorner layer nothing is built, and the Loaded handler tries again.
            if (adorner == null && ShowDecorator)
            {
                AdornerLayer layer = AdornerLayer.GetAdornerLayer(this);
                if (layer != null)
                {
                    adorner = new ResizeAdorner((DataContext as System.Windows.Controls.ContentControl));
                    layer.Add(adorner);
                }
            }
            // An existing adorner follows the flag even when no new one was made, so a call from
            // Loaded also brings its visibility back in line.
            if (adorner == null)
            {
                return;
            }
            if (ShowDecorator)
            {
                adorner.Visibility = Visibility.Visible;
            }
            else
            {
                adorner.Visibility = Visibility.Collapsed;
            }
        }

        private void ResizeDecorator_Unloaded(object sender, System.Windows.RoutedEventArgs e)
        {
            if (adorner == null)
            {
                return;
            }
            // Unloaded comes once the item has left the tree, where no layer is found from it; the
            // adorner's own parent is its layer.
            AdornerLayer layer = VisualTreeHelper.GetParent(adorner) as AdornerLayer;
            if (layer != null)
            {
                layer.Remove(adorner);
            }
            // Clearing the field makes the next ShowAdorner create and add a new adorner instead
            // of keeping one that is no longer attached.
            adorner = null;
        }
    }
}
