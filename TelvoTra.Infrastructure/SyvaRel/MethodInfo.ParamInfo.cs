/*
 * Holds one parameter of a logic step: its type, two target ids and a text value, all serialized
 * as attributes of a Param element. SetupParent links it to its owning step and copies that step's
 * Rollbacker, and UniIdExists answers id lookups made by the step.
 */
using System;
using System.Windows.Forms;
using System.Xml.Serialization;
using TelvoTra.Infrastructure.Notifications;

namespace SyvaRel
{
    public partial class MethodInfo
    {
        [Serializable]
        [XmlRoot("Param")]
        public class ParamInfo : RollbackableModel
        {
		/// <summary>
		/// Not written to XML and not set by the constructor; it stays null until SetupParent
		/// assigns it.
		/// </summary>
		private LogicInfo _ParentLogic;
		[XmlIgnore]
		public LogicInfo ParentLogic
		{
			get { return _ParentLogic; }
			set { SetProperty(val => _ParentLogic = val, _ParentLogic, value); }
		}

		private long _UniId;
            [XmlAttribute]
            public long UniId
            {
                get { return _UniId; }
                set { SetProperty(val => _UniId = val, _UniId, value); }
            }


            private PARAM_TYPE _ParamType;
            [XmlIgnore]
            public PARAM_TYPE ParamType
            {
                get { return _ParamType; }
                set { SetProperty(val => _ParamType = val, _ParamType, value); }
            }

            /// <summary>
            /// XML stores the type as a byte attribute named ParamType. The setter casts any byte
            /// back, including values that have no enum name.
            /// </summary>
            [XmlAttribute("ParamType")]
            public byte ParamTypeByte
            {
                get { return (byte)ParamType; }
                set { ParamType = (PARAM_TYPE)value; }
            }

            private long _TargetId1;
            [XmlAttribute]
            public long TargetId1
            {
                get { return _TargetId1; }
                set { SetProperty(val => _TargetId1 = val, _TargetId1, value); }
            }

            private long _TargetId2;
            [XmlAttribute]
            public long TargetId2
            {
                get { return _TargetId2; }
                set { SetProperty(val => _TargetId2 = val, _TargetId2, value); }
            }

            private string _Text;
            [XmlAttribute]
            public string Text
            {
                get { return _Text; }
                set { SetProperty(val => _Text = val, _Text, value); }
            }

            #region コンストラクタ
            /// <summary>
            /// New parameters get a fresh id, the unknown type, zero targets and empty text.
            /// </summary>
            public ParamInfo()
            {
                UniId = Util.GenerateUniId();
                ParamType = PARAM_TYPE.UNKNOWN;
                TargetId1 = 0;
                TargetId2 = 0;
                Text = "";
            }
            #endregion

            public void SetupParent(LogicInfo parent)
            {
                ParentLogic = parent;
                // Passing null clears both the parent and the Rollbacker.
                Rollbacker = parent?.Rollbacker;
            }

            public bool UniIdExists(long uniId)
            {
                // An id of zero never matches, even when this parameter's own UniId is zero.
                if (uniId != 0 && UniId == uniId)
                {
                    return true;
                }

                return false;
            }
        }
    }
}
