using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Processing;

namespace BrareMex.NetStd.Lockers.MobileApp.Extensions;

public static class ImageExtension
{
    /// <summary>
    /// Resized to width x height; the output format follows the extension of path.
    /// </summary>
    public static void ResizeAndSave(string path, Stream stream, int width, int height)
    {
        using (var image = SixLabors.ImageSharp.Image.Load(stream))
        {
            image.Mutate(x => x.Resize(width, height));
            image.Save(path);
        }
    }
}
