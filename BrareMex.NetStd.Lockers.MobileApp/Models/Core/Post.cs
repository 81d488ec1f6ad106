/*
 * Observable data model whose private fields become change-notifying public properties through the
 * CommunityToolkit source generator, including a DateTime for when it appears.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System;

namespace BrareMex.NetStd.Lockers.MobileApp.Models.Core;

public partial class Post : AbstractDataModel
{
    [ObservableProperty]
    private string? title;
    
    [ObservableProperty]
    private string? subtitle;
    
    [ObservableProperty]
    private string? picture;

    [ObservableProperty]
    private string? redirectUrl;
    
    [ObservableProperty]
    private DateTime dateTimeAppearance;
}
