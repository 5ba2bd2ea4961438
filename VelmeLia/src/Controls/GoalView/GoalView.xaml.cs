/*
 * A content view with two bindable doubles, Total and Actual, each defaulting to zero; the
 * constructor loads its compiled XAML layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelmeLia.Controls.GoalView
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GoalView : ContentView
    {
        #region Properties

        /// <summary>
        /// The name string matches the Total wrapper below, so XAML bindings and styles set the
        /// same stored value the getter reads.
        /// </summary>
        public static BindableProperty TotalProperty = BindableProperty.Create(
                propertyName: "Total",
                returnType: typeof(double),
                declaringType: typeof(GoalView),
                defaultValue: 0d
            );

        public double Total
        {
            // Unboxing to double works because the default is 0d rather than the integer 0.
            get { return (double)GetValue(TotalProperty); }
            set { SetValue(TotalProperty, value); }
        }

        public static BindableProperty ActualProperty = BindableProperty.Create(
                propertyName: "Actual",
                returnType: typeof(double),
                declaringType: typeof(GoalView),
                defaultValue: 0d
            );

        public double Actual
        {
            get { return (double)GetValue(ActualProperty); }
            set { SetValue(ActualProperty, value); }
        }

        #endregion

        public GoalView()
        {
            // Builds the XAML-defined children; named elements are null until this runs.
            InitializeComponent();
        }
    }
}
