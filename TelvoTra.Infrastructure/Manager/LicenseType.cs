/*
 * License kinds numbered from 1, so a default value of 0 matches no member.
 */
using TelvoTra.Infrastructure.Notifications;

namespace TelvoTra.Infrastructure.Manager
{
    public enum LicenseType
    {
        WindowsPlayer = 1,
        WindowsStudio = 2,
        WindowsFlow = 3,
    }
}
