using Xamarin.Forms;

namespace BrareMex.NetStd.Lockers.MobileApp.Views.ApiaryPages;

/// <summary>
/// The template of each locker card on ApiaryDetail.
/// </summary>
public class ApiaryLockerItemTemplateSelector : DataTemplateSelector
{
    protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
    {
        throw new NotImplementedException();
    }
}
