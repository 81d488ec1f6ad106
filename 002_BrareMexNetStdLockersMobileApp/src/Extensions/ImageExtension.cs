using SixLabors.ImageSharp;

namespace BrareMex.NetStd.Lockers.MobileApp.Extensions;

public static class ImageExtension
{
    /// <summary>
    /// The output format follows the extension of path.
    /// </summary>
    public static void ResizeAndSave(string path, Stream stream, int width, int height)
    {
        using (var image = SixLabors.ImageSharp.Image.Load(stream, out var format))
        {
            image.Save(path);
        }
    }
}
