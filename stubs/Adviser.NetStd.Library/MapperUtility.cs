// Stands in for the Adviser.NetStd.Library package: copies the same-named public properties of one object onto another.
using System.Reflection;

namespace Adviser.NetStd.Library.Utilities
{
    public static class MapperUtility<TFrom, TTo>
    {
        // A property is copied when the source can read it, the target can write it and the value fits;
        // names listed in ignored are left as they are.
        public static void Map(TFrom from, TTo to, IEnumerable<string>? ignored = null)
        {
            if (from == null || to == null) return;
            foreach (var source in from.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!source.CanRead || source.GetIndexParameters().Length > 0 || ignored?.Contains(source.Name) == true) continue;
                var target = to.GetType().GetProperty(source.Name, BindingFlags.Public | BindingFlags.Instance);
                if (target == null || target.SetMethod?.IsPublic != true || target.GetIndexParameters().Length > 0
                    || !target.PropertyType.IsAssignableFrom(source.PropertyType)) continue;
                target.SetValue(to, source.GetValue(from));
            }
        }
    }
}
