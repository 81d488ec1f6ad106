/*
 * Exposes an apiary detail view model as a bindable property for a lockers page.
 */
using BrareMex.NetStd.Lockers.MobileApp.Models;
using CommunityToolkit.Mvvm.ComponentModel;

namespace BrareMex.NetStd.Lockers.MobileApp.ViewModels
{
	public partial class LockersPageViewModel: AbstractViewModel
	{
		[ObservableProperty]
		ApiaryDetailPageViewModel apiaryDetailModel;
	}

}
