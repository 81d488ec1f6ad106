/*
 * Builds the upload target for a picked media file. The new path keeps the original extension but
 * replaces the name with a fresh GUID inside the upload image folder.
 */
using BrareMex.NetStd.Lockers.MobileApp.Models;
using Humanizer;
using Plugin.Media.Abstractions;
using System;
using System.IO;

namespace BrareMex.NetStd.Lockers.MobileApp.ViewModels
{
    public class MediaFileViewModel
    {
        public MediaFile MediaFile { get; set; }

        public string Filepath { get; set; }

        public static MediaFileViewModel GenerateUploadMediaFile(MediaFile mediaFile)
        {
            // Returns null for a missing file or an empty path, so callers must check the result.
            if (mediaFile == default || string.IsNullOrEmpty(mediaFile?.Path))
            {
                return null;
            }
            // The GUID's dashes are stripped, giving 32 hex characters plus the extension, such as
            // ".jpg".
            string filename = string.Format("{0}{1}", Guid.NewGuid().ToString().Replace("-", string.Empty), Path.GetExtension(mediaFile.Path));
            // "/a/b/photo.jpg" becomes "<upload folder>/photo.jpg". The return statement then
            // keeps only its directory and joins it with the GUID name.
            string filepath = mediaFile.Path.Replace(Path.GetDirectoryName(mediaFile.Path), Constants.GetUploadImageFolder());

            return new MediaFileViewModel()
            {
                MediaFile = mediaFile,
                Filepath = Path.Combine(Path.GetDirectoryName(filepath), filename)
            };
        }
    }
}
