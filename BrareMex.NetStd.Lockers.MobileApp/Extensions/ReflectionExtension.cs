using System.Reflection;

namespace BrareMex.NetStd.Lockers.MobileApp.Extensions;

public static class ReflectionExtension
{
    /// <summary>
    /// Never returns null. If the attribute is absent, it returns a new default T, which needs a
    /// parameterless constructor.
    /// </summary>
    public static T GetAttribute<T>(this System.Reflection.PropertyInfo type) where T : Attribute
    {
        var newAttributes = (T)type.GetCustomAttributes(typeof(T)).FirstOrDefault();
        if (newAttributes == null)
        {
            newAttributes = Activator.CreateInstance<T>();
        }
        return newAttributes;
    }
}
