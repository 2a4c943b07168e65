/*
 * Imports a profile, a controller or a whole database from a stream the caller supplies.
 */
namespace Syrovio.LUXeye.Core.Contracts
{
    public interface IImportService
    {
        void ImportProfile(System.IO.Stream fileStream);
        
        void ImportController(System.IO.Stream fileStream);

        void ImportDataBase(System.IO.Stream fileStream);
    }
}
