// Stand-in for the MaterialDesignThemes package: the hint of an input box, shown as its tool tip.
using System.Windows;

namespace MaterialDesignThemes.Wpf
{
    public static class HintAssist
    {
        public static readonly DependencyProperty HintProperty = DependencyProperty.RegisterAttached(
            "Hint", typeof(string), typeof(HintAssist),
            new PropertyMetadata(null, (d, e) => ((FrameworkElement)d).ToolTip = e.NewValue));

        public static string GetHint(DependencyObject element)
        {
            return (string)element.GetValue(HintProperty);
        }

        public static void SetHint(DependencyObject element, string value)
        {
            element.SetValue(HintProperty, value);
        }
    }
}
