using Xamarin.Forms;

namespace BrareMex.NetStd.Lockers.MobileApp.Controls;

/// <summary>
/// Entry with a corner radius, an inner padding and a backspace event raised by the platform.
/// </summary>
public class DefaultEntry : Entry
{
    public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(int), typeof(DefaultEntry), 0);
    public static readonly BindableProperty PaddingProperty = BindableProperty.Create(nameof(Padding), typeof(Thickness), typeof(DefaultEntry), default(Thickness));

    public event EventHandler OnBackspace;

    public int CornerRadius
    {
        get => (int)GetValue(CornerRadiusProperty);
        set => SetValue(CornerRadiusProperty, value);
    }

    public Thickness Padding
    {
        get => (Thickness)GetValue(PaddingProperty);
        set => SetValue(PaddingProperty, value);
    }

    public void OnBackspacePressed()
    {
        OnBackspace?.Invoke(this, EventArgs.Empty);
    }
}
