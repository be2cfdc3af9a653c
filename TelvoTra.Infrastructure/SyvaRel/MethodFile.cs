/*
 * After the base XML load, every logic entry whose component ID is COMPID_ORGN_INOUT_STRING has
 * its first parameter's type set to TEXT_MULTI_TAB.
 */
namespace SyvaRel
{
    /// <summary>
    /// メソッドデータ
    /// </summary>
    public class MethodFile : FileSavedObject<MethodInfo>
    {
        /// <summary>
        /// ファイルのロード処理を行う
        /// </summary>
        public override void LoadXml()
        {
            base.LoadXml();
            foreach (MethodInfo.LogicInfo info in this.Value.LogicList)
            {
                if (info.ComponentId == MethodInfo.COMPONENT_ID.COMPID_ORGN_INOUT_STRING)
                {
                    // Only index 0 changes, and this repeats on each load.
                    info.ParamList[0].ParamType = MethodInfo.PARAM_TYPE.TEXT_MULTI_TAB;
                }
            }
        }

    }
}
