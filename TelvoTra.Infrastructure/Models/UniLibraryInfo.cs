/*
 * Holds a name paired with a text value, both freely settable.
 */
namespace TelvoTra.Infrastructure.Models
{
    public class UniLibraryInfo
    {
        public string Name { get; set; }
        public string Text { get; set; }
    }
}
