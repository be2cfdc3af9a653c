/*
 * Contract for license registration: initialise, check registration with optional deeper
 * validation and busy-cursor handling, read license and client ID, and record a license.
 */
using System.Threading.Tasks;
using TelvoTra.Infrastructure.Manager;

namespace TelvoTra.Infrastructure.Interfaces
{
    public interface IRegistration
    {
        Task Initialize();
        Task<bool> isRegistered(bool doDeepValidation = false, bool handleBusyCursor = true);
        LicenseInfo GetLicenseInfo();
        string GetClientId();
        Task<LicenseInfo> RegistLicenseInfo(LicenseInfo lic);
        void RegistRegistry(LicenseInfo lic);
        bool isValid { get; }
    }
}
