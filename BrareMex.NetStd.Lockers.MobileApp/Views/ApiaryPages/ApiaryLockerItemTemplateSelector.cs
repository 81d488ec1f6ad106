using Xamarin.Forms;

namespace BrareMex.NetStd.Lockers.MobileApp.Views.ApiaryPages;

/// <summary>
/// The template of each locker card on ApiaryDetail: the card of the page that holds the list.
/// </summary>
public class ApiaryLockerItemTemplateSelector : DataTemplateSelector
{
    protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
    {
        var element = container as Element;
        while (element is not null and not ApiaryDetail)
            element = element.Parent;
        return (element as ApiaryDetail)?.LockerTemplate;
    }
}
