/*
 * Runs a project inside a window: WindowsRosetta draws frames into a WriteableBitmap shown in
 * formImage, and this window sends it mouse, stylus, touch and wheel input. WindowsRosetta sends
 * requests back through UniCallback, which reads a command-specific struct from the pointer it
 * gets. Those requests redraw, clear the form's views, add or update WebBrowser views laid over
 * the image, show toasts and dialogs, run scripts or processes, and report results with
 * SetLogicResult or the control setters. A TextBox or PasswordBox is laid over the control being
 * edited: OpenText opens it, SetTextPosition places it after each frame, and CloseText sends its
 * text back. Start must run first: it registers the callback, loads the project and binds the
 * bitmap. Stop undoes this and also runs when the window closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using mshtml;
using SyvaRel;
using Timer = System.Timers.Timer;

namespace TelvoTra.Modules.Previewer.Views
{
    /// <summary>
    /// PreviewerView.xaml の相互作用ロジック
    /// </summary>
    public partial class PreviewerView : Window
    {
        /// <summary>
        /// Set by Start. Web views use GetProjectRoot to turn a relative URI into a file URI under
        /// the project folder.
        /// </summary>
        private ProjectFile Project { get; set; }

        /// <summary>
        /// The surface WindowsRosetta draws into. CreateBitmap passes its back buffer to Rebind, so
        /// a new bitmap must always be bound through CreateBitmap. It is null before the first
        /// CreateBitmap or after a zero size, and then Invalidate does nothing.
        /// </summary>
        private WriteableBitmap mBitmap;

        /// <summary>
        /// Members are ordered: isForeground compares with BACKGROUND, so every member declared
        /// after BACKGROUND counts as foreground.
        /// </summary>
        public enum APP_STATUS
        {
            TEMP_BACKGROUND,
            BACKGROUND,
            RETURN_TO_FOREGROUND,
            FOREGROUND,
            KEEP_FOREGROUND,
        }

        /// <summary>
        /// Starts as TEMP_BACKGROUND, the first member, so isForeground is false until setAppStatus
        /// raises it.
        /// </summary>
        private APP_STATUS mAppStatus;

        public APP_STATUS getAppStatus()
        {
            return mAppStatus;
        }

        public void setAppStatus(APP_STATUS status)
        {
            mAppStatus = status;
        }

        /// <summary>
        /// Example: RETURN_TO_FOREGROUND and KEEP_FOREGROUND give true, while TEMP_BACKGROUND and
        /// BACKGROUND give false.
        /// </summary>
        public bool isForeground()
        {
            return mAppStatus > APP_STATUS.BACKGROUND;
        }

        /// <summary>
        /// OpenText copies these input rules from the control. The change handlers and CloseText
        /// then hand them to TextInputDialog.CheckInputText.
        /// </summary>
        private TEXT_INPUT_TYPE mInputType;
        private int mMaxLength;
        private MAX_LENGTH_UNIT mMaxLengthUnit;
        /// <summary>
        /// The caret position to restore when an edit is rejected. It is set when an IME
        /// composition starts and before a paste, and OpenText resets it to 0.
        /// </summary>
        private int mSaveCaret;
        /// <summary>
        /// The inline editor that is open now, either inlineTextInput or inlinePassword, or null
        /// when none is open. Wheel input and the Tab key check it.
        /// </summary>
        private Control mTextView;
        /// <summary>
        /// The uniId of the control being edited, used for GetControlInfo and SetControlText.
        /// CloseText resets it to 0.
        /// </summary>
        private long mTextId;
        private string mSuffix;
        private TEXT_SUFFIX_OPTION mSuffixOption;
        /// <summary>
        /// True while an IME composition is in progress. The change handlers skip checking while it
        /// is set, so half-composed text is not cut or rolled back.
        /// </summary>
        private bool imeFlag;
        /// <summary>
        /// The stylus that owns the current press. While it is set, mouse presses are ignored, so a
        /// stylus press and its mouse events do not start two gestures.
        /// </summary>
        private StylusDevice mStylusDevice;
        /// <summary>
        /// Long-press detector. Pointer down starts it, and a move past the slop or pointer up
        /// stops it. If it reaches its 500 ms interval, the tick sends one long press.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer dispatcherTimer = new System.Windows.Threading.DispatcherTimer(System.Windows.Threading.DispatcherPriority.Normal);
        /// <summary>
        /// The last position sent to WindowsRosetta. It is the anchor for the move slop and the
        /// position the long press reports.
        /// </summary>
        private int mX, mY;
        /// <summary>
        /// The contact size of the current touch, which widens the move slop. TouchDown sets it and
        /// PointerDown resets it.
        /// </summary>
        private Size mTouchedSize;
        /// <summary>
        /// Measures the time between frames. Invalidate reads it and then restarts it, so each Draw
        /// gets the ms since the previous Draw, and the first Draw gets 0 because the stopwatch has
        /// not yet started.
        /// </summary>
        Stopwatch mStopwatch = new Stopwatch();

        /// <summary>
        /// Text was committed, so checking resumes on the next change.
        /// </summary>
        private void OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            imeFlag = false;
        }

        /// <summary>
        /// Saves the caret so that text rejected after the composition can put the caret back where
        /// the composition began.
        /// </summary>
        private void OnPreviewTextInputStart(object sender, TextCompositionEventArgs e)
        {
            imeFlag = true;
            if (sender == inlineTextInput)
            {
                mSaveCaret = inlineTextInput.CaretIndex;
            }
        }

        /// <summary>
        /// An empty composition string means the composition was cleared, so the IME state ends
        /// here as well.
        /// </summary>
        private void OnPreviewTextInputUpdate(object sender, TextCompositionEventArgs e)
        {
            if (e.TextComposition.CompositionText.Length == 0)
                imeFlag = false;
        }

        /// <summary>
        /// Size reported by GetWidth and GetHeight while there is no bitmap.
        /// </summary>
        private int mDefaultBMPWidth = 960;
        private int mDefaultBMPHeight = 540;

        /// <summary>
        /// The bitmap is 96 dpi, so its device-independent Width equals its width in pixels.
        /// </summary>
        public int GetWidth {
            get {
                if (mBitmap == null)
                {
                    return mDefaultBMPWidth;
                }
                return (int)mBitmap.Width;
            }
        }

        public int GetHeight
        {
            get
            {
                if (mBitmap == null)
                {
                    return mDefaultBMPHeight;
                }
                return (int)mBitmap.Height;
            }
        }

        /// <summary>
        /// Applied to the inline TextBox and passed on to the text dialogs.
        /// </summary>
        public bool mAcceptsTab { get; set; }

        /// <summary>
        /// Wires up the controls. webBrowser gets an empty page with a script element, so
        /// EXECUTE_SCRIPT has a document to call InvokeScript on. IME handlers go on both inline
        /// editors.
        /// </summary>
        public PreviewerView()
        {
            InitializeComponent();
            webBrowser.NavigateToString("<html><head><script type=\"text/javascript\"></script></head></html>");
            // 500 ms is how long a press must be held, without moving past the slop, to count as a
            // long press.
            dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, 500);
            dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
            // Set up PreviewTextInput events to handle IME handling.
            TextCompositionManager.AddPreviewTextInputHandler(inlineTextInput, OnPreviewTextInput);
            TextCompositionManager.AddPreviewTextInputStartHandler(inlineTextInput, OnPreviewTextInputStart);
            TextCompositionManager.AddPreviewTextInputUpdateHandler(inlineTextInput, OnPreviewTextInputUpdate);
            TextCompositionManager.AddPreviewTextInputHandler(inlinePassword, OnPreviewTextInput);
            TextCompositionManager.AddPreviewTextInputStartHandler(inlinePassword, OnPreviewTextInputStart);
            TextCompositionManager.AddPreviewTextInputUpdateHandler(inlinePassword, OnPreviewTextInputUpdate);
        }

        /// <summary>
        /// Draws one frame. The bitmap is locked while Draw writes to the back buffer, and the
        /// finally block unlocks it even if Draw throws. Callers queue it on the dispatcher because
        /// the bitmap belongs to the UI thread.
        /// </summary>
        private void Invalidate()
        {
            if (mBitmap == null)
            {
                return;
            }
            mBitmap.Lock();
            try
            {
                long delta = mStopwatch.ElapsedMilliseconds;
                mStopwatch.Restart();
                WindowsRosetta.Draw(delta);

                // Moves the inline editor to match the control as just drawn. This may close the
                // editor if the control has gone.
                SetTextPosition();

                // Draw reports no changed region, so the whole image is marked dirty.
                mBitmap.AddDirtyRect(new Int32Rect(0, 0, (int)mBitmap.Width, (int)mBitmap.Height));
            }
            finally
            {
                mBitmap.Unlock();
            }
        }

        /// <summary>
        /// Makes a new bitmap only when there is none, the size changed, or bind is true. Start
        /// passes bind so Rebind runs even at an unchanged size. Example: an existing 800x600
        /// bitmap with 800,600 and no bind is kept as it is, and only Source is set again. A width
        /// or height of zero or less sets the bitmap to null, so nothing is shown.
        /// </summary>
        public void CreateBitmap(int width, int height, bool bind = false)
        {
            if (mBitmap == null || (mBitmap.Width != width || mBitmap.Height != height) || bind)
            {
                if (width > 0 && height > 0)
                {
                    mBitmap = new WriteableBitmap(width, height, 96, 96, PixelFormats.Bgr32, null);
                    // Binding happens right after the bitmap is created, because Draw writes into
                    // this buffer.
                    WindowsRosetta.Rebind(mBitmap.BackBuffer, width, height, 1);
                    WindowsRosetta.OnFormRotate();
                }
                else
                {
                    mBitmap = null;
                }
            }
            formImage.Source = mBitmap;
        }

        IntPtr mStrPtr = IntPtr.Zero;
        /// <summary>
        /// The last text accepted for the inline editor. It is the baseline CheckInputText checks
        /// against, and it is put back when an edit is rejected.
        /// </summary>
        String mSaveText = String.Empty;
        /// <summary>
        /// Copies length bytes from the pointer and decodes them as UTF-8. A length of 0 gives an
        /// empty string. A zero pointer with a positive length leaves the buffer zeroed, giving
        /// that many U+0000 characters. A negative length throws when the array is allocated.
        /// </summary>
        private static string GetPointerStringUTF8(IntPtr pStr, int length)
        {
            byte[] strbuff = new byte[length];
            if (pStr != IntPtr.Zero && length > 0)
            {
                Marshal.Copy(pStr, strbuff, 0, length);
            }
            return Encoding.UTF8.GetString(strbuff);
        }

        /// <summary>
        /// With uiSync on the UI thread, the action runs at once. Otherwise it is queued at
        /// Background priority and the call returns at once, so the action runs after pending input
        /// and render work.
        /// </summary>
        private static void RunOnUiThread(Action action, bool uiSync = false)
        {
            if (uiSync && Application.Current.Dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                Application.Current.Dispatcher.BeginInvoke(action, System.Windows.Threading.DispatcherPriority.Background);
            }
        }

        /// <summary>
        /// Always queues the action at the default Normal priority. It is used for modal dialogs,
        /// so they open after the callback that asked for them has returned.
        /// </summary>
        private static void RunOnUiThreadAsync(Action action)
        {
                Application.Current.Dispatcher.BeginInvoke(action);
        }

        /// <summary>
        /// Each toast is its own bordered child of toasts, so several can show at once. It fades in
        /// over 500 ms, starts fading out at 2.5 s, and its own 3 s timer removes it when the fade
        /// ends and then stops.
        /// </summary>
        public void ShowToast(string message)
        {
            RunOnUiThread(() =>
            {
                TextBlock textBlock = new TextBlock()
                {
                    Text = message,
                    FontSize = 16,
                    Foreground = Brushes.White
                };
                Border border = new Border()
                {
                    Child = textBlock,
                    VerticalAlignment = VerticalAlignment.Bottom,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    Background = Brushes.Gray,
                    Margin = new Thickness(2),
                    Padding = new Thickness(5),
                    CornerRadius = new CornerRadius(5),
                };
                border.SetValue(DockPanel.DockProperty, Dock.Bottom);
                toasts.Children.Add(border);
                Storyboard storyboard = new Storyboard();
                DoubleAnimation opacityAnimeIn = new DoubleAnimation()
                {
                    From = 0,
                    To = 1,
                    Duration = TimeSpan.FromMilliseconds(500),
                };
                Storyboard.SetTargetProperty(opacityAnimeIn, new PropertyPath("Opacity"));
                storyboard.Children.Add(opacityAnimeIn);

                DoubleAnimation opacityAnimeOut = new DoubleAnimation()
                {
                    From = 1,
                    To = 0,
                    Duration = TimeSpan.FromMilliseconds(500),
                    BeginTime = TimeSpan.FromMilliseconds(2500)
                };
                Storyboard.SetTargetProperty(opacityAnimeOut, new PropertyPath("Opacity"));
                storyboard.Children.Add(opacityAnimeOut);
                // Both fades run in one storyboard. The fade-out ends at 3000 ms, the same moment
                // the timer removes the border.
                border.BeginStoryboard(storyboard);

                var timer = new System.Windows.Threading.DispatcherTimer();
                timer.Interval = TimeSpan.FromSeconds(3);
                timer.Tick += (sender, e) =>
                {
                    toasts.Children.Remove(border);
                    timer.Stop();
                };
                timer.Start();
            });
        }

        /// <summary>
        /// The caller has already called PauseLogic. The overlay is shown first, and ResumeLogic is
        /// queued as a second Background item, so a render pass, which has higher priority, can
        /// show the overlay before the logic continues.
        /// </summary>
        private void ShowProgressDialog(string message)
        {
            RunOnUiThread(() =>
            {
                progress.Visibility = Visibility.Visible;
                progressMessage.Text = message;
                RunOnUiThread(() =>
                {
                    WindowsRosetta.ResumeLogic();
                });
            });
        }

        /// <summary>
        /// Strings are decoded before the UI work is queued, so the queued action uses only managed
        /// copies. A view is found by its Tag type and uniId. remove deletes and disposes it.
        /// Otherwise the view is created if missing, updated from info, and clipped by
        /// ResizeWebBrowser.
        /// </summary>
        private void UpdateStandardControl(UniWebViewInfo info)
        {
            string uri = GetPointerStringUTF8(info.uri, info.uriSize);
            RunOnUiThread(() =>
            {
                WebBrowser webView = null;
                foreach (WebBrowser obj in rootGrid.Children.OfType<WebBrowser>())
                {
                    // The Tag is replaced on every update, so it always holds the latest info for
                    // that uniId.
                    if (obj.Tag is UniWebViewInfo tagInfo &&
                        tagInfo.uniId == info.uniId)
                    {
                        webView = obj;
                        break;
                    }
                }
                if (info.remove != 0)
                {
                    if (webView != null)
                    {
                        rootGrid.Children.Remove(webView);
                        webView.Dispose();
                    }
                    return;
                }
                if (webView == null)
                {
                    webView = new WebBrowser();
                    // The zoom and link flags are read only when the view is created, so later
                    // changes to them have no effect on an existing view.
                    if(info.zoomable==0){
                        webView.LoadCompleted += webView_LoadCompleted;
                        webView.PreviewKeyDown += webView_PreviewKeyDown;
                    }
                    if(info.LinkExternalBrowser!=0){
                        webView.Navigating += webView_Navigating;
                    }
                    ScriptHooker scriptHooker = new ScriptHooker(webView,info.gps_timeout);
                    webView.ObjectForScripting = scriptHooker;
                    rootGrid.Children.Add(webView);
                }
                webView.Tag = info;
                webView.Visibility = (info.visible != 0) ? Visibility.Visible : Visibility.Collapsed;
                webView.IsEnabled = (info.enabled != 0);
                webView.Width = info.width;
                webView.Height = info.height;
                webView.Margin = new Thickness(info.left, info.top, 0, 0);
                webView.HorizontalAlignment = HorizontalAlignment.Left;
                webView.VerticalAlignment = VerticalAlignment.Top;
                if (!String.IsNullOrEmpty(uri))
                {
                    String newSource = uri;
                    if (!uri.ToLower().StartsWith("http"))
                    {
                        newSource = "file://" + Project.GetProjectRoot() + "\\" + uri;
                    }
                    // Sets Source only when the address differs, so repeating the same URI does
                    // not reload the page.
                    if (webView.Source == null ||
                        webView.Source.OriginalString != newSource)
                    {
                        webView.Source = new Uri(newSource);
                    }
                }
                ResizeWebBrowser();
            }, true);
        }

        /// <summary>
        /// While the view has no HTMLDocument, as on its first navigation, the handler does
        /// nothing. Non-loopback URIs are passed to the shell and cancelled here. The first
        /// loopback navigation removes the handler, so later links in that view stay inside it.
        /// </summary>
        private void webView_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            if ((sender as WebBrowser).Document is HTMLDocument)
            {
                try
                {
                    if (!e.Uri.IsLoopback)
                    {
                        Process.Start(e.Uri.OriginalString);
                        e.Cancel = true;
                    }else{
                        (sender as WebBrowser).Navigating -= webView_Navigating;
                    }
                }
                catch (Exception)
                {
                    ShowToast("Failed start external browser.");
                }
            }
        }
        /// <summary>
        /// A page that may not zoom gets its mouse wheel hooked once it has loaded, so Ctrl+wheel
        /// does not zoom it.
        /// </summary>
        private void webView_LoadCompleted(object sender, NavigationEventArgs e)
        {
            if ((sender as WebBrowser)?.Document is HTMLDocumentEvents2_Event document)
            {
                // Removing before adding keeps a reload of the same document from getting the
                // handler twice.
                document.onmousewheel -= iEvent_onmousewheel;
                document.onmousewheel += iEvent_onmousewheel;
            }
        }

        /// <summary>
        /// Keeps the web and draw views inside the form image: the browser windows they host are
        /// not clipped by the layout, so a view reaching past the image's right or bottom edge is
        /// cut there.
        /// </summary>
        private void ResizeWebBrowser()
        {
            // webBrowser, the script host, is skipped. Example: an image 800 wide with a view at
            // left 700 and 300 wide gives 100. A left past 800 gives 0. Each update resets Width
            // from info, so the clip only needs to shrink.
            foreach (var view in rootGrid.Children.OfType<WebBrowser>().Where(view => view != webBrowser))
            {
                view.Width = Math.Max(0, Math.Min(view.Width, formImage.ActualWidth - view.Margin.Left));
                view.Height = Math.Max(0, Math.Min(view.Height, formImage.ActualHeight - view.Margin.Top));
            }
        }

        /// <summary>
        /// Cancels Ctrl+wheel in the page. The other wheel events return true and scroll as usual.
        /// </summary>
        private bool iEvent_onmousewheel(IHTMLEventObj pEvtObj)
        {
            if (pEvtObj.ctrlKey)
            {
                pEvtObj.cancelBubble = true;
                pEvtObj.returnValue = false;
                return false;
            }
            return true;

        }

        private void webView_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Ctrl is checked by mask, so Ctrl with other modifiers is blocked too.
            if ((e.KeyboardDevice.Modifiers & ModifierKeys.Control) > 0)
            {
                if (e.Key == Key.OemMinus || e.Key == Key.OemPlus)
                {
                    e.Handled = true; // disable ZOOM IN/ZOOM OUT
                }
            }
        }

        /// <summary>
        /// Draw views are matched by their own Tag type, so a draw view and a web view with the
        /// same uniId stay separate. ScriptHooker receives uniId and jsonEnv only when the view is
        /// created. drawing.html, next to the entry assembly, is loaded on first use or when
        /// forceUpdate is 1.
        /// </summary>
        private void UpdateStandardControl(UniDrawViewInfo info)
        {
            string uri = GetPointerStringUTF8(info.uri, info.uriSize);
            string jsonEnv = GetPointerStringUTF8(info.jsonEnv, info.jsonEnvSize);
            RunOnUiThread(() =>
            {
                WebBrowser drawView = null;
                foreach (WebBrowser obj in rootGrid.Children.OfType<WebBrowser>())
                {
                    if (obj.Tag is UniDrawViewInfo tagInfo &&
                        tagInfo.uniId == info.uniId)
                    {
                        drawView = obj;
                        break;
                    }
                }
                if (info.remove != 0)
                {
                    if (drawView != null)
                    {
                        rootGrid.Children.Remove(drawView);
                        drawView.Dispose();
                    }
                    return;
                }
                if (drawView == null)
                {
                    drawView = new WebBrowser();
                    ScriptHooker scriptHooker = new ScriptHooker(info.uniId, jsonEnv);
                    drawView.ObjectForScripting = scriptHooker;
                    rootGrid.Children.Add(drawView);
                }
                drawView.Tag = info;
                drawView.Visibility = (info.visible != 0) ? Visibility.Visible : Visibility.Collapsed;
                drawView.IsEnabled = (info.enabled != 0);
                drawView.Width = info.width;
                drawView.Height = info.height;
                drawView.Margin = new Thickness(info.left, info.top, 0, 0);
                drawView.HorizontalAlignment = HorizontalAlignment.Left;
                drawView.VerticalAlignment = VerticalAlignment.Top;
                if (drawView.Source == null ||
                    info.forceUpdate == 1)
                {
                    string strLocalAppPath = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
                    drawView.Source = new Uri(String.Format("file:///{0}/drawing/drawing.html", strLocalAppPath));
                }
                ResizeWebBrowser();
            }, true);
        }

        /// <summary>
        /// Runs backwards so RemoveAt does not shift children still to be visited. Only WebBrowsers
        /// tagged with one of the two info types are removed, so webBrowser and the other children
        /// stay.
        /// </summary>
        public void ClearAllStandardControls()
        {
            RunOnUiThread(() =>
            {
                for (int i = rootGrid.Children.Count - 1; i >= 0; i--)
                {
                    WebBrowser webView = rootGrid.Children[i] as WebBrowser;
                    if (webView != null && webView.Tag is UniWebViewInfo)
                    {
                        rootGrid.Children.RemoveAt(i);
                        webView.Dispose();
                        continue;
                    }
                    WebBrowser drawView = rootGrid.Children[i] as WebBrowser;
                    if (drawView != null && drawView.Tag is UniDrawViewInfo)
                    {
                        rootGrid.Children.RemoveAt(i);
                        drawView.Dispose();
                        continue;
                    }
                }
            }, true);
        }

        /// <summary>
        /// The entry point for WindowsRosetta's requests. When uniId is 0, the request comes from
        /// logic waiting for a value: PauseLogic comes before the dialog, SetLogicResult carries
        /// the value, and ResumeLogic follows. A nonzero uniId sends the value to that control
        /// instead.
        /// </summary>
        private void UniCallback(UNIDEV_CALLBACK_APICOM command, IntPtr pInfo)
        {
            switch (command)
            {
                // Queued at Background priority, so several requests in a row each queue their own
                // redraw.
                case UNIDEV_CALLBACK_APICOM.INVALIDATE:
                    {
                        // 再描画リクエスト
                        RunOnUiThread(() =>
                        {
                            Invalidate();
                        });
                    }
                    break;
                // Views and the inline editor belong to the form being left. CloseText sends any
                // pending text to its control before the new form is drawn.
                case UNIDEV_CALLBACK_APICOM.CHANGE_FORM:
                    {
                        WindowsRosetta.GetNowForm();
                        ClearAllStandardControls();
                        CloseText();
                    }
                    break;
                case UNIDEV_CALLBACK_APICOM.UPDATE_WEBVIEW:
                    {
                        UniWebViewInfo info = (UniWebViewInfo)Marshal.PtrToStructure(pInfo, typeof(UniWebViewInfo));
                        UpdateStandardControl(info);
                    }
                    break;
                case UNIDEV_CALLBACK_APICOM.UPDATE_DRAWVIEW:
                    {
                        UniDrawViewInfo drawInfo = (UniDrawViewInfo)Marshal.PtrToStructure(pInfo, typeof(UniDrawViewInfo));
                        UpdateStandardControl(drawInfo);
                    }
                    break;
                // The message is decoded before queueing, because ShowToast and the outer action
                // run later.
                case UNIDEV_CALLBACK_APICOM.SHORT_MESSAGE:
                    {
                        var messageInfo = (UniDevMessageInfo)Marshal.PtrToStructure(pInfo, typeof(UniDevMessageInfo));
                        var message = GetPointerStringUTF8(messageInfo.message, messageInfo.messageSize);
                        RunOnUiThread(() =>
                        {
                            ShowToast(message);
                        },true);
                    }
                    break;
                // The button type is cast straight to MessageBoxButton, so MSGBOX_BUTTON_TYPE must
                // share its numbers. Buttons map by position: first "1", second "2", third "3".
                // Example: No in YES_NO_CANCEL gives "2", and Cancel in OK_CANCEL gives "2". A
                // result with no case sends nothing.
                case UNIDEV_CALLBACK_APICOM.SHOW_MESSAGE_DIALOG:
                    {
                        var dialogInfo = (UniDevMessageDialogInfo)Marshal.PtrToStructure(pInfo, typeof(UniDevMessageDialogInfo));
                        var caption = GetPointerStringUTF8(dialogInfo.title, dialogInfo.titleSize);
                        var message = GetPointerStringUTF8(dialogInfo.message, dialogInfo.messageSize);
                        MessageBoxResult result = MessageBox.Show(message, caption, (MessageBoxButton)dialogInfo.buttonType);
                        switch (dialogInfo.buttonType)
                        {
                            case MSGBOX_BUTTON_TYPE.OK:
                                WindowsRosetta.SetLogicResult("1");
                                break;
                            case MSGBOX_BUTTON_TYPE.OK_CANCEL:
                                if (result == MessageBoxResult.OK)
                                    WindowsRosetta.SetLogicResult("1");
                                else if (result == MessageBoxResult.Cancel)
                                    WindowsRosetta.SetLogicResult("2");
                                break;
                            case MSGBOX_BUTTON_TYPE.YES_NO_CANCEL:
                                if (result == MessageBoxResult.Yes)
                                    WindowsRosetta.SetLogicResult("1");
                                else if (result == MessageBoxResult.No)
                                    WindowsRosetta.SetLogicResult("2");
                                else if (result == MessageBoxResult.Cancel)
                                    WindowsRosetta.SetLogicResult("3");
                                break;
                            case MSGBOX_BUTTON_TYPE.YES_NO:
                                if (result == MessageBoxResult.Yes)
                                    WindowsRosetta.SetLogicResult("1");
                                else if (result == MessageBoxResult.No)
                                    WindowsRosetta.SetLogicResult("2");
                                break;
                        }
                        break;
                    }
                // Pauses here, before the overlay is queued. ShowProgressDialog resumes the logic
                // once the overlay has been shown.
                case UNIDEV_CALLBACK_APICOM.SHOW_PROGRESS_DIALOG:
                    {
                        WindowsRosetta.PauseLogic();
                        UniDevShowProgressDialogInfo progressDialogInfo = (UniDevShowProgressDialogInfo)Marshal.PtrToStructure(pInfo, typeof(UniDevShowProgressDialogInfo));
                        String message = GetPointerStringUTF8(progressDialogInfo.message, progressDialogInfo.messageSize);
                        ShowProgressDialog(message);
                        break;
                    }
                // Hidden keeps the overlay's place in the layout but no longer draws it.
                case UNIDEV_CALLBACK_APICOM.HIDE_PROGRESS_DIALOG:
                    {
                        RunOnUiThread(()=> {
                            progress.Visibility = Visibility.Hidden;
                        },true);
                        break;
                    }
                // Copies every string now, because the dialog or editor runs later.
                case UNIDEV_CALLBACK_APICOM.SHOW_INPUT:
                    {
                        var info = (UniDevShowInputInfo)Marshal.PtrToStructure(pInfo, typeof(UniDevShowInputInfo));
                        string title = GetPointerStringUTF8(info.title, info.titleSize);
                        string input = GetPointerStringUTF8(info.input, info.inputSize);
                        string suffix = GetPointerStringUTF8(info.suffix, info.suffixSize);
                        TEXT_SUFFIX_OPTION suffixOption = info.suffixOption;
                        bool multiLine = info.multiLine != 0;
                        // A logic request (uniId 0) or a popup control gets a modal dialog, and
                        // anything else gets the inline editor. password wins over multiLine, and
                        // multiLine wins over single line. input is passed by ref and comes back
                        // edited.
                        if (info.uniId == 0 || info.popup != 0)
                        {
                            if (info.uniId == 0)
                            {
                                WindowsRosetta.PauseLogic();
                            }
                            RunOnUiThreadAsync(() =>
                            {
                                if (info.password != 0)
                                {
                                    if (TextPasswordDialog.ShowDialog(title, ref input, info.inputType, info.maxLength, info.maxLengthUnit))
                                    {
                                        if (info.uniId != 0)
                                        {
                                            WindowsRosetta.SetControlText(info.uniId, input);
                                        }
                                        else
                                        {
                                            WindowsRosetta.SetLogicResult(input);
                                        }
                                    }
                                }
                                else if (multiLine)
                                {
                                    if (TextAreaDialog.ShowDialog(title, ref input, info.inputType, info.maxLength, info.maxLengthUnit,mAcceptsTab))
                                    {
                                        if (info.uniId != 0)
                                        {
                                            WindowsRosetta.SetControlText(info.uniId, input);
                                        }
                                        else
                                        {
                                            WindowsRosetta.SetLogicResult(input);
                                        }
                                    }
                                }
                                else
                                {
                                    if (TextInputDialog.ShowDialog(title, ref input, info.inputType, info.maxLength, info.maxLengthUnit,mAcceptsTab))
                                    {
                                        if (info.uniId != 0)
                                        {
                                            WindowsRosetta.SetControlText(info.uniId, input);
                                        }
                                        else
                                        {
                                            WindowsRosetta.SetLogicResult(input);
                                        }
                                    }
                                }
                                // Runs whether the dialog was accepted or cancelled, so a cancel
                                // never leaves the logic paused.
                                if (info.uniId == 0)
                                {
                                    WindowsRosetta.ResumeLogic();
                                }
                                Invalidate();
                            });
                        }
                        else
                        {
                            RunOnUiThread(() =>
                            {
                                // OpenText only prepares the editor. The Invalidate after it calls
                                // SetTextPosition, which sizes and shows the editor.
                                OpenText(info, input, suffix, suffixOption);
                                Invalidate();
                            });
                        }
                    }
                    break;
                // index goes in as the current selection and comes back as the chosen one. A
                // cancelled picker sends nothing, and a control request sets the combo index
                // instead of a logic result.
                case UNIDEV_CALLBACK_APICOM.SHOW_PICKER:
                    {
                        var info = (UniDevShowPickerInfo)Marshal.PtrToStructure(pInfo, typeof(UniDevShowPickerInfo));
                        var title = GetPointerStringUTF8(info.title, info.titleSize);
                        var listText = GetPointerStringUTF8(info.listText, info.listTextSize);
                        int index = info.index;
                        bool cancelVisible = info.cancelVisible != 0;
                        bool cancelable = info.cancelable != 0;
                        bool clearVisible = info.clearVisible != 0;
                        if (info.uniId == 0)
                        {
                            WindowsRosetta.PauseLogic();
                        }
                        RunOnUiThreadAsync(() =>
                        {
                            if (PickerDialog.ShowDialog(title, listText, cancelVisible, cancelable, clearVisible, ref index))
                            {
                                if (info.uniId != 0)
                                {
                                    WindowsRosetta.SetComboIndex(info.uniId, index);
                                }
                                else
                                {
                                    WindowsRosetta.SetLogicResultInt64(index);
                                }
                            }
                            if (info.uniId == 0)
                            {
                                WindowsRosetta.ResumeLogic();
                            }
                            Invalidate();
                        });
                    }
                    break;
                // The dialog has three results. null means clear and sends an empty value, true
                // sends the chosen date and time, and false sends nothing.
                case UNIDEV_CALLBACK_APICOM.SHOW_DATE_PICKER:
                    {
                        var info = (UniDevShowDatePickerInfo)Marshal.PtrToStructure(pInfo, typeof(UniDevShowDatePickerInfo));
                        var title = GetPointerStringUTF8(info.title, info.titleSize);
                        int year = info.year, month = info.month, day = info.day, hour = info.hour, minute = info.minute, second = info.second;
                        bool clearVisible = info.clearVisible != 0;
                        if (info.uniId == 0)
                        {
                            WindowsRosetta.PauseLogic();
                        }
                        RunOnUiThreadAsync(() =>
                        {
                            bool? result = DatePickerDialog.ShowDialog(title, ref year, ref month, ref day, ref hour, ref minute, ref second, info.inputType, clearVisible);
                            if (result == null)
                            {
                                if (info.uniId != 0)
                                {
                                    WindowsRosetta.SetControlText(info.uniId, "");
                                }
                                else
                                {
                                    WindowsRosetta.SetLogicResult("");
                                }
                            }
                            else if (result == true)
                            {
                                if (info.uniId != 0)
                                {
                                    WindowsRosetta.SetControlDateTime(info.uniId, year, month, day, hour, minute, second);
                                }
                                else
                                {
                                    WindowsRosetta.SetLogicResultDateTime(year, month, day, hour, minute, second);
                                }
                            }
                            if (info.uniId == 0)
                            {
                                WindowsRosetta.ResumeLogic();
                            }
                            Invalidate();
                        });
                    }
                    break;
                // Runs the script with eval in the hidden webBrowser. SetLogicResult is always
                // called, so after an error the waiting logic gets an empty string.
                case UNIDEV_CALLBACK_APICOM.EXECUTE_SCRIPT:
                    {
                        var info = (UniDevExecuteScriptInfo)Marshal.PtrToStructure(pInfo, typeof(UniDevExecuteScriptInfo));
                        var task = GetPointerStringUTF8(info.script, info.scriptSize);
                        String result = "";
                        try
                        {
                            // A script that returns nothing gives an empty result.
                            result = webBrowser.InvokeScript("eval", new[] { task })?.ToString() ?? "";
                        }
                        catch (Exception)
                        {
                            ShowToast("Failed JavaScript.");
                        }
                        WindowsRosetta.SetLogicResult(result);
                    }
                    break;
                // Starts the program and returns at once, without waiting for it or reading its
                // output.
                case UNIDEV_CALLBACK_APICOM.CALL_APPLICATION:
                    {
                        var info = (UniDevCallApplicationInfo)Marshal.PtrToStructure(pInfo, typeof(UniDevCallApplicationInfo));
                        var appName = GetPointerStringUTF8(info.appName, info.appNameSize);
                        var param = GetPointerStringUTF8(info.param, info.paramSize);
                        try
                        {
                            Process.Start(appName, param);
                        }
                        catch (Exception)
                        {
                            ShowToast(string.Format("Execute failed.{0}",appName));
                        }
                    }
                    break;
                // Blocks the calling thread until the program exits and returns its standard
                // output. ReadToEnd comes before WaitForExit so a child that fills the pipe cannot
                // stall both sides. On any exception, the result is a JSON object with the message
                // under "error".
                case UNIDEV_CALLBACK_APICOM.CALL_APPLICATION_WAIT:
                    {
                        var info = (UniDevCallApplicationInfo)Marshal.PtrToStructure(pInfo, typeof(UniDevCallApplicationInfo));
                        var appName = GetPointerStringUTF8(info.appName, info.appNameSize);
                        var param = GetPointerStringUTF8(info.param, info.paramSize);
                        var result = string.Empty;
                        try
                        {
                            Process process = new Process
                            {
                                StartInfo = new ProcessStartInfo
                                {
                                    FileName = appName,
                                    Arguments = param,
                                    UseShellExecute = false,
                                    RedirectStandardOutput = true,
                                    RedirectStandardInput = false,
                                    CreateNoWindow = true
                                }
                            };
                            process.Start();

                            result = process.StandardOutput.ReadToEnd();
                            process.WaitForExit();
                            process.Close();
                        }
                        catch (Exception exception)
                        {
                            result = "{ \"error\" : \"" + exception.Message + "\" } " ;
                        }
                        WindowsRosetta.SetLogicResult(result);
                    }
                    break;
                // Opens the URI with the shell's default handler rather than inside the window.
                case UNIDEV_CALLBACK_APICOM.SHOW_WEB_BROWSER_DIALOG:
                    {
                        var info = (UniDevShowWebViewInfo)Marshal.PtrToStructure(pInfo, typeof(UniDevShowWebViewInfo));
                        var uri = GetPointerStringUTF8(info.uri, info.uriSize);
                        try
                        {
                            Process.Start(uri);
                        }
                        catch (Exception)
                        {
                            ShowToast("Failed start external browser.");
                        }
                    }
                    break;
                // threadType 0 queues the call on the UI thread. 1 runs it on the thread pool, and
                // the task is not awaited and its value is dropped. Any other value does nothing.
                case UNIDEV_CALLBACK_APICOM.ASYNC_EXEC:
                    {
                        var info = (UniDevAsyncExecInfo)Marshal.PtrToStructure(pInfo, typeof(UniDevAsyncExecInfo));
                        var execName = GetPointerStringUTF8(info.execName, info.execNameSize);
                        switch (info.threadType)
                        {
                            case 0:
                                RunOnUiThread(()=> {
                                    WindowsRosetta.AsyncExec(execName);
                                });
                                break;
                            case 1: // async task
                                Task.Run(()=> {
                                    return WindowsRosetta.AsyncExec(execName);
                                });
                                break;
                        }
                    }
                    break;
                // Closing the window raises Window_Closing, which runs Stop.
                case UNIDEV_CALLBACK_APICOM.EXIT_PROJECT:
                    {
                        this.Close();
                    }
                    break;
                case UNIDEV_CALLBACK_APICOM.GET_ENGINE_VERSION_NAME:
                    {
                        try
                        {
                            var info = (UniDevGetVersionInfo)Marshal.PtrToStructure(pInfo, typeof(UniDevGetVersionInfo));
                            var type = info.index;
                            var version = Assembly.GetExecutingAssembly().GetName().Version;
                            var major = version.Major;
                            var minor = version.Minor;
                            var build = version.Build;
                            var revision = version.Revision;
                            var versionText = "";
                            switch (type)
                            {
                                case 1:
                                    versionText = major.ToString();
                                    break;
                                case 2:
                                    versionText = minor.ToString();
                                    break;
                                case 3:
                                    versionText = build.ToString();
                                    break;
                                case 4:
                                    versionText = revision.ToString();
                                    break;
                                default:
                                    versionText = major.ToString() + "." + minor.ToString() + "." + build.ToString() + "." + revision.ToString();
                                    break;
                            }

                            WindowsRosetta.SetLogicResult(versionText);
                        }
                        catch (Exception e)
                        {
                            MessageBox.Show(e.Message);
                            // The logic waits for its result, as after a failed script.
                            WindowsRosetta.SetLogicResult("");
                        }
                    }
                    break;
                // Frees with FreeHGlobal, so the pointer must come from an HGlobal allocation. The
                // caller must not use it afterwards.
                case UNIDEV_CALLBACK_APICOM.GLOBAL_FREE:
                    {
                        var info = (UniDevGlobalFreeInfo)Marshal.PtrToStructure(pInfo, typeof(UniDevGlobalFreeInfo));
                        Marshal.FreeHGlobal(info.p);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Skipped in the designer, so the XAML designer never calls WindowsRosetta.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                WindowsRosetta.SetCallback(UniCallback);
            }
        }

        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            // Stops first so each press sends at most one long press. It reports the last position
            // with a timestamp of 0.
            dispatcherTimer.Stop();
            WindowsRosetta.OnPointerLongPress(mX, mY, 0);
        }

        /// <summary>
        /// Ignored while another press is under way. An open editor is closed before the press is
        /// sent, and capture keeps move and up arriving after the pointer leaves the image.
        /// </summary>
        private void formImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!formImage.IsMouseCaptured && mStylusDevice == null)
            {
                CloseText();
                formImage.CaptureMouse();
                Point p = e.GetPosition(formImage);
                formImage_PointerDown(p, e.Timestamp);
            }
        }

        private void formImage_MouseMove(object sender, MouseEventArgs e)
        {
            if (formImage.IsMouseCaptured && e.LeftButton == MouseButtonState.Pressed)
            {
                Point p = e.GetPosition(formImage);
                formImage_PointerMove(p, e.Timestamp);
            }
        }

        private void formImage_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (formImage.IsMouseCaptured)
            {
                formImage.ReleaseMouseCapture();
                Point p = e.GetPosition(formImage);
                formImage_PointerUp(p, e.Timestamp);
            }
        }

        /// <summary>
        /// Ignored while an editor is open. Only the sign is sent, so any notch size counts as one
        /// step: a Delta of -240 gives -1.
        /// </summary>
        private void formImage_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (mTextView == null)
            {
                Point p = e.GetPosition(formImage);
                double delta = Math.Sign(e.Delta);
                WindowsRosetta.OnWheelScroll((int)p.X, (int)p.Y, delta, e.Timestamp);
            }
        }

        /// <summary>
        /// Remembers the device, so only its move and up events continue this gesture.
        /// </summary>
        private void formImage_StylusDown(object sender, StylusDownEventArgs e)
        {
            if (!formImage.IsMouseCaptured && mStylusDevice == null)
            {
                formImage.CaptureStylus();
                mStylusDevice = e.StylusDevice;
                Point p = e.GetPosition(formImage);
                formImage_PointerDown(p, e.Timestamp);
            }
        }

        private void formImage_StylusMove(object sender, StylusEventArgs e)
        {
            if (mStylusDevice == e.StylusDevice)
            {
                Point p = e.GetPosition(formImage);
                formImage_PointerMove(p, e.Timestamp);
            }
        }

        private void formImage_StylusUp(object sender, StylusEventArgs e)
        {
            if (mStylusDevice == e.StylusDevice)
            {
                formImage.ReleaseStylusCapture();
                mStylusDevice = null;
                Point p = e.GetPosition(formImage);
                formImage_PointerUp(p, e.Timestamp);
            }
        }

        private void formImage_TouchDown(object sender, TouchEventArgs e)
        {
            mTouchedSize = e.GetTouchPoint(formImage).Size;
        }

        /// <summary>
        /// Sets the anchor and starts timing a long press.
        /// </summary>
        private void formImage_PointerDown(Point p, int timestamp)
        {
            mX = (int)p.X;
            mY = (int)p.Y;
            mTouchedSize = Size.Empty;
            WindowsRosetta.OnPointerDown(mX, mY, timestamp);
            dispatcherTimer.Start();
        }

        /// <summary>
        /// Moves inside a box of w by h around the anchor are ignored as jitter. Example: a 20 px
        /// contact gives w = 12, so with the anchor at x 100, a move to 112 is ignored and 113 is
        /// sent, becomes the new anchor, and cancels the long press.
        /// </summary>
        private void formImage_PointerMove(Point p, int timestamp)
        {
            int x = (int)p.X;
            int y = (int)p.Y;
            int w = (int)(mTouchedSize.Width / 2) + 2;
            int h = (int)(mTouchedSize.Height / 2) + 2;
            if (x < mX - w || x > mX + w || y < mY - h || y > mY + h)
            {
                mX = x;
                mY = y;
                dispatcherTimer.Stop();
                WindowsRosetta.OnPointerMove(mX, mY, timestamp);
            }
        }

        /// <summary>
        /// The timer stops first, so a long press cannot fire after release.
        /// </summary>
        private void formImage_PointerUp(Point p, int timestamp)
        {
            dispatcherTimer.Stop();
            mX = (int)p.X;
            mY = (int)p.Y;
            WindowsRosetta.OnPointerUp(mX, mY, timestamp);
        }

        /// <summary>
        /// Sizes are cut to whole pixels, so 800.6 becomes 800. The redraw fills the new bitmap at
        /// once.
        /// </summary>
        private void formImage_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            int width = (int)e.NewSize.Width;
            int height = (int)e.NewSize.Height;
            CreateBitmap(width, height);
            Invalidate();
        }

        /// <summary>
        /// Any open editor is closed and its text sent first. The editor is set up here but not
        /// shown: SetTextPosition sizes it and makes it visible on the next frame. SetFocus tells
        /// WindowsRosetta which control is being edited.
        /// </summary>
        private void OpenText(UniDevShowInputInfo info, string text, string suffix, TEXT_SUFFIX_OPTION suffixOption)
        {
            CloseText();
            mInputType = info.inputType;
            mMaxLength = info.maxLength;
            mMaxLengthUnit = info.maxLengthUnit;
            mSaveText = text;
            mSaveCaret = 0;
            mTextId = info.uniId;
            mSuffix = suffix;
            mSuffixOption = suffixOption;
            bool multiLine = info.multiLine != 0;
            if (info.password != 0)
            {
                inlinePassword.Password = mSaveText;
                mTextView = inlinePassword;
            }
            else
            {
                if (multiLine)
                {
                    inlineTextInput.AcceptsReturn = true;
                }
                else
                {
                    inlineTextInput.AcceptsReturn = false;
                }
                inlineTextInput.AcceptsTab = mAcceptsTab;
                inlineTextInput.Text = mSaveText;
                inlineTextInput.CaretIndex = 0;
                mTextView = inlineTextInput;
            }
            WindowsRosetta.SetFocus(info.uniId);
        }

        /// <summary>
        /// mTextView and mTextId are cleared before the editors are hidden. Hiding a focused editor
        /// raises LostFocus, and the null check then makes that nested CloseText do nothing. Text
        /// is checked again before it is sent, and an editor that was never shown sends nothing.
        /// </summary>
        public void CloseText()
        {
            if (mTextView != null)
            {
                long textId = mTextId;
                mTextView = null;
                mTextId = 0;
                if (inlineTextInput.Visibility == Visibility.Visible)
                {
                    string text = TextInputDialog.CheckInputText(inlineTextInput.Text, mSaveText, mInputType, mMaxLength, mMaxLengthUnit);
                    WindowsRosetta.SetControlText(textId, text);
                    inlineTextInput.Visibility = Visibility.Hidden;
                }
                if (inlinePassword.Visibility == Visibility.Visible)
                {
                    string text = TextInputDialog.CheckInputText(inlinePassword.Password, mSaveText, mInputType, mMaxLength, mMaxLengthUnit);
                    WindowsRosetta.SetControlText(textId, text);
                    inlinePassword.Visibility = Visibility.Hidden;
                }
                WindowsRosetta.SetFocus(0);
                // Queued, because CloseText can run from inside Invalidate while the bitmap is
                // locked.
                RunOnUiThread(() =>
                {
                    Invalidate();
                });
            }
        }

        /// <summary>
        /// A control of zero size counts as gone and closes the editor. The editor sits inside the
        /// border and line on each side, plus 1 px. Example: width 200, border 2 and thickness 1
        /// give 200 - 6 - 2 = 192, placed at left + 4.
        /// </summary>
        public void SetTextPosition()
        {
            if (mTextView != null)
            {
                WindowsRosetta.ControlInfo info = WindowsRosetta.GetControlInfo(mTextId);
                if (info.width == 0 && info.height == 0)
                {
                    CloseText();
                    return;
                }
                mTextView.Width = Math.Max(0, info.width - (info.borderWidth + info.thickness) * 2 - 2);
                mTextView.Height = Math.Max(0, info.height - (info.borderWidth + info.thickness) * 2 - 2);
                mTextView.Margin = new Thickness(info.left + info.borderWidth + info.thickness + 1, info.top + info.borderWidth + info.thickness + 1, 0, 0);

                if (info.UseSystemFont())
                {
                    mTextView.FontFamily = FontFamily;
                }
                else
                {
                    Assembly a = Assembly.GetEntryAssembly();
                    // Loads the face from the fonts folder next to the entry assembly, using WPF's
                    // file#family form.
                    string path = Path.GetDirectoryName(a.Location) + "\\fonts\\" + info.GetFontFile() + "#" + info.GetFontFamily();
                    mTextView.FontFamily = new FontFamily(path);
                }
                mTextView.FontSize = Math.Max(1, (int)info.fontSize);
                mTextView.Foreground = new SolidColorBrush(info.foregroundColor.ToColor());
                mTextView.FontWeight = info.IsBold() ? FontWeights.Bold : FontWeights.Normal;
                mTextView.HorizontalContentAlignment = info.GetHorizontalAlignment();
                mTextView.VerticalContentAlignment = info.GetVerticalAlignment();
                mTextView.Visibility = Visibility.Visible;
                mTextView.Focus();
            }
        }

        /// <summary>
        /// Reacts only for the editor that is open now, so focus loss from a hidden editor is
        /// ignored.
        /// </summary>
        private void inlineTextInput_LostFocus(object sender, RoutedEventArgs e)
        {
            if (sender == mTextView)
            {
                CloseText();
            }
        }

        private void rootGrid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            CloseText();
        }

        /// <summary>
        /// Checking waits while IME is composing. If the accepted text ends with the suffix,
        /// editing is finished: KEEP_FOCUS sends the text and empties the box, and any other option
        /// closes the editor. Changing Text inside TextChanged would run this handler again, so
        /// both changes are deferred with BeginInvoke.
        /// </summary>
        private void inlineTextInput_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (imeFlag)
            {
                return;
            }
            mSaveText = TextInputDialog.CheckInputText(inlineTextInput.Text, mSaveText, mInputType, mMaxLength, mMaxLengthUnit);
            if (mSuffix != null && mSuffix.Length > 0 && mSaveText != null && mSaveText.EndsWith(mSuffix))
            {
                e.Handled = true;
                inlineTextInput.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (inlineTextInput.Text != mSaveText)
                    {
                        inlineTextInput.Text = mSaveText;
                    }
                    if (mSuffixOption == TEXT_SUFFIX_OPTION.KEEP_FOCUS)
                    {
                        WindowsRosetta.SetControlText(mTextId, inlineTextInput.Text);
                        inlineTextInput.Text = "";
                        return;
                    }
                    CloseText();
                }));
                return;
            }
            // The checker changed the text, so the accepted text and the saved caret are put back
            // once this event is done.
            if (inlineTextInput.Text != mSaveText)
            {
                e.Handled = true;
                inlineTextInput.Dispatcher.BeginInvoke(new Action(() =>
                {
                    inlineTextInput.Text = mSaveText;
                    inlineTextInput.Select(mSaveCaret, 0);
                }));
            }
        }

        /// <summary>
        /// The same check as the TextBox, but with no suffix handling. The rejected password is
        /// replaced at once.
        /// </summary>
        private void inlinePassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (imeFlag)
            {
                return;
            }
            mSaveText = TextInputDialog.CheckInputText(inlinePassword.Password, mSaveText, mInputType, mMaxLength, mMaxLengthUnit);
            if (inlinePassword.Password != mSaveText)
            {
                e.Handled = true;
                inlinePassword.Password = mSaveText;
            }
        }

        private void ExecutedTextPasteCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // Saves the caret before pasting, so a rejected paste puts the caret back where it
            // was.
            mSaveCaret = inlineTextInput.CaretIndex;
            inlineTextInput.Paste();
        }

        private void inlineTextInput_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab)
            {
                var modifiers = Keyboard.Modifiers; //don't care about the key the user is pressed. (maybe L+R Control or L+R Shift)
                // Only bare Tab, Shift, Ctrl, and Ctrl+Shift are handled. Other combinations go
                // through to the box.
                if (modifiers == ModifierKeys.None || modifiers == ModifierKeys.Shift || modifiers == ModifierKeys.Control || modifiers == (ModifierKeys.Control | ModifierKeys.Shift))
                {
                    if (imeFlag)
                    {
                        e.Handled = true; // disable TAB
                        return;
                    }
                    var prevNextControlTextInfo = WindowsRosetta.GetPrevNextControlTextInfo(mTextId);
                    long goUniId = 0;
                    // Shift moves to the previous control and no Shift to the next. 0 means there
                    // is no neighbour, and the editor then stays open.
                    if (modifiers == ModifierKeys.Shift || modifiers == (ModifierKeys.Control | ModifierKeys.Shift))
                    {
                        goUniId = prevNextControlTextInfo.previousUniId;
                    }
                    else
                    {
                        goUniId = prevNextControlTextInfo.nextUniId;
                    }
                    if (goUniId != 0)
                    {
                        CloseText();
                        var controlInfo = WindowsRosetta.GetControlInfo(goUniId);
                        // A tap at the centre of the neighbour moves the editor there. Example:
                        // left 100 and width 50 give x = 125.
                        int x = controlInfo.left + controlInfo.width / 2;
                        int y = controlInfo.top + controlInfo.height / 2;
                        RunOnUiThread(() =>
                        {
                            // Skips the tap if an editor opened before this queued action ran.
                            if (mTextView == null)
                            {
                                WindowsRosetta.OnPointerDown(x, y, 0);
                                WindowsRosetta.OnPointerUp(x, y, 0);
                            }
                        });
                    }
                    // no TAB
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Stop first clears any earlier run. The callback and mode are set before BinaryLoad, and
        /// the bitmap is bound with bind so Rebind runs even at an unchanged size. The main window
        /// is hidden while the project runs.
        /// </summary>
        public void Start(ProjectFile project)
        {
            Stop();
            WindowsRosetta.SetCallback(UniCallback);
            WindowsRosetta.SetMode(WindowsRosetta.UNIMODE.RUNTIME, false, 0);
            Project = project;
            WindowsRosetta.BinaryLoad("", 0, "", "", "",0);
            int width = (int)this.ActualWidth;
            int height = (int)this.ActualHeight;
            CreateBitmap(width, height, true);
            Application.Current.MainWindow.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Unloads, clears the callback, and sets the mode back to unknown, so later requests from
        /// WindowsRosetta no longer reach this window. The main window is shown again.
        /// </summary>
        private void Stop()
        {
            WindowsRosetta.BinaryUnLoad();
            WindowsRosetta.CloseDatabase();
            WindowsRosetta.SetCallback(null);
            WindowsRosetta.SetMode(WindowsRosetta.UNIMODE.UNKNOWN, false, 0);
            Application.Current.MainWindow.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Every close, including EXIT_PROJECT, unloads the project and brings back the main
        /// window.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            Stop();
        }
    }
}
