// Stand-in for the Xam.Plugin.Media package (Plugin.Media): this device has no camera; picking a
// photo returns the first picture (by name) in the folder that PHOTO_PICKER_DIR names, and nothing
// when it is unset or empty.
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static Media Current { get; } = new Media();
    }

    public class Media
    {
        public bool IsCameraAvailable => false;

        public bool IsTakePhotoSupported => false;

        public Task<bool> Initialize() => Task.FromResult(true);

        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
        {
            throw new NotSupportedException("No camera available.");
        }

        public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null)
        {
            var folder = Environment.GetEnvironmentVariable("PHOTO_PICKER_DIR");
            var path = folder == null || !Directory.Exists(folder) ? null : Directory.GetFiles(folder).OrderBy(f => f).FirstOrDefault();
            return Task.FromResult(path == null ? null : new MediaFile(path));
        }
    }
}

namespace Plugin.Media.Abstractions
{
    public enum PhotoSize { Small, Medium, Large, Full, Custom }

    public class PickMediaOptions
    {
        public PhotoSize PhotoSize { get; set; }
        public int CustomPhotoSize { get; set; }
        public int CompressionQuality { get; set; }
    }

    public class StoreCameraMediaOptions : PickMediaOptions
    {
    }

    public class MediaFile
    {
        public MediaFile(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public Stream GetStream() => File.OpenRead(Path);
    }
}
