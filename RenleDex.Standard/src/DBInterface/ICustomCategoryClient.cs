/*
 * Extends the repository contract with one call that fetches CustomCategoryItem lists by auth
 * token and a string event id.
 */
using RenleDex.Standard.DB;
using RenleDex.Standard.Model;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RenleDex.Standard.DBInterface
{
    public interface ICustomCategoryClient : IRenleDexDBRepo
    {
        Task<List<CustomCategoryItem>> GetInformationItems(string auth, string eventId);
    }
}
