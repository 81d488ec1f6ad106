using BrareMex.NetStd.Lockers.MobileApp.Models;
using BrareMex.NetStd.Lockers.MobileApp.Models.Core;
using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.ObjectModel;

namespace BrareMex.NetStd.Lockers.MobileApp.ViewModels
{
	public partial class ApiaryDetailPageViewModel : AbstractViewModel
	{
		[ObservableProperty]
		private Apiary apiary;

		[ObservableProperty]
		private bool isAdmin;

		[ObservableProperty]
		private ObservableCollection<LockerOwnership> lockers = new();

		[ObservableProperty]
		private LockerOwnership lockerSelected;

		/// <summary>
		/// Cleared while a code request runs, so repeated taps send one request.
		/// </summary>
		[ObservableProperty]
		private bool canClick = true;
	}
}
