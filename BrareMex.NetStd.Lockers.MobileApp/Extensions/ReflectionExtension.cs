/*
 * Returns the property's first attribute of type T. When the property has none, it returns a new
 * default-constructed T instead of null.
 */
using System.Reflection;

namespace BrareMex.NetStd.Lockers.MobileApp.Extensions;

public static class ReflectionExtension
{
    public static T GetAttribute<T>(this PropertyInfo property) where T : Attribute
    {
        var attribute = (T)property.GetCustomAttributes(typeof(T)).FirstOrDefault();
        if (attribute == null)
        {
            attribute = Activator.CreateInstance<T>();
        }
        return attribute;
    }
}
