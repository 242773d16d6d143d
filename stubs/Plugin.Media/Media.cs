// Stand-in for Plugin.Media: the photo picker and the camera are the host's. Each call waits until the
// host answers it with the path of an image file (or null when the user cancels).
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static IMedia Current { get; set; } = new MediaImplementation();
    }

    public class MediaImplementation : IMedia
    {
        TaskCompletionSource<string> open;

        public bool IsCameraAvailable { get; set; } = true;
        public bool IsPickPhotoSupported { get; set; } = true;

        /// <summary>"gallery" or "camera" while the host has to answer, else null.</summary>
        public string Open { get; private set; }

        public Task<bool> Initialize() => Task.FromResult(true);

        /// <summary>
        /// The options are ignored here, so the host's file comes back as it is, while Plugin.Media
        /// applies PhotoSize and CompressionQuality to the picked photo.
        /// </summary>
        public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null) => Ask("gallery");

        /// <summary>
        /// The options are ignored here too, so nothing is resized, named, put in Directory or
        /// saved to the album, as Plugin.Media does from them.
        /// </summary>
        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options) => Ask("camera");

        /// <summary>The host's answer to the open picker or camera.</summary>
        public void Answer(string path)
        {
            var pending = open;
            open = null;
            Open = null;
            pending?.TrySetResult(path);
        }

        async Task<MediaFile> Ask(string kind)
        {
            open = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
            Open = kind;
            var path = await open.Task;
            return path == null ? null : new MediaFile(path);
        }
    }
}

namespace Plugin.Media.Abstractions
{
    public interface IMedia
    {
        bool IsCameraAvailable { get; }
        bool IsPickPhotoSupported { get; }
        Task<bool> Initialize();
        Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null);
        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
    }

    public class MediaFile : IDisposable
    {
        public MediaFile(string path) { Path = path; }

        public string Path { get; }

        public Stream GetStream() => File.OpenRead(Path);

        public void Dispose() { }
    }

    public enum PhotoSize { Small, Medium, Large, Full, Custom, MaxWidthHeight }

    public enum CameraDevice { Rear, Front }

    public class PickMediaOptions
    {
        public int CompressionQuality { get; set; } = 100;
        public PhotoSize PhotoSize { get; set; }
        public bool SaveMetaData { get; set; } = true;
    }

    public class StoreCameraMediaOptions
    {
        public CameraDevice DefaultCamera { get; set; }
        public bool SaveToAlbum { get; set; }
        public string Directory { get; set; }
        public string Name { get; set; }
        public PhotoSize PhotoSize { get; set; }
        public int CompressionQuality { get; set; } = 100;
        public bool SaveMetaData { get; set; } = true;
    }
}
