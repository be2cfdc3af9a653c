using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Serialization;
using TelvoTra.Infrastructure.Notifications;

namespace SyvaRel
{
    public partial class FormInfo : RollbackableModel, IUniObject
    {
        /// <summary>
        /// A note left on the form at a place on its canvas, with the replies written to it.
        /// </summary>
        [XmlRoot("FlowMemo")]
        public class FlowMemo : RollbackableModel
        {
            /// <summary>
            /// Not written to XML, so a loaded memo has no parent until SetupParent runs.
            /// </summary>
            private FormInfo _ParentForm;
            [XmlIgnore]
            public FormInfo ParentForm
            {
                get => _ParentForm;
                set => SetProperty(v => _ParentForm = v, _ParentForm, value);
            }

            private long _MemoId;
            [XmlAttribute]
            public long MemoId
            {
                get => _MemoId;
                set => SetProperty(v => _MemoId = v, _MemoId, value);
            }

            private string _Author;
            [XmlAttribute]
            public string Author
            {
                get => _Author;
                set => SetProperty(v => _Author = v, _Author, value);
            }

            private double _Left;
            [XmlAttribute]
            public double Left
            {
                get => _Left;
                set => SetProperty(v => _Left = v, _Left, value);
            }

            private double _Top;
            [XmlAttribute]
            public double Top
            {
                get => _Top;
                set => SetProperty(v => _Top = v, _Top, value);
            }

            private double _Width;
            [XmlAttribute]
            public double Width
            {
                get => _Width;
                set => SetProperty(v => _Width = v, _Width, value);
            }

            private double _Height;
            [XmlAttribute]
            public double Height
            {
                get => _Height;
                set => SetProperty(v => _Height = v, _Height, value);
            }

            private ObservableCollection<FlowMemoReply> _FlowMemoReplyList;
            [XmlElement("FlowMemoReply")]
            public ObservableCollection<FlowMemoReply> FlowMemoReplyList
            {
                get => _FlowMemoReplyList;
                set => SetProperty(ref _FlowMemoReplyList, value);
            }

            public FlowMemo()
            {
                // XmlSerializer runs this constructor before reading attributes, so a stored
                // MemoId replaces the generated one. Author starts as an empty string, not null.
                MemoId = Util.GenerateUniId();
                Author = "";
                FlowMemoReplyList = new ObservableCollection<FlowMemoReply>();
            }

            /// <summary>
            /// A copy with the same id that shares nothing with this memo but its values.
            /// </summary>
            public FlowMemo Clone()
            {
                // ParentForm and Rollbacker are copied as references. Only the reply list is
                // rebuilt, with each reply cloned.
                var cloned = (FlowMemo)MemberwiseClone();
                cloned.FlowMemoReplyList = new ObservableCollection<FlowMemoReply>(FlowMemoReplyList.Select(r => r.Clone()));
                return cloned;
            }

            public void SetupParent(FormInfo parent)
            {
                ParentForm = parent;
                // Set before the replies are visited, because each reply takes this memo's
                // Rollbacker. A null parent leaves the memo and its replies with no Rollbacker.
                Rollbacker = parent?.Rollbacker;
                foreach (var reply in FlowMemoReplyList)
                    reply.SetupParent(this);
            }

            protected internal override void MarkSaved()
            {
                base.MarkSaved();
                Util.MarkSaved(FlowMemoReplyList);
            }

            public override bool CheckDirty()
            {
                return IsDirty || Util.CheckDirty(FlowMemoReplyList);
            }

            public override void FinishInitialization()
            {
                // Observers are subscribed and replies finished before MarkSaved, so values loaded
                // so far are not reported as unsaved changes.
                this.SubscribeObserver(FlowMemoReplyList);
                foreach (var reply in FlowMemoReplyList)
                    reply.FinishInitialization();
                MarkSaved();
            }
        }

        /// <summary>
        /// One answer written to a memo, with when it was written.
        /// </summary>
        [XmlRoot("FlowMemoReply")]
        public class FlowMemoReply : RollbackableModel
        {
            private string _Author;
            [XmlAttribute]
            public string Author
            {
                get => _Author;
                set => SetProperty(v => _Author = v, _Author, value);
            }

            private string _Text;
            [XmlAttribute]
            public string Text
            {
                get => _Text;
                set => SetProperty(v => _Text = v, _Text, value);
            }

            private DateTime _Date;
            [XmlAttribute]
            public DateTime Date
            {
                get => _Date;
                set => SetProperty(v => _Date = v, _Date, value);
            }

            public FlowMemoReply Clone()
            {
                // Author, Text and Date are strings and a DateTime, so a field copy leaves none of
                // them shared in a mutable way.
                return (FlowMemoReply)MemberwiseClone();
            }

            public void SetupParent(FlowMemo parent)
            {
                // A reply keeps no reference to its memo. It only takes the memo's Rollbacker,
                // which is null when parent is null.
                Rollbacker = parent?.Rollbacker;
            }
        }
    }
}
