/*
 * View model that exposes a list of badges as an observable collection.
 */
using BrareMex.NetStd.Lockers.MobileApp.Factories;
using BrareMex.NetStd.Lockers.MobileApp.Models;
using BrareMex.NetStd.Lockers.MobileApp.Models.Core;
using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.ObjectModel;

namespace BrareMex.NetStd.Lockers.MobileApp.ViewModels
{
	public partial class EditBadgeViewModel : AbstractViewModel
	{
		/// <summary>
		/// Starts as an empty collection rather than null, so bindings have a list from the start.
		/// </summary>
		[ObservableProperty]
		private ObservableCollection<Badge> badges = new();

	}
}
