// Backend stand-in: the RenleDex API calls (Participant, Gamification, Analytics).
using Microsoft.AspNetCore.Builder;

namespace Server
{
    public static class RenleDexApi
    {
        public static void Map(WebApplication app, DataStore data)
        {
        }
    }
}
