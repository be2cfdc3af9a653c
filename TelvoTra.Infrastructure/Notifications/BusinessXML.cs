/*
 * Bundles XML tree-view state: a document, the selected element, whether a tree item is selected,
 * and two tree sources.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;

namespace TelvoTra.Infrastructure.Notifications
{
    #region BusinessXML
    public class BusinessXML
    {
        public XElement SelectedElement { get; set; }
        public bool TreeViewItemIsSelected { get; set; }
        public IEnumerable TreeViewSource { get; set; }
        public IEnumerable<XElement> TreeViewSourceTest { get; set; }
        public XDocument Document { get; set; }
    }
    #endregion
}
