/*
 * Base view model that adds a loading flag, a theme-dependent colour choice, JSON serialization
 * and two reflection passes over public properties. One pass restores properties marked Reset to
 * the default stored in their attribute. The other collects properties marked FormPostHttpProperty
 * into name-to-string pairs. The two attribute classes at the end are markers read by these
 * passes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BrareMex.NetStd.Lockers.MobileApp.Extensions;
using BrareMex.NetStd.Lockers.MobileApp.Models.Core;
using CommunityToolkit.Mvvm.ComponentModel;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace BrareMex.NetStd.Lockers.MobileApp.Models;

public partial class AbstractViewModel : AbstractDataModel
{
    private Dictionary<string, object> Datas { get; set; } = new Dictionary<string, object>();
    /// <summary>
    /// The toolkit generates a notifying IsLoading property from this field.
    /// </summary>
    [ObservableProperty]
    public bool isLoading;

    public List<string> translations;

    public void ResetProperties()
    {
        var properties = GetType().GetProperties()
            .Where(prop => Attribute.IsDefined(prop, typeof(ResetAttribute)));
        foreach (var property in properties)
        {
            var attribute = property.GetAttribute<ResetAttribute>();
            // The value comes from the attribute argument, so it must match the property type or
            // SetValue throws.
            property.SetValue(this, attribute?.DefaultValue);
        }
    }

    /// <summary>
    /// The colour of the app's current theme.
    /// </summary>
    public Color GetColorForTheme(Color lightColor, Color darkColor)
    {
        // Only an explicit Dark user choice picks darkColor; Unspecified and Light both return
        // lightColor.
        return Application.Current.UserAppTheme == OSAppTheme.Dark ? darkColor : lightColor;
    }

    public virtual string ConvertToJson()
    {
        return JsonConvert.SerializeObject(this);
    }

    public Dictionary<string, string> ToDictionary()
    {
        var returnDictionnary = new Dictionary<string, string>();
        var properties = GetType().GetProperties()
            .Where(prop => Attribute.IsDefined(prop, typeof(FormPostHttpPropertyAttribute)));
        foreach (var property in properties)
        {
            // A null property value is stored as a null entry rather than skipped.
            returnDictionnary.Add(property.Name, property?.GetValue(this)?.ToString());
        }

        return returnDictionnary;
    }
}

public class FormPostHttpPropertyAttribute : Attribute
{
}

public class ResetAttribute : Attribute
{
    public object DefaultValue;
    public ResetAttribute(object defaultValue)
    {
        this.DefaultValue = defaultValue;
    }
}
