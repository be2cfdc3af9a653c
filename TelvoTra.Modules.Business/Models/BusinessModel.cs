using Prism.Mvvm;

namespace TelvoTra.Modules.Business.Models
{
    /// <summary>
    /// One card of the flow editor: the values of one Element of the business XML, with the form
    /// it is linked to and how the card is drawn.
    /// </summary>
    public class BusinessModel : BindableBase
    {
        private string elementName;
        public string ElementName
        {
            get { return elementName; }
            set { SetProperty(ref elementName, value); }
        }

        private string level;
        public string Level
        {
            get { return level; }
            set { SetProperty(ref level, value); }
        }

        private string seq;
        public string SEQ
        {
            get { return seq; }
            set { SetProperty(ref seq, value); }
        }

        private string name;
        public string Name
        {
            get { return name; }
            set { SetProperty(ref name, value); }
        }

        private string info1;
        public string Info1
        {
            get { return info1; }
            set { SetProperty(ref info1, value); }
        }

        private string info2;
        public string Info2
        {
            get { return info2; }
            set { SetProperty(ref info2, value); }
        }

        private string info3;
        public string Info3
        {
            get { return info3; }
            set { SetProperty(ref info3, value); }
        }

        /// <summary>The UniId of the linked form, 0 for none.</summary>
        private long selectedImageId;
        public long SelectedImageId
        {
            get { return selectedImageId; }
            set { SetProperty(ref selectedImageId, value); }
        }

        private string selectedImageName;
        public string SelectedImageName
        {
            get { return selectedImageName; }
            set { SetProperty(ref selectedImageName, value); }
        }

        private string image;
        public string Image
        {
            get { return image; }
            set { SetProperty(ref image, value); }
        }

        private string foreground;
        public string Foreground
        {
            get { return foreground; }
            set { SetProperty(ref foreground, value); }
        }

        /// <summary>True once the card has been opened in detail mode.</summary>
        private bool forDetailNode;
        public bool ForDetailNode
        {
            get { return forDetailNode; }
            set { SetProperty(ref forDetailNode, value); }
        }
    }
}
