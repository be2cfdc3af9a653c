using System;
using System.Collections.ObjectModel;
using System.Linq;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using TelvoTra.Infrastructure.Notifications;
using static SyvaRel.FormInfo;

namespace TelvoTra.Modules.Designer.ViewModels
{
    /// <summary>
    /// The memos of the selected form: a new memo is placed where the canvas says (a drop point,
    /// or a free place on asking it through RequestMemoLocationEvent), and replies are written to
    /// them under the user's name.
    /// </summary>
    public class MemoViewModel : BindableBase
    {
        private readonly IEventAggregator _ea;
        private FormModel _Form;
        private ObservableCollection<FlowMemo> _Memos;
        private FlowMemo _SelectedMemo;

        public ObservableCollection<FlowMemo> Memos
        {
            get => _Memos;
            set => SetProperty(ref _Memos, value);
        }

        public FlowMemo SelectedMemo
        {
            get => _SelectedMemo;
            set => SetProperty(ref _SelectedMemo, value);
        }

        /// <summary>
        /// Asks the canvas for the memo icon's size; its answer, CreatingMemoEvent without a place,
        /// creates the memo at the first free place.
        /// </summary>
        public DelegateCommand CreateMemoCommand { get; }

        public string Author { get; set; } = Environment.UserName;

        public MemoViewModel(IEventAggregator ea)
        {
            _ea = ea;
            CreateMemoCommand = new DelegateCommand(() => _ea.GetEvent<RequestMemoLocationEvent>().Publish(), () => _Form != null);
            _ea.GetEvent<FormSelectedEvent>().Subscribe(FormSelected);
            _ea.GetEvent<ProjectSelectedEvent>().Subscribe(_ => FormSelected(null));
            _ea.GetEvent<MemoSelectedEvent>().Subscribe(memo => SelectedMemo = memo);
            _ea.GetEvent<CreatingMemoEvent>().Subscribe(CreateMemo);
        }

        private void FormSelected(FormModel form)
        {
            _Form = form;
            Memos = form?.Form?.Value?.FlowMemoList;
            CreateMemoCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Creates the memo as one undo step, then selects it here and on the canvas.
        /// </summary>
        private void CreateMemo((System.Windows.Point? location, System.Windows.Size size) request)
        {
            if (_Form == null)
            {
                return;
            }
            FlowMemo memo;
            using (_Form.Form.Value.Rollbacker?.CreateCommandGroup("CreateMemo"))
            {
                memo = request.location.HasValue
                    ? _Form.CreateMemoAt(request.location.Value, Author)
                    : _Form.CreateMemoAt(request.size, Author);
            }
            SelectedMemo = memo;
            RequestNotifySelectionChanged();
        }

        /// <summary>
        /// Adds a reply to the memo at index in the list.
        /// </summary>
        public void CreateNewReplyFor(int index, string text)
        {
            var memo = Memos?.ElementAtOrDefault(index);
            if (memo == null)
            {
                return;
            }
            var reply = new FlowMemoReply { Author = Author, Text = text, Date = DateTime.Now };
            reply.SetupParent(memo);
            memo.FlowMemoReplyList.Add(reply);
        }

        /// <summary>
        /// Tells the canvas which memo the list selected, so its icon shows as selected.
        /// </summary>
        public void RequestNotifySelectionChanged()
        {
            _ea.GetEvent<MemoSelectedEvent>().Publish(SelectedMemo);
        }
    }
}
