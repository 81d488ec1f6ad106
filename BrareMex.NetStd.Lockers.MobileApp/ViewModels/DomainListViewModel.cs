using BrareMex.NetStd.Lockers.MobileApp.Models;
using BrareMex.NetStd.Lockers.MobileApp.Models.DataModels;
using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.ObjectModel;

namespace BrareMex.NetStd.Lockers.MobileApp.ViewModels
{
    public partial class DomainListViewModel : AbstractViewModel
    {
        /// <summary>
        /// The collection is created once here, so bindings see items added or removed without a
        /// property change.
        /// </summary>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(NotActivated))]
        public ObservableCollection<EmailAddress> domains = new ObservableCollection<EmailAddress>();

        /// <summary>
        /// The warning of the first address not yet activated, null when all are.
        /// </summary>
        public string? NotActivated => Domains.FirstOrDefault(d => !d.Enabled)?.NotActivated;

        /// <summary>
        /// Starts with an empty domain list.
        /// </summary>
        public DomainListViewModel()
        {
        }
    }
}
