/*
 * Holds a group's name and its maximum locker number as observable fields that raise change
 * notifications for binding.
 */
using BrareMex.NetStd.Lockers.MobileApp.Utilities;
using CommunityToolkit.Mvvm.ComponentModel;
using System.ComponentModel;

namespace BrareMex.NetStd.Lockers.MobileApp.Models.Core;

public partial class ApiaryGroup:AbstractDataModel, INotifyPropertyChanged
{
    [ObservableProperty]
    private string name;
    [ObservableProperty]
    private int lockerNumberMax;
}
