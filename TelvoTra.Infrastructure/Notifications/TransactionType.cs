/*
 * Two transaction directions, Buy as 0 and Sell as 1.
 */
namespace TelvoTra.Infrastructure.Notifications
{
    public enum TransactionType
    {
        Buy,
        Sell
    }
}
