using BrareMex.NetStd.Lockers.MobileApp.Factories;
using BrareMex.NetStd.Lockers.MobileApp.Models.Core;
using CommunityToolkit.Mvvm.ComponentModel;
using Xamarin.Forms;

namespace BrareMex.NetStd.Lockers.MobileApp.Models.DataModels;

/// <summary>
/// An e-mail address of the account; Enabled once its mail link was followed.
/// </summary>
public partial class EmailAddress : AbstractDataModel
{
    [ObservableProperty]
    private string email;

    [ObservableProperty]
    private string customerName;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(NotActivated))]
    [NotifyPropertyChangedFor(nameof(EnabledText))]
    [NotifyPropertyChangedFor(nameof(EnabledColor))]
    private bool enabled;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(Rotation))]
    private bool subContentVisible;

    /// <summary>
    /// Null once the address is enabled.
    /// </summary>
    public string? NotActivated => Enabled ? null : TranslationFactory.Translate("domain_notactivated");

    public string EnabledText => TranslationFactory.Translate(Enabled ? "domain_enabled" : "domain_disabled");

    public Color EnabledColor => (Color)Application.Current.Resources[Enabled ? "SuccessColor" : "MainColor"];

    /// <summary>
    /// The row's arrow points down while its sub content shows.
    /// </summary>
    public double Rotation => SubContentVisible ? 90 : 0;
}
