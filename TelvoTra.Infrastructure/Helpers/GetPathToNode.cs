using System.Linq;
using System.Xml.Linq;

namespace TelvoTra.Infrastructure.Helpers
{
    /// <summary>
    /// Where a node of the business flow stands, written as the names from the top.
    /// </summary>
    public static class GetPathToNode
    {
        public const string Separator = " > ";

        /// <summary>
        /// The Name attributes from below the root down to the element, joined by Separator; the
        /// root element itself gives an empty path, and so does null.
        /// </summary>
        public static string GetPathToNodeWithoutRoot(XElement element)
        {
            if (element == null)
            {
                return string.Empty;
            }
            var names = element.AncestorsAndSelf().Reverse().Skip(1).Select(e => (string)e.Attribute("Name"));
            return string.Join(Separator, names);
        }
    }
}
