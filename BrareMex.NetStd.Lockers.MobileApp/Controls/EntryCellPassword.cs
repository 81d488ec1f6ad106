/*
 * Declares an EntryCell subclass that adds no behavior of its own.
 */
using Xamarin.Forms;

namespace BrareMex.NetStd.Lockers.MobileApp.Controls;

public class EntryCellPassword : EntryCell
{
    public EntryCellPassword()
    {

    }
}
