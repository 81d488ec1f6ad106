// Stands in for the XFShimmerLayout package: a content view that shows its packed view; the shimmer while
// loading is only drawn on a screen, so here the loading state and the overlay settings are just kept.
using Xamarin.Forms;

namespace XFShimmerLayout.Controls
{
    [ContentProperty(nameof(PackedView))]
    public class ShimmerLayout : ContentView
    {
        public static readonly BindableProperty PackedViewProperty = BindableProperty.Create(nameof(PackedView), typeof(View), typeof(ShimmerLayout),
            propertyChanged: (b, o, n) => ((ShimmerLayout)b).Content = (View)n);
        public static readonly BindableProperty IsLoadingProperty = BindableProperty.Create(nameof(IsLoading), typeof(bool), typeof(ShimmerLayout), false);
        public static readonly BindableProperty AngleProperty = BindableProperty.Create(nameof(Angle), typeof(double), typeof(ShimmerLayout), 0d);
        public static readonly BindableProperty GradientSizeProperty = BindableProperty.Create(nameof(GradientSize), typeof(double), typeof(ShimmerLayout), 0d);
        public static readonly BindableProperty BackgroundGradientColorProperty = BindableProperty.Create(nameof(BackgroundGradientColor), typeof(Color), typeof(ShimmerLayout), Color.Default);
        public static readonly BindableProperty ForegroundGradientColorProperty = BindableProperty.Create(nameof(ForegroundGradientColor), typeof(Color), typeof(ShimmerLayout), Color.Default);
        public static readonly BindableProperty CornerRadiusOverlayProperty = BindableProperty.CreateAttached("CornerRadiusOverlay", typeof(CornerRadius), typeof(ShimmerLayout), default(CornerRadius));
        public static readonly BindableProperty DisableProperty = BindableProperty.CreateAttached("Disable", typeof(bool), typeof(ShimmerLayout), false);

        public View PackedView { get => (View)GetValue(PackedViewProperty); set => SetValue(PackedViewProperty, value); }
        public bool IsLoading { get => (bool)GetValue(IsLoadingProperty); set => SetValue(IsLoadingProperty, value); }
        public double Angle { get => (double)GetValue(AngleProperty); set => SetValue(AngleProperty, value); }
        public double GradientSize { get => (double)GetValue(GradientSizeProperty); set => SetValue(GradientSizeProperty, value); }
        public Color BackgroundGradientColor { get => (Color)GetValue(BackgroundGradientColorProperty); set => SetValue(BackgroundGradientColorProperty, value); }
        public Color ForegroundGradientColor { get => (Color)GetValue(ForegroundGradientColorProperty); set => SetValue(ForegroundGradientColorProperty, value); }

        public static CornerRadius GetCornerRadiusOverlay(BindableObject view) => (CornerRadius)view.GetValue(CornerRadiusOverlayProperty);
        public static void SetCornerRadiusOverlay(BindableObject view, CornerRadius value) => view.SetValue(CornerRadiusOverlayProperty, value);
        public static bool GetDisable(BindableObject view) => (bool)view.GetValue(DisableProperty);
        public static void SetDisable(BindableObject view, bool value) => view.SetValue(DisableProperty, value);
    }
}
