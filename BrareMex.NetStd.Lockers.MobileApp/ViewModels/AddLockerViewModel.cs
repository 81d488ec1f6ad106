/*
 * Holds the state of the page that adds a locker: the apiary, its groups with the chosen group,
 * and the locker ownerships to choose from with the chosen one.
 */
using BrareMex.NetStd.Lockers.MobileApp.Models;
using BrareMex.NetStd.Lockers.MobileApp.Models.Core;
using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.ObjectModel;

namespace BrareMex.NetStd.Lockers.MobileApp.ViewModels
{
	public partial class AddLockerViewModel : AbstractViewModel
	{
		[ObservableProperty]
		private Apiary apiary;

		[ObservableProperty]
		private ObservableCollection<ApiaryGroup> apiaryGroups = new();

		[ObservableProperty]
		private ApiaryGroup groupSelected;

		[ObservableProperty]
		private ObservableCollection<LockerOwnership> lockers = new();

		[ObservableProperty]
		private LockerOwnership selectedLocker;
	}
}
