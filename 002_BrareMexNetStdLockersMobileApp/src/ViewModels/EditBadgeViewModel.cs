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
		/// Edits to the collection notify bound lists; replacing the property raises no event.
		/// </summary>
		public ObservableCollection<Badge> Badges { get; set; } = new();

	}
}
