/*
 * Modal dialog that inserts a new, empty Element node, named by the user, under a given parent
 * XElement. The node goes before or after the child whose SEQ equals the passed SEQ, or is
 * appended last, and its Level is one deeper than the parent's. After insertion the loop renumbers
 * every child of the parent so SEQ runs 1, 2, 3 in document order. DialogResult tells the caller
 * whether the user confirmed or cancelled.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml.Linq;
using TelvoTra.Infrastructure.Helpers;
using System.Security;
using System.Runtime.CompilerServices;
using TelvoTra.Infrastructure.Services;
using TelvoTra.Infrastructure;

namespace TelvoTra.Modules.Business.Views
{
    /// <summary>
    /// AddBusinessView.xaml の相互作用ロジック
    /// </summary>
    public partial class AddBusinessView : Window
    {
        XElement element = null;
        XDocument document = null;
        string SEQ;
        string BeforeAfter;
        public AddBusinessView(XElement element, string SEQ, string BeforeAfter)
        {
            InitializeComponent();
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            this.element = element;
            this.SEQ = SEQ;
            this.BeforeAfter = BeforeAfter;
            AddXMLPath.Content = GetPathToNode.GetPathToNodeWithoutRoot(element);
        }

        private void Add_Click(object sender, RoutedEventArgs e)
        {
            // A whitespace-only name counts as blank, so the label turns red and the dialog stays
            // open.
            if (string.IsNullOrEmpty(nameTextBox.Text.Trim()))
            {
                MessageBox.Show("業務フロー名は必須項目です!");
                nameLabel.Foreground = new SolidColorBrush(Colors.Red);
                return;
            }

            // When element is null nothing is inserted, yet the dialog still closes with
            // DialogResult true.
            if (!string.IsNullOrEmpty(nameTextBox.Text) && element != null)
            {
                XNamespace ns = element.Name.Namespace;
                // The parent must carry an integer Level attribute, or parsing throws; a parent at
                // Level 2 yields a child at Level 3.
                int Level = int.Parse(element.Attribute("Level").Value) + 1;
                string LevelText = Level.ToString();
                AddXMLPath.Content = GetPathToNode.GetPathToNodeWithoutRoot(element);
                var newElement =
                        new XElement(ns + "Element",
                            new XAttribute("SelectedImage", "0"),
                            new XAttribute("Level", LevelText),
                            new XAttribute("SEQ", ""),
                            new XAttribute("Info1",""),
                            new XAttribute("Info2",""),
                            new XAttribute("Info3",""),
                            new XAttribute("Id",""),
                            new XAttribute("Name", nameTextBox.Text)) { Value = "" };

                foreach(var oldElement in element.Elements())
                {
                    // Every child whose SEQ matches gets the insert. With a BeforeAfter value
                    // other than "After" or "Before" the entry is added last, below.
                    if(oldElement.Attribute("SEQ").Value == SEQ)
                    {
                        if(BeforeAfter == "After")
                        {
                            oldElement.AddAfterSelf(newElement);
                        }
                        else if(BeforeAfter == "Before")
                        {
                            oldElement.AddBeforeSelf(newElement);
                        }
                    }
                }

                // A child added with no card to place it by (the tree's "add child") goes last.
                if (newElement.Parent == null)
                {
                    element.Add(newElement);
                }

                // Example: children with SEQ 1, 2, 3 and an insert After SEQ 2 end up numbered 1,
                // 2, 3 (new), 4.
                int i = 1;
                foreach(var child in element.Elements())
                {
                    child.Attribute("SEQ").Value = i.ToString();
                    i++;
                }
            }

            // Setting true makes the caller's ShowDialog return true.
            DialogResult = true;
            Close();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}
