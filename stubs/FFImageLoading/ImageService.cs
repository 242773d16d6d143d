// Stand-in for FFImageLoading: the image service keeps the configuration the app gives it (no images are
// loaded here), with the MD5 helper interface and the cache-key sanitizer.
using System.IO;
using System.Linq;
using FFImageLoading.Config;

namespace FFImageLoading
{
    public class ImageService
    {
        public static ImageService Instance { get; } = new ImageService();

        public Configuration Config { get; private set; }

        public void Initialize(Configuration configuration)
        {
            Config = configuration;
        }
    }

    public static class StringExtensions
    {
        /// <summary>Keeps letters and digits only, so the key can name a cache file.</summary>
        public static string ToSanitizedKey(this string key)
        {
            return new string(key.Where(char.IsLetterOrDigit).ToArray());
        }
    }
}

namespace FFImageLoading.Config
{
    using FFImageLoading.Helpers;

    public class Configuration
    {
        public bool ExecuteCallbacksOnUIThread { get; set; }
        public IMD5Helper MD5Helper { get; set; }
    }
}

namespace FFImageLoading.Helpers
{
    public interface IMD5Helper
    {
        string MD5(Stream stream);
        string MD5(string input);
    }
}
