/*
 * Carries a user's license details between registry, registration dialog and license service.
 */
namespace TelvoTra.Infrastructure.Manager
{
    public class LicenseInfo
    {
        public string Email { get; set; }

        public string Name { get; set; }

        public string CompanyName { get; set; }

        public string ValidationCode { get; set; }
    }
}
