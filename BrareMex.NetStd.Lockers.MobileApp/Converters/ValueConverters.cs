/*
 * Value converters for XAML bindings. TranslationConverter turns a code given as
 * ConverterParameter into text through TranslationFactory. The others map a bound bool, text,
 * collection or int to a bool, mostly for visibility. All of them are one-way, and their
 * ConvertBack gives null, except InvertBoolConverter, which inverts in both directions.
 */
using System.Collections;
using System.Globalization;
using BrareMex.NetStd.Lockers.MobileApp.Factories;
using Xamarin.Forms;

namespace BrareMex.NetStd.Lockers.MobileApp.Converters;

/// <summary>
/// The text of the ConverterParameter code in the user's language; the bound value is not used.
/// </summary>
public class TranslationConverter : IValueConverter
{
    /// <summary>
    /// Gives Translate a null code when no ConverterParameter is set, since parameter?.ToString()
    /// passes null on.
    /// </summary>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => TranslationFactory.Translate(parameter?.ToString());
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => null;
}

public class InvertBoolConverter : IValueConverter
{
    /// <summary>
    /// Only a boxed true gives false. Null, false and any non-bool value give true, so the string
    /// "true" gives true.
    /// </summary>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => !(value is bool b && b);
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => !(value is bool b && b);
}

public class NotNullToBooleanConverter : IValueConverter
{
    /// <summary>
    /// Tests the text form of the value, so null, an empty string or an object whose ToString is
    /// empty give false. A number 0 gives true, since its text is "0".
    /// </summary>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => !string.IsNullOrEmpty(value?.ToString());
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => null;
}

public class NullToBooleanConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => string.IsNullOrEmpty(value?.ToString());
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => null;
}

public class ListIsNullOrEmptyConverter : IValueConverter
{
    /// <summary>
    /// Takes only one step of the enumerator, so a lazy sequence is not walked to its end, and a
    /// value that is not a collection counts as empty. A string is an IEnumerable too, so "" counts
    /// as empty and "a" does not.
    /// </summary>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => !(value is IEnumerable list && list.GetEnumerator().MoveNext());
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => null;
}

public class ListIsNotNullOrEmptyConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is IEnumerable list && list.GetEnumerator().MoveNext();
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => null;
}

/// <summary>
/// False for a null or empty collection, true when it holds an item.
/// </summary>
public class EmptyCollectionToBooleanConverter : ListIsNotNullOrEmptyConverter
{
}

/// <summary>
/// Visible for any number but zero.
/// </summary>
public class NumberZeroVisibleConverter : IValueConverter
{
    /// <summary>
    /// Tests only a boxed int. A long, a double, a numeric string or null gives false, even when it
    /// holds a non-zero number.
    /// </summary>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is int number && number != 0;
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => null;
}
