/*
 * A user control that exposes Minimum, LowerValue, UpperValue and Maximum as dependency properties
 * for a two-thumb range over the LowerSlider and UpperSlider parts. The constructor loads the XAML
 * and defers hooking the sliders' ValueChanged events until Loaded. Both handlers have empty
 * bodies, so nothing in this code keeps LowerValue at or below UpperValue or copies values between
 * the inner sliders and these properties.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;


namespace VideoMizer2
{
    /// <summary>
    /// Slider with Lower and Upper range
    /// </summary>
    public partial class BackSlider : System.Windows.Controls.UserControl
    {
        
        /// <summary>
        /// new double() is 0.0, so Minimum, LowerValue and UpperValue default to 0 while Maximum
        /// defaults to 1.0.
        /// </summary>
        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register("Minimum", typeof(double), typeof(BackSlider), new UIPropertyMetadata(new double()));
        /// <summary>
        /// Bindings and XAML write through SetValue directly, bypassing these wrappers, so logic
        /// placed in a setter would not run for them.
        /// </summary>
        public double Minimum
        {
            get
            {
                return (double)GetValue(MinimumProperty);
            }
            set
            {
                SetValue(MinimumProperty, value);
            }
        }
        public static readonly DependencyProperty LowerValueProperty = DependencyProperty.Register("LowerValue", typeof(double), typeof(BackSlider), new UIPropertyMetadata(new double()));
        public double LowerValue
        {
            get
            {
                return (double)GetValue(LowerValueProperty);
            }
            set
            {
                SetValue(LowerValueProperty, value);
            }
        }

        public static readonly DependencyProperty UpperValueProperty = DependencyProperty.Register("UpperValue", typeof(double), typeof(BackSlider), new UIPropertyMetadata(new double()));
        public double UpperValue
        {
            get
            {
                return (double)GetValue(UpperValueProperty);
            }
            set
            {
                SetValue(UpperValueProperty, value);
            }
        }

        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register("Maximum", typeof(double), typeof(BackSlider), new UIPropertyMetadata(1.0));
        public double Maximum
        {
            get
            {
                return (double)GetValue(MaximumProperty);
            }
            set
            {
                SetValue(MaximumProperty, value);
            }
        }
        public BackSlider()
        {
            this.InitializeComponent();
            // The named sliders exist once InitializeComponent has run, but they are hooked on
            // Loaded. Loaded can fire again when the control re-enters the tree, adding another
            // subscription each time.
            this.Loaded += Slider_Loaded;
        }
        private void Slider_Loaded(object sender, RoutedEventArgs e)
        {
            this.LowerSlider.ValueChanged += LowerSlider_ValueChanged;
            this.UpperSlider.ValueChanged += UpperSlider_ValueChanged;
        }
        /// <summary>
        /// The empty body means a thumb move changes nothing in this class.
        /// </summary>
        private void LowerSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
        }
        private void UpperSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
        }
    }
}
