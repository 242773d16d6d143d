using System.Threading.Tasks;

namespace RenleDex.Forms.Interfaces
{
    /// <summary>
    /// The platform's gallery or camera ("Gallery", "Camera"): the path of the chosen photo.
    /// </summary>
    public interface IMediaHandler
    {
        Task<string> StartMediaActivity(string source);
        Task<byte[]> GetFileBytes(string path);
    }
}
