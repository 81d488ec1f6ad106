// Stands in for the Plugin.Media package: the picked or taken media file, named by its path.
namespace Plugin.Media.Abstractions
{
    public class MediaFile
    {
        public MediaFile(string path) => Path = path;
        public string Path { get; }
    }
}
