/*
 * Contract for an object carrying a 64-bit UniId.
 */
namespace SyvaRel
{
    public interface IUniObject
    {
        long UniId { get; }
    }
}
