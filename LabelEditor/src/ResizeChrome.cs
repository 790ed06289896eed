/*
 * Draws the chrome around a label while it is resized: a WPF control that gets its look from the
 * style found by its type key, with dependency properties for that template to bind (corner
 * highlight, border visibility, and the size, margin, gradient value and stroke of the radial
 * corner handles). SetBorderSize works out the five radial values from a label's width and height
 * and writes them onto this instance. Handles grow on large labels and keep their registered
 * defaults on small ones. The two flag properties hold a local value only when it differs from
 * their registered default.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Shapes;
namespace LabelEditor
{
    public class ResizeChrome :  Control
    {
        public ResizeChrome()
        {
        }
        /// <summary>
        /// Setting DataContext here makes template bindings resolve against the given object
        /// instead of the context inherited from the visual tree.
        /// </summary>
        public ResizeChrome(Object context)
        {
            this.DataContext = context;
        }

        /// <summary>
        /// Registers each property once for the type, before any instance exists. The defaults
        /// given here are 5 wide, 5 high, margin -1, value 2 and stroke 1, the same numbers
        /// SetBorderSize falls back to for small labels.
        /// </summary>
        static ResizeChrome()
        {
            HighlightCornerProperty = DependencyProperty.Register("HighlightCorner", typeof(bool), typeof(ResizeChrome),
            new FrameworkPropertyMetadata(false));
            ShowResizeBorderProperty = DependencyProperty.Register("ShowResizeBorder", typeof(bool), typeof(ResizeChrome),
            new FrameworkPropertyMetadata(true));

            RadialWidthProperty = DependencyProperty.Register("RadialWidth", typeof(double), typeof(ResizeChrome),
                 new UIPropertyMetadata(5d));
            RadialHeithProperty = DependencyProperty.Register("RadialHeith", typeof(double), typeof(ResizeChrome),
                 new UIPropertyMetadata(5d));
            RadialMarginProperty = DependencyProperty.Register("RadialMargin", typeof(Thickness), typeof(ResizeChrome),
                 new UIPropertyMetadata(new Thickness(-1)));
            RadialValueProperty = DependencyProperty.Register("RadialValue", typeof(double), typeof(ResizeChrome),
                 new UIPropertyMetadata(2d));
            RadialStrokeThicknessProperty = DependencyProperty.Register("RadialStrokeThickness", typeof(double), typeof(ResizeChrome),
                 new UIPropertyMetadata(1d));

            _DefaultRadialGradientBrush = null;
            _DefaultRadialWidth = -1;
            _DefaultRadialHeith = -1;
            _DefaultRadialMargin = default;

            // Without this override the control keeps the base Control style key. With it, WPF
            // applies the style keyed by typeof(ResizeChrome) from the theme resources.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ResizeChrome),
            new FrameworkPropertyMetadata(typeof(ResizeChrome)));
        }

        public static readonly DependencyProperty HighlightCornerProperty;

        public static readonly DependencyProperty ShowResizeBorderProperty;

        public static readonly DependencyProperty RadialWidthProperty;
        public static readonly DependencyProperty RadialHeithProperty;
        public static readonly DependencyProperty RadialMarginProperty;
        public static readonly DependencyProperty RadialValueProperty;
        public static readonly DependencyProperty RadialStrokeThicknessProperty;

        private static RadialGradientBrush _DefaultRadialGradientBrush;
        private static double _DefaultRadialWidth;
        private static double _DefaultRadialHeith;
        private static Thickness _DefaultRadialMargin;
        public double RadialWidth
        {
            get
            {
                return (double)GetValue(RadialWidthProperty);
            }
            set
            {
                SetValue(RadialWidthProperty, value);
            }
        }
        public double RadialHeith
        {
            get
            {
                return (double)GetValue(RadialHeithProperty);
            }
            set
            {
                SetValue(RadialHeithProperty, value);
            }
        }
        public Thickness RadialMargin
        {
            get
            {
                return (Thickness)GetValue(RadialMarginProperty);
            }
            set
            {
                SetValue(RadialMarginProperty, value);
            }
        }
        public double RadialValue
        {
            get
            {
                return (double)GetValue(RadialValueProperty);
            }
            set
            {
                SetValue(RadialValueProperty, value);
            }
        }
        public double RadialStrokeThickness
        {
            get
            {
                return (double)GetValue(RadialStrokeThicknessProperty);
            }
            set
            {
                SetValue(RadialStrokeThicknessProperty, value);
            }
        }



        /// <summary>
        /// Hidden stops designer serialization from writing this property out.
        /// </summary>
        [DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public bool HighlightCorner
        {
            get { return (bool)GetValue(HighlightCornerProperty); }
            set
            {
                // False clears the local value instead of storing it. Reads then return the
                // registered default false, or whatever a style setter or trigger supplies,
                // because no local value is left to outrank them.
                if (value) SetValue(HighlightCornerProperty, value);
                else ClearValue(HighlightCornerProperty);
            }
        }
        [DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public bool ShowResizeBorder
        {
            get { return (bool)GetValue(ShowResizeBorderProperty); }
            set
            {
                // This is the reverse of HighlightCorner because the default here is true: true
                // clears the local value, and only false is stored locally.
                if (value) ClearValue(ShowResizeBorderProperty);
                else SetValue(ShowResizeBorderProperty, value);
            }
        }

        /// <summary>
        /// Only the two size arguments feed the calculation. Results go through the dependency
        /// property setters, so template bindings to them refresh.
        /// </summary>
        public void SetBorderSize(double LabelWidth, double LableHeight,ResizeChrome res)
        {
            // Scaling is based on the width, except for labels more than three times as tall as
            // wide, which use height minus width. For example, width 50 and height 600 give 600/3
            // = 200 > 50, so roundness is 550.
            double roundness = LabelWidth;
            if (LableHeight/3 > LabelWidth)
            {
                roundness= LableHeight - LabelWidth;
            }
            // The 1200 cap limits the scale factor to 12, so a label 2000 wide gets handles 120
            // wide, the same as a label 1200 wide.
            roundness = roundness> 1200 ? 1200 : roundness;

            // These start values match the registered defaults, so a label whose roundness is 100
            // or less gets the standard handle look.
            double radialValue = 2;
            double radialWidth = 5;
            double radialheith =5;
            Thickness radialMargin = new Thickness( -1);
            double radialstrokethickness = 1;
            if (roundness >100)
            {
                // Each value is multiplied by roundness/100 and then by 2; the margin uses 3 times
                // its -1 top. For example, width 300 and height 90 give roundness 300 and factor
                // 3, so value 12, width and height 30, margin -9 on every side and stroke 6.
                radialValue = (roundness / 100) * radialValue * 2;
                radialWidth= (roundness / 100) * radialWidth * 2;
                radialheith = (roundness / 100) * radialheith * 2;
                radialMargin = new Thickness((roundness / 100) * radialMargin.Top * 3);
                radialstrokethickness = (roundness / 100) * radialstrokethickness *2;
            }
          
            this.RadialValue = radialValue;
            this.RadialWidth = radialWidth;
            this.RadialHeith = radialheith;
            this.RadialMargin = radialMargin;
            this.RadialStrokeThickness = radialstrokethickness;
 
    }
        private Thickness  DefaultRadialMargin
        {
            get
            {
                if (_DefaultRadialMargin == default)
                {
                    _DefaultRadialMargin = ((Ellipse)Template.FindName("PART_ThumbCornerLeftTop", this)).Margin;
                }
                return _DefaultRadialMargin;
            }
        }
        private double DefaultRadialHeith
        {
            get
            {
                if (_DefaultRadialHeith < 0)
                {
                    _DefaultRadialHeith = ((Ellipse)Template.FindName("PART_ThumbCornerLeftTop", this)).Height;
                }
                return _DefaultRadialHeith;
            }
        }
        private double DefaultRadialWidth
        {
            get
            {
                if (_DefaultRadialWidth < 0)
                {
                    _DefaultRadialWidth = ((Ellipse)Template.FindName("PART_ThumbCornerLeftTop", this)).Width;
                }
                return _DefaultRadialWidth;
            }
        }
        private RadialGradientBrush DefaultRadialGradientBrush
        {
            get
            {
                if (_DefaultRadialGradientBrush == null)
                {
                    _DefaultRadialGradientBrush = (RadialGradientBrush)((Ellipse)Template.FindName("PART_ThumbCornerLeftTop", this)).Fill;
                }
                return _DefaultRadialGradientBrush;
            }
        }
    }

}
