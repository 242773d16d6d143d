using System;
using System.IO;
using Microsoft.JSInterop;
using RenleDex.Standard.Platforms;

namespace RenleDex.Standard.DB
{
    /// <summary>
    /// What every API client and store needs: the server, the app, the platform and the local
    /// database.
    /// </summary>
    public class DBManagerParams
    {
        /// <summary>
        /// Only set in the browser; null on the device.
        /// </summary>
        public IJSRuntime JSRuntime { get; set; }

        /// <summary>
        /// The RenleDex server with no trailing slash, e.g. http://127.0.0.1:5080. Defaults to the
        /// RENLEDEX_BASE_URL environment variable.
        /// </summary>
        public string BaseUrl { get; set; } = Environment.GetEnvironmentVariable("RENLEDEX_BASE_URL");

        public string AppCode { get; set; }

        public Platform Platform { get; set; }

        /// <summary>
        /// The SQLite file behind the local stores. Defaults to the RENLEDEX_DB_PATH environment
        /// variable, else renledex.db3 in the user's local data folder.
        /// </summary>
        public string DatabasePath { get; set; } = Environment.GetEnvironmentVariable("RENLEDEX_DB_PATH")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "renledex.db3");
    }
}
