/*
 * Holds bindable state for an apiary list page: apiaries grouped into headed ApiaryList
 * collections, the apiaries available to the user, location, admin flag, last-update text and
 * language, plus two count-based flags that pick which section shows.
 */
using BrareMex.NetStd.Lockers.MobileApp.Factories;
using BrareMex.NetStd.Lockers.MobileApp.Models;
using BrareMex.NetStd.Lockers.MobileApp.Models.Core;
using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Xamarin.Essentials;

namespace BrareMex.NetStd.Lockers.MobileApp.ViewModels
{
	public partial class ApiaryListPageViewModel: AbstractViewModel
	{
		/// <summary>
		/// Assigning a new collection re-raises both visibility flags, since they are computed from
		/// its count.
		/// </summary>
		[ObservableProperty]
		[NotifyPropertyChangedFor(nameof(AvailableApiariesVisible))]
		[NotifyPropertyChangedFor(nameof(AddDomainVisible))]
		private ObservableCollection<ApiaryList> apiaryLists = new();
    
		[ObservableProperty]
		private List<Apiary> apiaries;
		/// <summary>
		/// Blocks on the user lookup's Result each time this is read.
		/// </summary>
		public bool IsAccountAdmin => UserFactory.GetCurrentUser(false).Result.IsAdmin;

		[ObservableProperty]
		[NotifyPropertyChangedFor(nameof(AvailableApiariesVisible))]
		[NotifyPropertyChangedFor(nameof(AddDomainVisible))]
		private List<Apiary> availableApiaries = new();
		public bool AddDomainVisible => AvailableApiaries.Count() == 0;
		/// <summary>
		/// True only when nothing is grouped yet but some apiary is available, e.g. 0 groups and 3
		/// available gives true.
		/// </summary>
		public bool AvailableApiariesVisible => ApiaryLists.Count() == 0 && AvailableApiaries.Count() > 0;

		[ObservableProperty]
		private Location location;

		[ObservableProperty]
		private bool isAdmin;

		[ObservableProperty]
		private string lastUpdate;

		/// <summary>
		/// The user's language; a change re-reads every text bound to Id through TranslationConverter.
		/// </summary>
		[ObservableProperty]
		[NotifyPropertyChangedFor(nameof(Id))]
		private string languageId;

		public void Reset()
		{
			
		}
	}

	public class ApiaryList: List<Apiary>
	{
		public string Header { get; set; }
		/// <summary>
		/// Returns the list itself, so bindings reach the items by name next to Header.
		/// </summary>
		public List<Apiary> Apiaries { get => this; }
		public ApiaryList(List<Apiary> apiaries) : base(apiaries) { }
	}
}
