/*
 * Declares two platform-specific members, one that handles a tweet and one that exposes a folder
 * path.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace EventApp.Core
{
    /// <summary>
    /// Platform-specific functions.
    /// </summary>
    public interface INativeService
    {
        void HandleTweet(Tweet tweet);

        string DataFolderPath { get; }
    }
}
