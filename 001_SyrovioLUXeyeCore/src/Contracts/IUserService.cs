/*
 * Loads and saves the app User and exposes test and special user flags.
 */
using Syrovio.LUXeye.Core.Models.App;

namespace Syrovio.LUXeye.Core.Contracts
{
    public interface IUserService
    {
        User GetUser();

        void SaveUser(User user);

        bool IsTestUser { get; }

        bool IsSpecialUser { get; }
    }
}
