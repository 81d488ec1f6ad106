/*
 * Holds one activity record as observable fields and derives display values from them: a theme
 * colour chosen by whether the activity was viewed, and a timestamp text that depends on how old
 * the activity is.
 */
using System;
using CommunityToolkit.Mvvm.ComponentModel;
using Humanizer;
using Xamarin.Forms;
using BrareMex.NetStd.Lockers.MobileApp.Factories;
using ActivityTypes = BrareMex.NetStd.Lockers.MobileApp.Models.Enums.ActivityTypes;

namespace BrareMex.NetStd.Lockers.MobileApp.Models.Core;

public partial class Activity : AbstractDataModel
{
    [ObservableProperty]
    private DateTime dateHour;
    [ObservableProperty]
    private ActivityTypes type;
    [ObservableProperty]
    private string data;
    [ObservableProperty]
    private bool viewed;

    public Color NotificationColor => (Color)Application.Current.Resources[Viewed ? "ThirdColor" : "MainColor"];

    public string DateHourText
    {
        get
        {
            // Activities older than seven days show an absolute date and time. Those at most one
            // minute old show the translated key instead, and so does any DateHour in the future,
            // because the difference is then negative.
            if (DateTime.Now - DateHour > new TimeSpan(7, 0, 0, 0))
                return DateHour.ToShortDateString() + " - " + DateHour.ToShortTimeString();
            else if (DateTime.Now - DateHour <= new TimeSpan(0, 1, 0))
                return TranslationFactory.Translate("nowago");

            var culture = new System.Globalization.CultureInfo("fr-FR", false);
            return DateHour.Humanize(culture: culture);
        }
    }
}
