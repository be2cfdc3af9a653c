/*
 * Describes one step of a method's logic list and keeps it serializable to XML as a Logic element
 * with Param children. Every property setter goes through the base SetProperty. ParamList holds
 * the step's ParamInfo entries, and SetupParent, FinishInitialization, MarkSaved and CheckDirty
 * each handle the step itself before walking those entries. SetupParent passes the owning method's
 * Rollbacker down, so the step and its parameters hold the same Rollbacker reference as the
 * method.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;
using System.Xml.Serialization;
using TelvoTra.Infrastructure.Notifications;

namespace SyvaRel
{
    public partial class MethodInfo
    {
        /// <summary>
        /// A step keeps its component id, display name, explanation text, indent, colour and
        /// ordered parameters. Either the IsComment flag or the comment component id marks it as a
        /// comment step, and the method's binary form leaves out steps marked either way.
        /// </summary>
        [Serializable]
        [XmlRoot("Logic")]
        public class LogicInfo : RollbackableModel
        {
            /// <summary>
            /// This back-reference is excluded from XML and is left unset by the constructor, so it
            /// stays null until SetupParent assigns it.
            /// </summary>
            private MethodInfo _ParentMethod;
            [XmlIgnore]
            public MethodInfo ParentMethod
            {
                get { return _ParentMethod; }
                set { SetProperty(val => _ParentMethod = val, _ParentMethod, value); }
            }

            private bool _IsComment;
            [XmlAttribute]
            public bool IsComment
            {
                get { return _IsComment; }
                set { SetProperty(val => _IsComment = val, _IsComment, value); }
            }

            [XmlIgnore]
            public bool IsCommentComponent
            {
                // True only for a step with a non-zero UniId whose component is the comment
                // component; the IsComment flag is not consulted here.
                get { return UniId != 0 && ComponentId == COMPONENT_ID.COMPID_SYTX_COMMENT; }
            }

            /// <summary>
            /// Public nullable field, left null by the constructor and not written to XML.
            /// </summary>
            [XmlIgnore]
            public long? Order = null;

            private long _UniId;
            [XmlAttribute]
            public long UniId
            {
                get { return _UniId; }
                set { SetProperty(val => _UniId = val, _UniId, value); }
            }

            private byte _MajorVersion;
            [XmlAttribute]
            public byte MajorVersion
            {
                get { return _MajorVersion; }
                set { SetProperty(val => _MajorVersion = val, _MajorVersion, value); }
            }

            private byte _MinorVersion;
            [XmlAttribute]
            public byte MinorVersion
            {
                get { return _MinorVersion; }
                set { SetProperty(val => _MinorVersion = val, _MinorVersion, value); }
            }

            private COMPONENT_ID _ComponentId;
            [XmlIgnore]
            public COMPONENT_ID ComponentId
            {
                get { return _ComponentId; }
                set { SetProperty(val => _ComponentId = val, _ComponentId, value); }
            }

            /// <summary>
            /// XML carries the component as a plain uint attribute named ComponentId because
            /// ComponentId itself is ignored by the serializer. The setter casts any number back
            /// without a range check, so an unlisted value becomes an enum value with no name.
            /// </summary>
            [XmlAttribute("ComponentId")]
            public uint ComponentIdInt
            {
                get { return (uint)ComponentId; }
                set { ComponentId = (COMPONENT_ID)value; }
            }

            private string _Name;
            [XmlAttribute]
            public string Name
            {
                get { return _Name; }
                set { SetProperty(val => _Name = val, _Name, value); }
            }

            private string _ComponentName;
            [XmlAttribute]
            public string ComponentName
            {
                get { return _ComponentName; }
                set { SetProperty(val => _ComponentName = val, _ComponentName, value); }
            }

            private bool _AutoExplanation;
            [XmlAttribute]
            public bool AutoExplanation
            {
                get { return _AutoExplanation; }
                set { SetProperty(val => _AutoExplanation = val, _AutoExplanation, value); }
            }

            private string _Explanation;
            [XmlAttribute]
            public string Explanation
            {
                get { return _Explanation; }
                set { SetProperty(val => _Explanation = val, _Explanation, value); }
            }

		private int _Indent;
		[XmlAttribute]
		public int Indent
		{
			get { return _Indent; }
			set { SetProperty(val => _Indent = val, _Indent, value); }
		}

		private int _ForegroundColor;
		[XmlAttribute]
		public int ForegroundColor
		{
			get { return _ForegroundColor; }
			set { SetProperty(val => _ForegroundColor = val, _ForegroundColor, value); }
		}

		private bool _IsError;
		[XmlIgnore]
		public bool IsError
		{
			get { return _IsError; }
			set { SetProperty(val => _IsError = val, _IsError, value); }
		}

		#region パラメータリスト
		/// <summary>
		/// XmlElement on the collection writes each parameter as a repeated Param child directly
		/// under Logic, with no wrapping element; list order is the parameter order.
		/// </summary>
		[XmlElement("Param")]
            public ObservableCollection<ParamInfo> ParamList;
            #endregion

            #region コンストラクタ
            /// <summary>
            /// A new step gets a fresh id from Util.GenerateUniId, the unknown component, empty
            /// strings, indent 0 and black text. When the step is loaded from XML, attributes that
            /// are present replace these values.
            /// </summary>
            public LogicInfo()
            {
                IsComment = false;
                UniId = Util.GenerateUniId();
                MajorVersion = 0;
                MinorVersion = 0;
                ComponentId = COMPONENT_ID.COMPID_UNKNOWN;
                Name = "";
                ComponentName = "";
                AutoExplanation = true;
                Explanation = "";
                Indent = 0;
                ForegroundColor = Colors.Black.ToArgb();
                IsError = false;
                ParamList = new ObservableCollection<ParamInfo>();
            }
            #endregion

            // 保存済み変更マークを付ける
            protected internal override void MarkSaved()
            {
                // Marks the step itself first, then every parameter.
                base.MarkSaved();

                Util.MarkSaved(ParamList);
            }

            public override bool CheckDirty()
            {
                // The step is dirty if it changed itself or if any parameter reports dirty.
                return IsDirty
                    || Util.CheckDirty(ParamList);
            }

            public override void FinishInitialization()
            {
                // Subscribes to the parameter collection and finishes each parameter. MarkSaved
                // comes last, so the step and its parameters start out not dirty.
                this.SubscribeObserver(ParamList);

                foreach (var param in ParamList)
                {
                    param.FinishInitialization();
                }

                MarkSaved();
            }

            public byte[] GetParamIdBytes()
            {
                // Packs each parameter UniId as 8 BitConverter bytes, in the machine's byte order,
                // at offset i*8. Three parameters give a 24-byte array, and an empty list gives an
                // empty one.
                byte[] wLstByeData = new byte[ParamList.Count * 8];

                for (int i = 0; i < ParamList.Count; i++)
                {
                    BitConverter.GetBytes(ParamList[i].UniId).CopyTo(wLstByeData, i * 8);
                }

                return wLstByeData;
            }

            public void SetupParent(MethodInfo method)
            {
                ParentMethod = method;
                // A null method leaves the Rollbacker null. Parameters are linked after this, so
                // each copies the Rollbacker just assigned.
                Rollbacker = method?.Rollbacker;

                foreach (var param in ParamList)
                {
                    param.SetupParent(this);
                }
            }

            public bool UniIdExists(long uniId)
            {
                // Zero never matches; otherwise the step's own id is checked before its
                // parameters' ids.
                if (uniId == 0)
                {
                    return false;
                }

                if (uniId == UniId)
                {
                    return true;
                }

                if (ParamList.Any(p => p.UniIdExists(uniId)))
                {
                    return true;
                }

                return false;
            }
        }
    }
}
