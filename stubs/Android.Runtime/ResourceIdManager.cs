// Stands in for Android's Mono.Android ResourceIdManager. On a phone it copies the app's resource ids into
// the Resource classes of the libraries it uses; no library here carries one, so there is nothing to copy.
namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        public static void UpdateIdValues()
        {
        }
    }
}
