/*
 * Gives any view a press animation that scales it to 90% in 20 ms and then back to full size in 20
 * ms, one after the other.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BrareMex.NetStd.Lockers.MobileApp.Utilities;

public static class EffectUtility
{
    public static async Task LockerEffect(this Xamarin.Forms.View element)
    {
        await element.ScaleTo(0.9, 20, Xamarin.Forms.Easing.Linear);
        await element.ScaleTo(1, 20, Xamarin.Forms.Easing.Linear);
    }
}
