/*
 * Walks up a view's parents to the first one whose runtime type equals the given type exactly;
 * subclasses do not match.
 */
using Xamarin.Forms;

namespace BrareMex.NetStd.Lockers.MobileApp.Extensions;

public static class ElementExtension
{
    public static Element GetParent(this View view, Type type)
    {
        var parent = view.Parent;
        while (parent.GetType() != type)
        {
            parent = parent.Parent;
        }
        return parent;
    }
}
