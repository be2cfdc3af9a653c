using System.Linq;

namespace SyvaRel
{
    /// <summary>
    /// フォームデータ
    /// </summary>
    public class FormFile : FileSavedObject<FormInfo>
    {
        /// <summary>
        /// The active layout is not saved, so a loaded form starts on its first layout.
        /// </summary>
        public override void LoadXml()
        {
            base.LoadXml();
            this.Value.ActiveLayout = this.Value.LayoutList.FirstOrDefault();
        }
    }
}
