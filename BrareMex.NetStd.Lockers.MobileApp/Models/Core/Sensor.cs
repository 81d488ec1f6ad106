/*
 * Observable data model pairing a sensor's CanFrameType and numeric value with a string field for
 * each; the toolkit's generator turns the fields into notifying properties.
 */
using BrareMex.NetStd.Lockers.MobileApp.WebSocket.Enums;
using CommunityToolkit.Mvvm.ComponentModel;

namespace BrareMex.NetStd.Lockers.MobileApp.Models.Core;

public partial class Sensor : AbstractDataModel
{
    [ObservableProperty]
    private CanFrameType sensorType;

    [ObservableProperty]
    private string? sensorTypeText;
    
    [ObservableProperty]
    private double sensorValue;

    [ObservableProperty]
    private string? sensorValueText;
}
