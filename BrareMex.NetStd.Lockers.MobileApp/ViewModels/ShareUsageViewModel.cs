using System;
using System.Collections.Generic;
using System.Linq;
using BrareMex.NetStd.Lockers.MobileApp.Models;
using CommunityToolkit.Mvvm.ComponentModel;

namespace BrareMex.NetStd.Lockers.MobileApp.ViewModels
{
    /// <summary>
    /// The use step of a new share: openings allowed, end date, comment.
    /// </summary>
    public partial class ShareUsageViewModel : AbstractViewModel
    {
        public List<int> OpeningNumbers { get; } = Enumerable.Range(1, 10).ToList();

        [ObservableProperty]
        int openingNumber = 1;

        [ObservableProperty]
        bool hasMaxDate;

        [ObservableProperty]
        DateTime maxDate = DateTime.Today.AddDays(1);

        [ObservableProperty]
        string comment;
    }
}
