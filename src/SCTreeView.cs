/*
 * Builds and maintains the WPF navigation tree and its context menu for the console window.
 * ItemInitialize makes each TreeViewItem, with a header from IconCreate (optional image plus
 * text). It styles the item as root, sub-item or plain leaf from its header text and wires the
 * manager's selection, right-click and key handlers. ItemAdd then places it at the top level or
 * under a parent, ItemUpdate swaps one in place, ClearItems empties a node and Sort applies a
 * Uid-based ordering. Selection is restored through the manager's shared m_PreviousSelectedItem
 * string, and every method catches exceptions and writes them to the debug trace instead of
 * throwing.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using System.Security.Principal;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows;
using System.Windows.Input;

namespace spacedeskConsole
{
    /// <summary>
    /// Stateless static helpers; all tree state lives in the SCTreeViewManager passed into each
    /// call.
    /// </summary>
    class SCTreeView
    {
        //--------------------------------------------------------------------------------------------
        // Gui Functions for main TreeView...
        public static void ItemAdd( SCTreeViewManager Manager, Object RootItem, Object Item, string strItem, bool bIsRoot = false )
        {
            try {
                // bIsRoot chooses between adding to the TreeView itself and adding as a child of
                // RootItem.
                if( bIsRoot )
                {
                    Manager.TreeViewMain.Items.Add(Item);

                    // Only when no earlier selection is remembered does the control page get the
                    // default selection. A null m_PreviousSelectedItem compares unequal to the
                    // empty string, so it also skips this default.
                    if (String.Compare(Manager.m_PreviousSelectedItem, string.Empty) == 0)
                    {
                        // If Item is not a TreeViewItem, TVI is null and reading its Uid throws;
                        // the catch below traces it and nothing more is done.
                        TreeViewItem TVI = Item as TreeViewItem;
                        if ( String.Compare(SConsole.CONST.LEAF_MAIN_CONTROL, TVI.Uid) == 0)
                        {
                            //Set 'Control' main page as selected item & configure...
                            TVI.IsExpanded = true;
                            // Selecting here raises the manager's Selected handler wired in
                            // ItemInitialize, so the page opens as soon as the node is added.
                            TVI.IsSelected = true;
                        }
                    }
                }
                else 
                {
                    // Scans only the top-level items. If any of them already has a Uid equal to
                    // strItem, the child is not added and the method returns on the first match.
                    foreach (TreeViewItem TreeViewItem in Manager.TreeViewMain.Items.Cast<TreeViewItem>().Where(TreeViewItem => TreeViewItem.Uid.ToString() == strItem)) {
                            return;                            
                    }

                    (RootItem as TreeViewItem).Items.Add(Item);

                   // Restores a child's selection by comparing the remembered name with strItem
                   // after SCClient.ClipPrefix, not with the raw string.
                   if (string.Compare(Manager.m_PreviousSelectedItem, SCClient.ClipPrefix(strItem)) == 0)
                   {
                        (Item as TreeViewItem).IsSelected = true;
                   }
                }
            }
            catch (Exception ex) {
                // Failures are logged and swallowed, so callers cannot tell whether the item was
                // added.
                SCUtil.DebugTrace("EXCEPTION: SCTreeView.ItemAdd - " +  ex.Message);
            }
        }

        /// <summary>
        /// Replaces the element at index by removing and reinserting, so the other siblings keep
        /// their positions. Nothing happens unless bIsRoot is true, and a null RootItem targets the
        /// TreeView's own items.
        /// </summary>
        public static void ItemUpdate( SCTreeViewManager Manager, Object RootItem, Object NewItem, int index, bool bIsRoot = false )
        {
            try {
                if (bIsRoot)
                {
                    if (RootItem != null)
                    {
                        TreeViewItem tItem = RootItem as TreeViewItem;

                        // An out-of-range index throws here before the insert, so the collection
                        // is left unchanged and only a trace is written.
                        tItem.Items.RemoveAt(index);
                        tItem.Items.Insert(index, NewItem);                        
                    }
                    else 
                    {
                        Manager.TreeViewMain.Items.RemoveAt(index);
                        Manager.TreeViewMain.Items.Insert(index, NewItem);
                    }
                }
            }
            catch (Exception ex) {
                SCUtil.DebugTrace("EXCEPTION: SCTreeView.ItemUpdate - " +  ex.Message);
            }
        }

        //--------------------------------------------------------------------------------------------
        // Gui Functions for Contextmenu of TreeView ...

        public static object ItemInitialize(SCTreeViewManager Manager, string strPathIcon, string HeaderText, bool bIsValidForContextMenu, bool bIsSelected = false)
        {
            try {
                //Icon...
                object oIcon = IconCreate(strPathIcon, HeaderText);

                //TreeViewItem...
                TreeViewItem newItem = new TreeViewItem();
                // The header text doubles as the Uid. ItemAdd's duplicate check, Sort's "Uid" sort
                // key and the root/sub tests all read this value.
                newItem.Uid = HeaderText;

                //Event handlers...
                newItem.Selected += new RoutedEventHandler(Manager.TreeViewItem_Selected);
                newItem.Header = oIcon;
                newItem.Padding = new Thickness(0, 2, 5, 2);
                newItem.IsExpanded = true;
                newItem.Style = Manager.TreeViewMain.ItemContainerStyle;
                // The caller's bIsSelected is only a starting value; the previous-selection check
                // below can turn it on but never off.
                newItem.IsSelected = bIsSelected;

                if (PrivateIsRootItem(HeaderText))
                {
                    // Root items get a fixed green foreground that their text inherits.
                    newItem.Foreground = new SolidColorBrush(Color.FromRgb(0, 148, 49));
                }

                // Right-click and key handlers are attached only for headers that
                // SCClient.IsValidForContextMenu accepts; other items react to selection alone.
                if (SCClient.IsValidForContextMenu(HeaderText)) {
                    newItem.PreviewMouseRightButtonDown += new MouseButtonEventHandler(Manager.TreeViewItem_RightClick);
                    newItem.KeyDown += new KeyEventHandler(Manager.TreeViewItem_KeyDown);
                }

                if(PrivateIsRootItem(HeaderText) || PrivateIsSubItem(HeaderText) )
                {
                    newItem.Margin = new Thickness(0,0,0,0);
                }

                //Fontweights
                if (PrivateIsRootItem(HeaderText))
                {
                    // Heavy weight applies to the root's header text too, because IconCreate sets
                    // no local weight on root text and it inherits from the item.
                    newItem.FontWeight = FontWeights.Heavy;
                }
                else if(PrivateIsSubItem(HeaderText))
                {
                    newItem.FontWeight = FontWeights.Medium;
                }
                else  {
                    newItem.FontWeight = FontWeights.Normal;
                }

                //Set previously selected item ...
                if (String.Compare(Manager.m_PreviousSelectedItem, HeaderText) == 0)
                {
                    // Rebuilt items get their selection back by exact header match with the
                    // remembered name.
                    newItem.IsSelected = true;
                }

                return newItem;
            }
            catch (Exception ex) {
                SCUtil.DebugTrace("EXCEPTION: SCTreeView.ItemInitialize - " + ex.Message);
                // Callers receive null when construction fails.
                return null;
            }
        }

        /// <summary>
        /// Returns a horizontal StackPanel: an image when strPathIcon is non-null, followed by the
        /// header text.
        /// </summary>
        public static object IconCreate(string strPathIcon, string HeaderText)
        {
            try {
                StackPanel sp1 = new StackPanel();
                sp1.Orientation = Orientation.Horizontal;

                if (strPathIcon != null)
                {
                    System.Windows.Controls.Image img1 = new System.Windows.Controls.Image();
                    // The icon path is resolved as a relative URI, so it must name a resource
                    // reachable from the application.
                    img1.Source = new BitmapImage(new Uri(strPathIcon, UriKind.Relative));
                    // Leaf and sub-item icons are 17x19; root icons are enlarged to 23x26 below.
                    img1.Width = 17;
                    img1.Height = 19;

                    if (PrivateIsRootItem(HeaderText))
                    {
                        img1.Width = 23;
                        img1.Height = 26;
                    }

                    //UPDATED in V.1.1.1800
                    Thickness imageMargin = new Thickness(5, 5, 0, 0);
                    img1.Margin = imageMargin;

                    sp1.Children.Add(img1);
                }

                TextBlock tb1 = new TextBlock();
                tb1.FontSize = 13;
                // The two leading spaces separate the text from the icon, and the negative left
                // margin below pulls it back toward the image.
                tb1.Text = "  " + HeaderText;

                if (PrivateIsRootItem(HeaderText))
                {
                    // Sizes derive from the base 13: root text becomes 18 and sub-item text 16 at
                    // weight 550. Any other text stays 13 at weight 400, which overrides the
                    // Normal/Medium weight set on the item.
                    tb1.FontSize = tb1.FontSize + 5.0;
                } 
                else if(PrivateIsSubItem(HeaderText))
                {
                    tb1.FontSize = tb1.FontSize + 3.0;
                    tb1.FontWeight = FontWeight.FromOpenTypeWeight(550);
                }
                else {
                    tb1.FontWeight = FontWeight.FromOpenTypeWeight(400);
                }

                //UPDATED in V.1.1.1800
                Thickness textblockMargin = new Thickness(-3, 4, 20, 0);
                tb1.Margin = textblockMargin;

                sp1.Children.Add(tb1);

                return sp1;
            }
            catch (Exception ex) {
                SCUtil.DebugTrace("EXCEPTION: SCTreeView.IconCreate - " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Only a TreeViewItem can be emptied; null or any other object is ignored, so the
        /// TreeView's own top level cannot be cleared through this method.
        /// </summary>
        public static void ClearItems(Object ParentNode) 
        {
            try {
                if (ParentNode == null)
                {
                    return;
                }

                TreeViewItem thisItem = ParentNode as TreeViewItem;
                if(thisItem != null)
                {
                    if ( 0 < thisItem.Items.Count) {
                        thisItem.Items.Clear();
                    }
                }
            }
            catch (Exception ex) {
                SCUtil.DebugTrace("EXCEPTION: SCTreeView.ClearItems - " + ex.Message);
            }
        }

        //--------------------------------------------------------------------------------------------

        public static void ContextMenuItemAdd(ContextMenu cmMenu, string strItem, string strHeaderText, string strTag, RoutedEventHandler ClickEvent)
        {
            try {
                // Prevents duplicate entries by comparing header text. Headers built below are
                // TextBlocks, and any other header falls back to ToString.
                if (0 < cmMenu.Items.Count)
                {
                    for (int i = 0; i < cmMenu.Items.Count; i++)
                    {
                        MenuItem _Item = cmMenu.Items.GetItemAt(i) as MenuItem;

                        TextBlock _HeaderBlock = _Item.Header as TextBlock;
                        string strExistingHeader = _HeaderBlock != null ? _HeaderBlock.Text : _Item.Header.ToString();

                        // On a duplicate the method returns before the menu's Tag is updated, so
                        // Tag keeps the value from the last successful add.
                        if (0 == string.Compare(strExistingHeader, strHeaderText))
                        {
                            return;
                        }
                    }
                }

                TextBlock text1 = new TextBlock();
                text1.FontSize = 11;
                text1.Text = strHeaderText;
                text1.FontWeight = FontWeights.Bold;

                SolidColorBrush myBrushGreen = new SolidColorBrush(Colors.DarkGreen);
                text1.Foreground = myBrushGreen;

                // The entry's Tag carries strTag for ClickEvent to read, while the menu's Tag
                // records strItem for the whole menu.
                MenuItem newItem = new MenuItem() { Header = text1, Tag = strTag };
                newItem.Click += ClickEvent;
                cmMenu.Items.Add(newItem);
                cmMenu.Tag = strItem;
            }
            catch (Exception ex) {
                SCUtil.DebugTrace("EXCEPTION: SCTreeView.ContextMenuItemAdd - " + ex.Message);
            }
        }

        public static void Sort(TreeViewItem ParentNode, bool bIsAscending)
        {
            try {
                // LAN and USB lists match on prefix, so a Uid that starts with either constant
                // qualifies. The previous-connections and unassigned lists below need an exact
                // match. Lists with fewer than two children are left unsorted.
                if ((0 == String.Compare(ParentNode.Uid, 0, SConsole.CONST.LEAF_SUB_CONNECTIONS_LAN, 0, SConsole.CONST.LEAF_SUB_CONNECTIONS_LAN.Length) && 1 < ParentNode.Items.Count) ||
                    (0 == String.Compare(ParentNode.Uid, 0, SConsole.CONST.LEAF_SUB_CONNECTIONS_USB, 0, SConsole.CONST.LEAF_SUB_CONNECTIONS_USB.Length) && 1 < ParentNode.Items.Count)
                   )
                {
                    // Clearing first keeps exactly one sort key, so a later call with the other
                    // direction replaces the ordering instead of adding a second key.
                    ParentNode.Items.SortDescriptions.Clear();
                    // The sort compares the children's Uid strings, which are their header texts;
                    // ascending puts them in string order.
                    ParentNode.Items.SortDescriptions.Add(new SortDescription("Uid", bIsAscending ? ListSortDirection.Ascending : ListSortDirection.Descending));
                }

                if ((0 == String.Compare(ParentNode.Uid, SConsole.CONST.LEAF_SUB_CONNECTIONS_PREVIOUS) || 0 == String.Compare(ParentNode.Uid, SConsole.CONST.LEAF_SUB_UNASSIGNED)) && 1 < ParentNode.Items.Count) {
                    ParentNode.Items.SortDescriptions.Clear();
                    ParentNode.Items.SortDescriptions.Add(new SortDescription("Uid", bIsAscending ? ListSortDirection.Ascending : ListSortDirection.Descending));
                }
            }
            catch (Exception ex) {
                SCUtil.DebugTrace("EXCEPTION: SCTreeView.Sort - " + ex.Message);
            }
        }

        //--------------------------------------------------------------------------------------------
        private static bool PrivateIsRootItem(string strHeader)  
        {
            // Three root headers must match exactly. The videowall and diagnostics entries match
            // case-sensitively on the constant's length only, so a header that starts with either
            // constant also counts as root.
            try {
                if (0 == string.Compare(SConsole.CONST.LEAF_MAIN_CONTROL, strHeader) ||
                    0 == string.Compare(SConsole.CONST.LEAF_MAIN_COMM_INTERFACES, strHeader) ||
                    0 == string.Compare(SConsole.CONST.LEAF_MAIN_CONNECTIONS, strHeader) ||
                    0 == string.Compare(SConsole.CONST.LEAF_MAIN_VIDEOWALL, 0, strHeader, 0, SConsole.CONST.LEAF_MAIN_VIDEOWALL.Length, false) ||
                    0 == string.Compare(SConsole.CONST.LEAF_MAIN_DIAGNOSTICS, 0, strHeader, 0, SConsole.CONST.LEAF_MAIN_DIAGNOSTICS.Length, false)
                   )
                {
                    return true;
                }
            }
            catch (Exception ex) {
                // Any exception is traced and the method falls through to return false.
                SCUtil.DebugTrace("EXCEPTION: SCTreeView.PrivateIsRootItem - " + ex.Message);
            }

            return false;
        }

        public static bool PrivateIsSubItem(string strHeader)
        {
            try {
                // Five entries match as prefixes and the next six match exactly. The final
                // videowalls entry compares a fixed length of ten characters from both strings.
                if (0 == string.Compare(SConsole.CONST.LEAF_SUB_NETWORK_ADAPTERS, 0, strHeader, 0, SConsole.CONST.LEAF_SUB_NETWORK_ADAPTERS.Length) ||
                    0 == string.Compare(SConsole.CONST.LEAF_SUB_ANDROID_USB, 0, strHeader, 0, SConsole.CONST.LEAF_SUB_ANDROID_USB.Length) ||
                    0 == string.Compare(SConsole.CONST.LEAF_SUB_IOS_USB, 0, strHeader, 0, SConsole.CONST.LEAF_SUB_IOS_USB.Length) ||
                    0 == string.Compare(SConsole.CONST.LEAF_SUB_CONNECTIONS_USB, 0, strHeader, 0, SConsole.CONST.LEAF_SUB_CONNECTIONS_USB.Length) ||
                    0 == string.Compare(SConsole.CONST.LEAF_SUB_CONNECTIONS_LAN, 0, strHeader, 0, SConsole.CONST.LEAF_SUB_CONNECTIONS_LAN.Length) ||
                    0 == string.Compare(SConsole.CONST.LEAF_SUB_CONNECTIONS_PREVIOUS, strHeader) ||
                    0 == string.Compare(SConsole.CONST.LEAF_SUB_SYSTEM_INFORMATION, strHeader) ||
                    0 == string.Compare(SConsole.CONST.LEAF_SUB_INCOMPATIBLE_PRODUCTS, strHeader) ||
                    0 == string.Compare(SConsole.CONST.LEAF_SUB_FIREWALL_PRODUCTS, strHeader) ||
                    0 == string.Compare(SConsole.CONST.LEAF_SUB_TROUBLESHOOT, strHeader) ||
                    0 == string.Compare(SConsole.CONST.LEAF_SUB_UNASSIGNED, strHeader) ||
                    0 == string.Compare(SConsole.CONST.LEAF_SUB_VIDEOWALLS, 0, strHeader,0,10) 
                   )
                {
                    return true;
                }
            }
            catch (Exception ex) {
                // Any exception is traced and the method reports that the header is not a
                // sub-item.
                SCUtil.DebugTrace("EXCEPTION: SCTreeView.PrivateIsSubItem - " + ex.Message);
            }

            return false;
        }
    }
}
