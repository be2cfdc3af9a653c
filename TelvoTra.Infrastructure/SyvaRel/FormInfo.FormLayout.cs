/*
 * Reports whether an id belongs to a form layout or to any of its control layouts, and makes
 * copies of a layout. Each copy gets a fresh id and its own lists and image bytes.
 */
using System.Linq;
using System.Xml.Serialization;
using TelvoTra.Infrastructure.Notifications;
using System.Collections.ObjectModel;

namespace SyvaRel {
    public partial class FormInfo : RollbackableModel, IUniObject {
        public partial class FormLayout : RollbackableModel {
            public bool UniIdExists(long uniId) {
                // 0は存在しないことにする
                if (uniId == 0) {
                    return false;
                }
                if (uniId == LayoutId) {
                    return true;
                }
                if (ControlLayoutList.Any(c => c.UniIdExists(uniId))) {
                    return true;
                }
                return false;
            }

            public FormLayout Clone() {
                FormLayout newFormLayout = (FormLayout)this.MemberwiseClone();
                // MemberwiseClone kept the source's id, so the copy gets a new one. Both lists are
                // rebuilt so the copy's edits stay out of the source, and null entries stay null.
                newFormLayout.LayoutId = Util.GenerateUniId();
                newFormLayout.BrushPatternList = new ObservableCollection<BrushPattern>(this.BrushPatternList.Select(p => p?.Clone()));
                newFormLayout.ControlLayoutList = new ObservableCollection<ControlLayout>(this.ControlLayoutList.Select(l => l?.Clone()));
                newFormLayout.PictImage = (byte[])this.PictImage?.Clone();
                newFormLayout.Thumbnail = this.Thumbnail?.Clone();
                return newFormLayout;
            }

            public enum PICT_ALIGN_TYPE : byte {
                NONE,
                TILE,
                STRETCH
            }
        }
    }
}
