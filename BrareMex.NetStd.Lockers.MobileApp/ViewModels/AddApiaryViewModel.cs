/*
 * Holds the state of the page that adds an apiary: the apiaries to choose from, the chosen one and
 * a Xamarin.Essentials device location.
 */
using BrareMex.NetStd.Lockers.MobileApp.Models;
using BrareMex.NetStd.Lockers.MobileApp.Models.Core;
using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.ObjectModel;
using Xamarin.Essentials;

namespace BrareMex.NetStd.Lockers.MobileApp.ViewModels
{
	public partial class AddApiaryViewModel : AbstractViewModel
	{
		[ObservableProperty]
		private ObservableCollection<Apiary> apiaries = new();

		[ObservableProperty]
		private Apiary selectedApiary;

		[ObservableProperty]
		private Location location;
	}
}
