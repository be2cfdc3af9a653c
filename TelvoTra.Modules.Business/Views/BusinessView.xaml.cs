/*
 * Shows a tree of XML business-flow elements next to a horizontal list of cards, one card per
 * child of the selected node, and keeps cards, tree and XML in step. Selecting a tree node calls
 * RefreshListBox, which builds BusinessModel cards from each element's Level, SEQ, Info1-3,
 * SelectedImage and Name attributes. Card edits, removals and form links resolve their backing
 * element through CardElement and pass it to BusinessViewModel. The add and edit dialogs change
 * the XML, and the list is rebuilt after each one closes. Dragging a node within the tree moves it
 * after the drop target, rewriting Level across the moved subtree and renumbering SEQ among
 * siblings. The three TreeViewItem fields are set on selection and read later by the back button
 * and by card navigation, so they depend on treeViewItem_Selected having run first.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using TelvoTra.Modules.Business.ViewModels;
using System.Linq;
using TelvoTra.Modules.Business.Models;
using TelvoTra.Infrastructure.Notifications;

namespace TelvoTra.Modules.Business.Views
{
    /// <summary>
    /// BusinessView.xaml の相互作用ロジック
    /// </summary>
    public partial class BusinessView : UserControl
    {
        /// <summary>
        /// Container of the node last selected; ListBoxItem_Click expands it to reach the child
        /// container that matches a card.
        /// </summary>
        private TreeViewItem treeViewItemSelected;
        /// <summary>
        /// Nearest TreeViewItem above the selected container; BackButton_Click focuses it to go one
        /// level up. It is null for a top-level node.
        /// </summary>
        private TreeViewItem treeViewItemSelectedParent;
        /// <summary>
        /// Container focused to move the tree selection, either the child matching a card or the
        /// first node on load.
        /// </summary>
        private TreeViewItem treeViewItemSelectedListItem;
        // Data for Drag & Drop operation
        private Point _lastMouseDown;

        /// <summary>
        /// Element being dragged, taken from the tree selection when a drag starts and cleared
        /// after a successful move.
        /// </summary>
        private XElement draggedSourceElement;
        /// <summary>
        /// Drop candidate, rewritten on every DragOver and on Drop, then read once DoDragDrop
        /// returns.
        /// </summary>
        private XElement draggedTargetElement;

        /// <summary>
        /// Null when DataContext is not a BusinessViewModel; RefreshListBox and PickForm enumerate
        /// it to find form names.
        /// </summary>
        private IEnumerable<FormModel> Forms => (DataContext as BusinessViewModel)?.Forms;
        /// <summary>
        /// Replaced by a new collection on each refresh instead of being cleared, and then set as
        /// the list's ItemsSource.
        /// </summary>
        private ObservableCollection<BusinessModel> SelectedNodeList = new ObservableCollection<BusinessModel>();
        public BusinessView()
        {
            InitializeComponent();
            BackNodeButton.Visibility = Visibility.Collapsed;

            // Passing true for handledEventsToo lets the wheel reach list_MouseWheel even after
            // the list's own ScrollViewer has marked it handled.
            SubBusinessListBox.AddHandler(MouseWheelEvent,
            new MouseWheelEventHandler(list_MouseWheel), true);
        }

        /// <summary>
		/// 型指定したオブジェクト配下のビジュアル要素より特定のビジュアル要素を探索する.
		/// </summary>
		/// <typeparam name="T">特定のビジュアル要素の型</typeparam>
		/// <param name="obj">型指定したオブジェクト</param>
		/// <returns>特定のビジュアル要素(見つからなかった場合は、Null)</returns>
		public static T FindVisualChild<T>(DependencyObject obj) where T : DependencyObject
        {
            if (obj != null)
            {
                // Depth-first, pre-order search: each child is tested before its subtree, so the
                // first match in visual order is returned, and null comes back when nothing
                // matches or obj is null.
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                    // The null check is redundant with the type test, since is T is false for
                    // null.
                    if (child != null && child is T)
                    {
                        return (T)child;
                    }

                    T childOfChild = FindVisualChild<T>(child);
                    if (childOfChild != null)
                    {
                        return childOfChild;
                    }
                }
            }
            return null;
        }
        private void list_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Finds the ScrollViewer inside the ListBox template, so the cards can be scrolled
            // from the wheel.
            var viewer = FindVisualChild<ScrollViewer>(sender as ListBox);

            if (viewer != null)
            {
                var delta = e.Delta;

                // Turns the vertical wheel into horizontal movement. A negative delta, such as
                // -120 when the wheel turns toward the user, moves one line right; a positive one
                // moves left; zero moves neither way.
                if (delta < 0)
                {
                    viewer.LineRight();
                }
                
                if (delta > 0)
                {
                    viewer.LineLeft();
                }
                // Resets the vertical offset after each step, so the wheel only ever moves the
                // cards sideways.
                viewer.ScrollToTop();
            }
        }
        /// <summary>
        /// A node selected is listed by treeViewItem_Selected; with none (another flow, or no
        /// project) the cards go.
        /// </summary>
        private void treeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (e.NewValue == null)
            {
                // Passing null leaves an empty collection as ItemsSource, which clears the cards.
                RefreshListBox(null);
            }
        }

        // Delete ボタンクリック
        private void delElementButton_Click(object sender, RoutedEventArgs e)
        {
            // Works on the tree selection, not on a card; a null selection or a non-XElement item
            // does nothing.
            XElement element = treeView.SelectedItem as XElement;
            if (element != null)
            {
                // Removeを決行する
                element.Remove();
            }
        }
        private void PreviewMouseRightButtonDown_Click(object sender, MouseButtonEventArgs e)
        {
            VisualUpwardSearch<TreeViewItem>(e.OriginalSource as DependencyObject);
        }

        /// <summary>
        /// Gives the node under the pointer a fresh context menu. Focusing the TreeViewItem selects
        /// it, so the menu items, which all read treeView.SelectedItem, act on the node that was
        /// right-clicked.
        /// </summary>
        private void TreeViewItem_PreviewMouseRightButtonDown(object sender, MouseEventArgs e)
        {
            TreeViewItem item = VisualUpwardSearch<TreeViewItem>(e.OriginalSource as DependencyObject) as TreeViewItem;
            if (item != null)
            {
                item.ContextMenu = GetItemRightContextMenu();
                item.Focus();
                // Marking the press handled stops it from routing on to the tree and its
                // ancestors.
                e.Handled = true;
            }
        }

        private static DependencyObject VisualUpwardSearch<T>(DependencyObject source)
        {
            // Compares the exact runtime type, so a subclass of T is passed over. The result is
            // null when the visual root is reached without a match.
            while (source != null && source.GetType() != typeof(T))
                source = VisualTreeHelper.GetParent(source);

            return source;
        }

        private ContextMenu GetItemRightContextMenu()
        {
            // A new menu is built on every right-click, with add-child, delete and update items
            // wired to handlers that use the tree selection.
            ContextMenu stripMenu = new ContextMenu();

            //CreateMenuItem

            MenuItem addNodemenuItem = new MenuItem();
            addNodemenuItem.Header = "子要素追加";
            addNodemenuItem.Click += new RoutedEventHandler(addNodemenuItem_Click);
            stripMenu.Items.Add(addNodemenuItem);

            MenuItem delmenuItem = new MenuItem();
            delmenuItem.Header = "削除";
            delmenuItem.Click += new RoutedEventHandler(delElementButton_Click);
            stripMenu.Items.Add(delmenuItem);

            MenuItem editmenuItem = new MenuItem();
            editmenuItem.Header = "更新";
            editmenuItem.Click += new RoutedEventHandler(editmenuItem_Click);
            stripMenu.Items.Add(editmenuItem);


            return stripMenu;
        }


        private void addNodemenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Empty SEQ and mode arguments, unlike addBefore_Click and addAfter_Click, which pass
            // a card's SEQ with "Before" or "After". ShowDialog blocks, so the refresh sees the
            // dialog's changes.
            AddBusinessView addBusinessView = new AddBusinessView(treeView.SelectedItem as XElement, "", "");
            addBusinessView.ShowDialog();
            RefreshListBox(treeView.SelectedItem as XElement);
        }

        private void addImagemenuItem_Click(object sender, RoutedEventArgs e)
        {
            AddBusinessView addBusinessView = new AddBusinessView(treeView.SelectedItem as XElement, "", "");
            addBusinessView.ShowDialog();
        }

        private void editmenuItem_Click(object sender, RoutedEventArgs e)
        {
            // After the modal edit dialog closes, the selected node's cards are rebuilt to show
            // the changed attributes.
            EditBusinessView editBusinessView = new EditBusinessView(treeView.SelectedItem as XElement);
            editBusinessView.ShowDialog();
            RefreshListBox(treeView.SelectedItem as XElement);
        }


        private void RemoveButtonClick(Object sender, RoutedEventArgs e)
        {
            // ContainerFromElement maps a button inside a card template to its ListBoxItem, whose
            // Content is the card's BusinessModel.
            var currContent = ((ListBoxItem)SubBusinessListBox.ContainerFromElement((Button)sender)).Content;
            SubBusinessListBox.SelectedItem = currContent;
            RemoveCard((BusinessModel)currContent);
        }

        /// <summary>
        /// Moves the list selection to the card whose field lost focus, so SelectedItem names the
        /// card just edited, and writes the edit to the card's node.
        /// </summary>
        private void LostFocusClick(Object sender, RoutedEventArgs e)
        {
            // A null container means the TextBox is not inside an item of this list; then nothing
            // is written.
            if (SubBusinessListBox.ContainerFromElement((TextBox)sender) != null)
            {
                BusinessModel selectedItem = (BusinessModel)((ListBoxItem)SubBusinessListBox.ContainerFromElement((TextBox)sender)).Content;
                SubBusinessListBox.SelectedItem = selectedItem;
                WriteCard(selectedItem);
            }
            else { return; }
        }

        private void PickBusinessImage_Click(Object sender, RoutedEventArgs e)
        {
            var currContent = ((ListBoxItem)SubBusinessListBox.ContainerFromElement((Button)sender)).Content;
            SubBusinessListBox.SelectedItem = currContent;
            PickForm((Button)sender, (BusinessModel)currContent);
        }

        private void DetailRemoveButtonClick(Object sender, RoutedEventArgs e)
        {
            // The item is looked up in the detail list but selected in SubBusinessListBox, which
            // is the list treeViewItem_Selected reads when it picks the display mode.
            var currContent = ((ListBoxItem)DetailBusinessListBox.ContainerFromElement((Button)sender)).Content;
            SubBusinessListBox.SelectedItem = currContent;
            RemoveCard((BusinessModel)currContent);
        }

        private void DetailLostFocusClick(Object sender, RoutedEventArgs e)
        {
            if (DetailBusinessListBox.ContainerFromElement((TextBox)sender) != null)
            {
                // Same lookup as LostFocusClick, but the item is taken from the detail list.
                var selectedItem = ((ListBoxItem)DetailBusinessListBox.ContainerFromElement((TextBox)sender)).Content;
                SubBusinessListBox.SelectedItem = selectedItem;
                WriteCard((BusinessModel)selectedItem);
            }
            else { return; }
        }

        private void NameDetailLostFocusClick(Object sender, RoutedEventArgs e)
        {
            if (DetailBusinessListBox.ContainerFromElement((TextBox)sender) != null)
            {
                BusinessModel selectedItem = (BusinessModel)((ListBoxItem)DetailBusinessListBox.ContainerFromElement((TextBox)sender)).Content;
                SubBusinessListBox.SelectedItem = selectedItem;
                // Warns about a blank name, which stays in the card and is not written to the node.
                // Name must not be null, because ToString is called on it.
                if (selectedItem.Name.ToString().Trim() == "")
                {
                    MessageBox.Show("業務フロー名は必須項目です", "業務整理", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                WriteCard(selectedItem);
            }
            else { return; }
        }

        private void DetailPickBusinessImage_Click(Object sender, RoutedEventArgs e)
        {
            // Finds the card in the detail list and opens the same form menu as
            // PickBusinessImage_Click.
            var currContent = ((ListBoxItem)DetailBusinessListBox.ContainerFromElement((Button)sender)).Content;
            SubBusinessListBox.SelectedItem = currContent;
            PickForm((Button)sender, (BusinessModel)currContent);
        }

        /// <summary>
        /// The element a card stands for: the child of the selected node with the card's Level and
        /// SEQ, or the selected node itself when the card shows that node.
        /// </summary>
        private XElement CardElement(BusinessModel card)
        {
            var element = treeView.SelectedItem as XElement;
            // Level and SEQ are compared as strings. For example, if the selected node has
            // children at Level "2" with SEQ "1", "2" and "3", a card with Level "2" and SEQ "2"
            // resolves to the second child. If no child matches, as with the single card
            // RefreshListBox builds for a childless node, the selected node is returned. The
            // result is null when nothing is selected.
            return element?.Elements().FirstOrDefault(x => x.Attribute("Level").Value == card.Level && x.Attribute("SEQ").Value == card.SEQ) ?? element;
        }

        private void WriteCard(BusinessModel card)
        {
            var node = CardElement(card);
            // A null node means nothing is selected in the tree; the view model then receives no
            // write.
            if (node != null)
            {
                (DataContext as BusinessViewModel)?.WriteCard(node, card);
            }
        }

        private void RemoveCard(BusinessModel card)
        {
            var node = CardElement(card);
            // An element with no parent, such as the document root, is never removed. After a
            // removal the selected node's cards are rebuilt.
            if (node?.Parent != null)
            {
                (DataContext as BusinessViewModel)?.RemoveNode(node);
                RefreshListBox(treeView.SelectedItem as XElement);
            }
        }

        /// <summary>
        /// Lists the project's forms under the button; the one picked is linked to the card.
        /// </summary>
        private void PickForm(Button button, BusinessModel card)
        {
            // A new menu is built on each click, and PlacementTarget opens it at the card's
            // button.
            var menu = new ContextMenu { PlacementTarget = button };
            foreach (var form in Forms)
            {
                var item = new MenuItem { Header = form.Form.Value.Name };
                // The foreach variable is new on each pass, so each menu item's handler links its
                // own form.
                item.Click += (s, e) =>
                {
                    // The element is resolved when the item is clicked, not when the menu is
                    // built, so it follows the tree selection at that moment.
                    var node = CardElement(card);
                    if (node != null)
                    {
                        (DataContext as BusinessViewModel)?.LinkForm(node, form);
                        // The card is updated directly, so it shows the linked form without a list
                        // refresh.
                        card.SelectedImageId = form.Form.Value.UniId;
                        card.SelectedImageName = form.Form.Value.Name;
                    }
                };
                menu.Items.Add(item);
            }
            menu.IsOpen = true;
        }

        public void RefreshListBox(XElement element)
        {
            // Three outcomes for a non-null element: one card per child element; one card for the
            // element itself when it has nodes but no child elements; or, when it has no nodes at
            // all, one card for itself unless its Level is "0".
            SelectedNodeList = new ObservableCollection<BusinessModel>();
            if (element != null)
            {
                if (element.FirstNode != null)
                {
                    IEnumerable<XElement> childList = element.Elements();
                    if (childList != null)
                    {
                        foreach (var item in childList)
                        {
                            BusinessModel selectedItem = new BusinessModel();
                            selectedItem.ElementName = item.Name.LocalName;
                            // Each attribute is read with .Value, so every child element must
                            // carry Level, SEQ, Info1-3, SelectedImage and Name.
                            selectedItem.Level = item.Attribute("Level").Value;
                            selectedItem.SEQ = item.Attribute("SEQ").Value;
                            selectedItem.Info1 = item.Attribute("Info1").Value;
                            selectedItem.Info2 = item.Attribute("Info2").Value;
                            selectedItem.Info3 = item.Attribute("Info3").Value;
                            // An unparsable SelectedImage gives 0. For example, "42" gives 42 and
                            // "abc" gives 0.
                            selectedItem.SelectedImageId = (long.TryParse(item.Attribute("SelectedImage").Value, out var id) ? id : 0);
                            // The null-conditional chain gives a null name when no form has that
                            // UniId.
                            selectedItem.SelectedImageName =
                                Forms
                                    .FirstOrDefault(m => m.Form.Value.UniId == selectedItem.SelectedImageId)?
                                    .Form?.Value?.Name;
                            selectedItem.Name = item.Attribute("Name").Value;
                            // A leaf child gets a gray arrow and black text; a child that has
                            // nodes of its own gets a blue arrow and white text.
                            if (item.FirstNode == null)
                            {
                                selectedItem.Image = @"../images/right-arrow-gray.png";
                                selectedItem.Foreground = "Black";
                            }
                            else
                            {
                                selectedItem.Image = @"../images/right-arrow-blue.png";
                                selectedItem.Foreground = "White";
                            }
                            SelectedNodeList.Add(selectedItem);
                        }
                    }
                    //If nodes exist and no node group
                    if (SelectedNodeList.Count == 0)
                    {
                        BusinessModel selectedItem = new BusinessModel();
                        selectedItem.ElementName = element.Name.LocalName;
                        selectedItem.Level = element.Attribute("Level").Value;
                        selectedItem.SEQ = element.Attribute("SEQ").Value;
                        selectedItem.Info1 = element.Attribute("Info1").Value;
                        selectedItem.Info2 = element.Attribute("Info2").Value;
                        selectedItem.Info3 = element.Attribute("Info3").Value;
                        selectedItem.SelectedImageId = long.TryParse(element.Attribute("SelectedImage").Value, out var id) ? id : 0;
                        selectedItem.SelectedImageName =
                            Forms
                                .FirstOrDefault(m => m.Form.Value.UniId == selectedItem.SelectedImageId)?
                                .Form?.Value?.Name;
                        selectedItem.Name = element.Attribute("Name").Value;
                        selectedItem.Image = @"../images/right-arrow-gray.png";
                        selectedItem.Foreground = "Black";
                        SelectedNodeList.Add(selectedItem);
                    }
                }
                else if (!element.Attribute("Level").Value.Equals("0"))
                {
                    // Reached only when the element has no child nodes. A Level "0" element in
                    // that state gets no card, so the list stays empty.
                    BusinessModel selectedItem = new BusinessModel();
                    selectedItem.ElementName = element.Name.LocalName;
                    selectedItem.Level = element.Attribute("Level").Value;
                    selectedItem.SEQ = element.Attribute("SEQ").Value;
                    selectedItem.Info1 = element.Attribute("Info1").Value;
                    selectedItem.Info2 = element.Attribute("Info2").Value;
                    selectedItem.Info3 = element.Attribute("Info3").Value;
                    selectedItem.SelectedImageId = (long.TryParse(element.Attribute("SelectedImage").Value, out var id) ? id : 0);
                    selectedItem.SelectedImageName =
                                Forms
                                    .FirstOrDefault(m => m.Form.Value.UniId == selectedItem.SelectedImageId)?
                                    .Form?.Value?.Name;
                    selectedItem.Name = element.Attribute("Name").Value;
                    selectedItem.Image = @"../images/right-arrow-gray.png";
                    selectedItem.Foreground = "Black";
                    SelectedNodeList.Add(selectedItem);

                }
            }
            // Assigning the new collection replaces the list's items, which also drops the list's
            // current selection.
            SubBusinessListBox.ItemsSource = SelectedNodeList;

        }
        private void BackButton_Click(object sender, RoutedEventArgs e)
        {
            // Focusing the parent container selects it, which runs treeViewItem_Selected and lists
            // the parent's children.
            treeViewItemSelectedParent.Focus();
        }
        private void treeViewItem_Selected(object sender, RoutedEventArgs e)
        {
            XElement selectedItem;
            selectedItem = (XElement)treeView.SelectedItem;
            // When no card is chosen, a new BusinessModel is used, so ForDetailNode keeps its
            // default value.
            BusinessModel listSelectedItem = new BusinessModel();
            if (SubBusinessListBox.SelectedItem != null)
            {
                listSelectedItem = (BusinessModel)SubBusinessListBox.SelectedItem;
            }
            // The cards of the node now selected, once the chosen card's mode has been read.
            RefreshListBox(selectedItem);

            if (selectedItem.Name.LocalName == "ProjectRoot")
            {
                BackNodeButton.Visibility = Visibility.Collapsed;
            }
            // A node with children keeps the mode of the card chosen before: detail if that card
            // had ForDetailNode set, otherwise the card strip. A leaf always shows the detail
            // list.
            if (selectedItem.FirstNode != null)
            {
                if (listSelectedItem.ForDetailNode)
                {
                    SubBusinessListBox.Visibility = Visibility.Collapsed;
                    DetailBusinessListBox.Visibility = Visibility.Visible;
                }
                else
                {
                    SubBusinessListBox.Visibility = Visibility.Visible;
                    DetailBusinessListBox.Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                SubBusinessListBox.Visibility = Visibility.Collapsed;
                DetailBusinessListBox.Visibility = Visibility.Visible;
            }

            // For this handler, e.OriginalSource is the container that was just selected.
            treeViewItemSelected = e.OriginalSource as TreeViewItem;
            DependencyObject currentSelectedItem = VisualTreeHelper.GetParent(treeViewItemSelected);
            if (currentSelectedItem != null)
            {
                // The walk starts above the container. For a top-level node, no ancestor is a
                // TreeViewItem, so the loop runs off the visual root and the parent field becomes
                // null.
                while (!(currentSelectedItem is TreeViewItem) && currentSelectedItem != null)
                {
                    currentSelectedItem = VisualTreeHelper.GetParent(currentSelectedItem);
                }
                treeViewItemSelectedParent = currentSelectedItem as TreeViewItem;

            }
        }
        /// <summary>
        /// The DataContext test uses reference equality on object. A match on the TreeView itself
        /// gives null, since it is not a TreeViewItem.
        /// </summary>
        private TreeViewItem FindTreeViewItem(ItemsControl container, object item)
        {
            // コンテナが未設定の場合は失敗
            if (container == null || item == null) return null;

            // アイテムが指定された場所を探しました？
            // 注意: これが単純に比較できない場合は、ICompareable を実装する必要があります
            if (container.DataContext == item) return container as TreeViewItem;

            // TreeView のコンテナ(TreeViewItem)を列挙し、再帰的に関数を呼び出します。
            int itemCount = container.Items.Count;
            for (int i = 0; i < itemCount; i++)
            {
                // コンテナ(TreeViewItem)を取得します
                TreeViewItem subContainer = (TreeViewItem)container.ItemContainerGenerator.ContainerFromIndex(i);

                // Containerが未生成の場合(一回も表示されてない場合)は処理は行わない
                if (subContainer != null)
                {
                    // 再帰呼び出し
                    TreeViewItem tvi = FindTreeViewItem(subContainer, item);
                    if (tvi != null) return tvi;
                }
            }

            return null;
        }
        private void ListBoxItem_Click(object sender, RoutedEventArgs e)
        {
            // The sender is a MenuItem inside a card template. Setting ForDetailNode on the card
            // lets treeViewItem_Selected keep the detail list visible after the tree selection
            // moves.
            BusinessModel selectedItem = (BusinessModel)((ListBoxItem)SubBusinessListBox.ContainerFromElement((MenuItem)sender)).Content;
            selectedItem.ForDetailNode = true;
            SubBusinessListBox.SelectedItem = selectedItem;
            SubBusinessListBox.Visibility = Visibility.Collapsed;
            DetailBusinessListBox.Visibility = Visibility.Visible;

            // A collapsed node has no containers for its children until it is expanded and laid
            // out.
            treeViewItemSelected.IsExpanded = true;
            treeViewItemSelected.UpdateLayout();
            // Finds the child container whose element has the card's Level and SEQ, the same key
            // CardElement uses.
            for (int index = 0; index < treeViewItemSelected.Items.Count; index++)
            {
                TreeViewItem treeViewItem =
                    (TreeViewItem)treeViewItemSelected.ItemContainerGenerator
                    .ContainerFromIndex(index);
                XElement xElement = treeViewItem.DataContext as XElement;
                if (xElement.Attribute("Level").Value == selectedItem.Level &&
                    xElement.Attribute("SEQ").Value == selectedItem.SEQ)
                {
                    treeViewItemSelectedListItem = treeViewItem;
                    break;
                }
            }

            // Focusing the child container selects it in the tree, which fires
            // treeViewItem_Selected and lists that child's cards.
            treeViewItemSelectedListItem.Focus();
        }

        //マウスドラッグした時の処理
        private void treeView_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    // ウィンドウサイズに対してクリック位置を取得する
                    Point currentPosition = e.GetPosition(this.treeView);

                    // A drag starts only after the pointer moves more than 10 units from
                    // _lastMouseDown on either axis, so a plain click does not begin one.
                    if ((Math.Abs(currentPosition.X - this._lastMouseDown.X) > 10.0) ||
                        (Math.Abs(currentPosition.Y - this._lastMouseDown.Y) > 10.0))
                    {
                        // A null hit test means the pointer is not over the tree's content, so no
                        // drag starts.
                        if (VisualTreeHelper.HitTest(treeView, currentPosition) == null)
                        {
                            return;
                        }

                        this.draggedSourceElement = (XElement)this.treeView.SelectedItem;
                        if (this.draggedSourceElement != null)
                        {
                            DragDropEffects dragdropEffects;
                            // DoDragDrop blocks until drop or cancel. Meanwhile DragOver and Drop
                            // set draggedTargetElement, and the effect Drop sets is returned here.
                            if ((dragdropEffects = DragDrop.DoDragDrop(this.treeView, this.treeView.SelectedValue, DragDropEffects.Move)) != DragDropEffects.None)
                            {
                                // The target is checked again before moving, since Drop sets Move
                                // without calling CheckDropTarget.
                                if ((dragdropEffects.HasFlag(DragDropEffects.Move)) && (this.draggedTargetElement != null))
                                {
                                    // 6. ノードが移動することを確認します。
                                    if (this.CheckDropTarget(this.draggedSourceElement, this.draggedTargetElement))
                                    {
                                        this.MoveElement(this.draggedSourceElement, this.draggedTargetElement);
                                        draggedSourceElement = null;
                                        draggedTargetElement = null;
                                    }

                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        //マウスドラッグ中の処理
        private void treeView_DragOver(object sender, DragEventArgs e)
        {
            try
            {
                // ウィンドウサイズに対してクリック位置を取得する
                Point currentPosition = e.GetPosition(this.treeView);

                if ((Math.Abs(currentPosition.X - this._lastMouseDown.X) > 10.0) ||
                    (Math.Abs(currentPosition.Y - this._lastMouseDown.Y) > 10.0))
                {
                    // 2. ドロップ先のポイントを取得
                    TreeViewItem tvi = GetNearestContainer(e.OriginalSource as UIElement);
                    // The target is rewritten on every move over the tree, so a drop acts on the
                    // last node passed over.
                    this.draggedTargetElement = (XElement)tvi.DataContext;

                    // 3. ドロップ先のポイントとドロップされる先をチェックする
                    if (CheckDropTarget(this.draggedSourceElement, this.draggedTargetElement))
                    {
                        // 4. drag moveをセットする。
                        e.Effects = DragDropEffects.Move;
                    }
                    else
                    {
                        // 5. その他
                        e.Effects = DragDropEffects.None;
                    }

                }
                // Handling the event keeps default drag processing from replacing the chosen
                // Effects.
                e.Handled = true;
            }
            catch (Exception)
            {
            }
        }

        //マウスドロップ時の処理
        private void treeView_Drop(object sender, DragEventArgs e)
        {
            try
            {
                // The effect starts as None and becomes Move only when a target container and a
                // source both exist; it becomes DoDragDrop's return value in treeView_MouseMove.
                e.Effects = DragDropEffects.None;
                e.Handled = true;
                TreeViewItem targetItem = GetNearestContainer(e.OriginalSource as UIElement);
                this.draggedTargetElement = (XElement)targetItem.DataContext;
                // 2. チェックターゲットをドロップする
                if ((targetItem != null) && (this.draggedSourceElement != null))
                {
                    // 3. move eventを実行
                    e.Effects = DragDropEffects.Move;
                }
            }
            catch (Exception)
            {
            }
        }

        private Boolean CheckDropTarget(XElement sourceElement, XElement targetElement)
        {
            // check whether the target node is a child of the source node
            if (targetElement.AncestorsAndSelf().Contains(sourceElement))
            {
                return false;
            }

            // Level "0" elements can neither be dragged nor be drop targets.
            if (sourceElement.Attribute("Level").Value.Equals("0"))
            {
                return false;
            }

            if (targetElement.Attribute("Level").Value.Equals("0"))
            {
                return false;
            }

            return true;
        }

        private void MoveElement(XElement sourceElement, XElement targetElement)
        {
            String sourceName = sourceElement.Attribute("Name").Value;
            String targetName = targetElement.Attribute("Name").Value;
            if (MessageBox.Show(
                    "「" + sourceName + "」を「" + targetName +
                    "」の後ろに移動しますか？", "",
                    MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                // Nothing moves unless the user answers Yes.
                try
                {
                    //親のノードを取得
                    this.insertElement(sourceElement, targetElement);
                    // LINQ to XML copies an element that already has a parent when it is added
                    // elsewhere, so the original is still in its old place here. It is removed,
                    // and its former siblings are renumbered from 1.
                    if (sourceElement.Parent != null)
                    {

                        XElement sourceParent = this.draggedSourceElement.Parent;
                        this.draggedSourceElement.Remove();
                        int seq = 1;
                        foreach (var item in sourceParent.Elements())
                        {
                            item.Attribute("SEQ").Value = seq.ToString();
                            seq++;
                        }
                        // The old parent's cards are shown after the move, whatever node was
                        // selected before.
                        RefreshListBox(sourceParent);
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        public void addChild(TreeViewItem sourceItem, TreeViewItem targetItem)
        {
            // Copies only each Header, recursively, into new TreeViewItems under targetItem; the
            // source items are left where they are.
            TreeViewItem item = new TreeViewItem();
            item.Header = sourceItem.Header;
            targetItem.Items.Add(item);
            foreach (TreeViewItem subItem in sourceItem.Items)
            {
                this.addChild(subItem, item);
            }
        }

        public void addElement(XElement sourceElement, XElement targetElement)
        {
            //targetElementのレベルを比較する必要がある
            int targetElementLevel = int.Parse(targetElement.Attribute("Level").Value);
            String sourceElementSEQ;
            String sourceElementLevel;

            int sourceElementLevelInt = int.Parse(sourceElement.Attribute("Level").Value);
            // Shifts the moved subtree so the source becomes one level below the target. For
            // example, a target at Level 1 and a source at Level 3 give -1, so source levels 3 and
            // 4 become 2 and 3.
            int plusValue = targetElementLevel + 1 - sourceElementLevelInt;


            if (targetElement.FirstNode == null)
            {
                sourceElementSEQ = "1";
            }
            else
            {
                // The new SEQ is one more than the last child's, so a last child with SEQ "4"
                // gives "5". An empty target gives "1".
                sourceElementSEQ = (int.Parse(((XElement)targetElement.LastNode).Attribute("SEQ").Value)+1).ToString();
            }
            sourceElement.Attribute("SEQ").Value = sourceElementSEQ;

            foreach (XElement element in sourceElement.DescendantsAndSelf())
            {
                sourceElementLevel = (int.Parse(element.Attribute("Level").Value) + plusValue).ToString();
                element.Attribute("Level").Value = sourceElementLevel;
            }
            targetElement.Add(sourceElement);
        }

        public void insertElement(XElement sourceElement, XElement targetElement)
        {
            int targetElementLevel = int.Parse(targetElement.Attribute("Level").Value);
            String sourceElementLevel;

            int sourceElementLevelInt = int.Parse(sourceElement.Attribute("Level").Value);
            // The source ends at the target's own level, as its sibling. For example, a target at
            // Level 2 and a source at Level 3 give -1 for every element in the source subtree.
            int plusValue = targetElementLevel - sourceElementLevelInt;

            foreach (XElement element in sourceElement.DescendantsAndSelf())
            {
                sourceElementLevel = (int.Parse(element.Attribute("Level").Value) + plusValue).ToString();
                element.Attribute("Level").Value = sourceElementLevel;
            }
            // The source goes directly after the target. All of the target parent's child elements
            // are then renumbered 1..n in document order, so SEQ follows position.
            targetElement.AddAfterSelf(sourceElement);
            XElement parentOfSource = targetElement.Parent;
            int seq = 1;
            foreach (var item in parentOfSource.Elements())
            {
                item.Attribute("SEQ").Value = seq.ToString();
                seq++;
            }
        }

        private TreeViewItem GetNearestContainer(UIElement element)
        {
            TreeViewItem container = element as TreeViewItem;

            // Walks up the visual tree to the nearest TreeViewItem. The walk stops with null at
            // the root or at a parent that is not a UIElement.
            while ((container == null) && (element != null))
            {
                element = VisualTreeHelper.GetParent(element) as UIElement;
                container = element as TreeViewItem;
            }

            return container;
        }
        private void addNode_Click(object sender, RoutedEventArgs e)
        {
            XElement element = (XElement)treeView.SelectedItem;
            // Adds a child to the selected node, as the tree's 子要素追加 does; nothing without a flow.
            if (element == null)
            {
                return;
            }
            new AddBusinessView(element, "", "").ShowDialog();
            RefreshListBox(element);
            // For AddXMLNodeButton, a node with children keeps the current mode, and a childless
            // node shows the detail list. Any other sender shows the card strip.
            if (sender is Button button && button.Name.Equals("AddXMLNodeButton"))
            {
                if (element.HasElements)
                {
                    if (DetailBusinessListBox.Visibility == Visibility.Visible)
                    {
                        SubBusinessListBox.Visibility = Visibility.Collapsed;
                        DetailBusinessListBox.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        SubBusinessListBox.Visibility = Visibility.Visible;
                        DetailBusinessListBox.Visibility = Visibility.Collapsed;
                    }
                }
                else
                {
                    SubBusinessListBox.Visibility = Visibility.Collapsed;
                    DetailBusinessListBox.Visibility = Visibility.Visible;
                }
            }
            else
            {
                SubBusinessListBox.Visibility = Visibility.Visible;
                DetailBusinessListBox.Visibility = Visibility.Collapsed;

            }

            BackNodeButton.Visibility = Visibility.Collapsed;
        }

        private void addBefore_Click(object sender, RoutedEventArgs e)
        {
            BusinessModel selectedItem = (BusinessModel)((ListBoxItem)SubBusinessListBox.ContainerFromElement((MenuItem)sender)).Content;
            SubBusinessListBox.SelectedItem = selectedItem;

            XElement element = treeView.SelectedItem as XElement;
            // Passes the card's SEQ with "Before", so the dialog is told where among the selected
            // node's children the new node goes; addAfter_Click passes "After".
            AddBusinessView addBusinessView = new AddBusinessView(element, selectedItem.SEQ, "Before");
            addBusinessView.ShowDialog();
            //元から存在しているListBoxに対してノードを再描写
            RefreshListBox(element);
        }

        private void addAfter_Click(object sender, RoutedEventArgs e)
        {
            BusinessModel selectedItem = (BusinessModel)((ListBoxItem)SubBusinessListBox.ContainerFromElement((MenuItem)sender)).Content;
            SubBusinessListBox.SelectedItem = selectedItem;

            XElement element = treeView.SelectedItem as XElement;
            AddBusinessView addBusinessView = new AddBusinessView(element, selectedItem.SEQ, "After");
            addBusinessView.ShowDialog();
            //元から存在しているListBoxに対してノードを再描写
            RefreshListBox(element);
        }
        private void DetailButton_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // A left click opens the button's own context menu, placed at the button.
            if (e.ChangedButton == MouseButton.Left)
            {
                var obj = sender as Button;
                // コンテキストメニューを取得
                var menu = obj.ContextMenu;
                // 実行するオブジェクトを登録(現在のコントロールを登録)
                menu.PlacementTarget = obj;
                // メニューを表示
                menu.IsOpen = true;
            }
        }

        private void DetailButton_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Marks the right-button release handled, so it routes no further.
            e.Handled = true;
        }

        /// <summary>
        /// 子要素追加 adds a child to the card's node. The clicks of its items bubble up to 追加
        /// once their card may be gone from the list, and are left there.
        /// </summary>
        private void MenuItemAdd_Click(object sender, RoutedEventArgs e)
        {
            if (e.OriginalSource != sender)
            {
                return;
            }
            BusinessModel selectedItem = (BusinessModel)((ListBoxItem)SubBusinessListBox.ContainerFromElement((MenuItem)sender)).Content;
            SubBusinessListBox.SelectedItem = selectedItem;
            var node = CardElement(selectedItem);
            if (node != null)
            {
                new AddBusinessView(node, "", "").ShowDialog();
                // Rebuilds the selected node's cards. A card whose node has just gained its first
                // child turns into a blue card.
                RefreshListBox(treeView.SelectedItem as XElement);
            }
        }
        private void MenuItemGotFocus(object sender, RoutedEventArgs e)
        {
            // Stops GotFocus from a menu item routing on to its ancestors.
            e.Handled = true;
        }
        private void treeView_Loaded(object sender, RoutedEventArgs e)
        {
            if (treeView.SelectedItem == null)
            {
                // ContainerFromIndex gives null when the tree has no items or the first container
                // has not been generated yet.
                TreeViewItem firstItem = (TreeViewItem)treeView.ItemContainerGenerator.ContainerFromIndex(0);
                if (firstItem != null)
                {
                    treeViewItemSelectedListItem = firstItem;
                    // Focusing the first container selects it, so SelectedItem is set before the
                    // cards are built.
                    treeViewItemSelectedListItem.Focus();
                    XElement element = treeView.SelectedItem as XElement;
                    RefreshListBox(element);
                }
            }

        }
    }
}
