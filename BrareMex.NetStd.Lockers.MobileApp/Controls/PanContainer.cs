/*
 * Declares a ContentView subclass with an empty constructor and no added behavior.
 */
using Xamarin.Forms;

namespace BrareMex.NetStd.Lockers.MobileApp.Controls;

public class PanContainer : ContentView
{
    public PanContainer()
    {

    }

}
