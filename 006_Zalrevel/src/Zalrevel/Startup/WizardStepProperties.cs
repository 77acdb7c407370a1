/*
 * Attached Title property for UserControls, with "empty" as its default. SetTitle hooks
 * DataContextChanged, so whenever the control's DataContext becomes a WizardStep, the control's
 * title is copied into that step's Title. A later change to the attached value alone does not
 * reach the step until the DataContext changes again.
 */
using System.Windows;
using System.Windows.Controls;

namespace Zalrevel.Startup
{
    public static class WizardStepProperties
    {
        public static readonly DependencyProperty Title = DependencyProperty.RegisterAttached("Title",
          typeof(string), typeof(UserControl), new PropertyMetadata("empty"));

        public static void SetTitle(DependencyObject d, string value)
        {
            var fe = d as FrameworkElement;
            if (fe != null)
            {
                // Removing the handler before adding it keeps repeated SetTitle calls from
                // subscribing the handler more than once.
                fe.DataContextChanged -= StepChanged;
                fe.DataContextChanged += StepChanged;
            }
            d.SetValue(Title, value);
        }

        private static void StepChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A DataContext that is not a WizardStep is ignored.
            WizardStep currentStep = e.NewValue as WizardStep;
            if (currentStep == null)
                return;

            DependencyObject obj = sender as DependencyObject;
            if (obj == null)
                return;

            currentStep.Title = GetTitle(obj);
        }

        public static string GetTitle(DependencyObject d)
        {
            return (string)d.GetValue(Title);
        }
    }
}
