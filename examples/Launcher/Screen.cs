// What the phone's screen shows, read from the page on top (a popup, else the top modal page, else
// the main page followed down through navigation and tabbed pages): a tree of the visible views,
// list rows, toolbar items and tabs, each with what it shows and what a finger on it does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Rg.Plugins.Popup.Services;
using VelmeLia.Core.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using ZXing.Net.Mobile.Forms;
using InputKitCheckBox = Plugin.InputKit.Shared.Controls.CheckBox;

namespace Launcher
{
    /// <summary>
    /// One thing on screen: a view, a cell, a list row, a toolbar item or a tab.
    /// </summary>
    sealed class Node
    {
        /// <summary>
        /// Constructing a node also appends it to its parent's children, so the tree keeps reading
        /// order just by creating nodes from top to bottom.
        /// </summary>
        public Node(object element, Node parent, string kind = null)
        {
            Element = element;
            Parent = parent;
            Kind = kind;
            parent?.Children.Add(this);
        }

        public object Element { get; }

        public Node Parent { get; }

        public List<Node> Children { get; } = new List<Node>();

        /// <summary>
        /// label, entry, editor, search, button, check, switch, radio, picker, date, icon, scanner,
        /// toolbar, tab, list, row, group or page; null for a plain layout.
        /// </summary>
        public string Kind { get; set; }

        /// <summary>
        /// This is the one-line text Print shows. When it is empty, the node prints nothing of its
        /// own, but its children still print.
        /// </summary>
        public string Display { get; set; } = "";

        /// <summary>
        /// What the node itself shows (its text, a glyph's name), matched by tap, select and check.
        /// </summary>
        public List<string> Texts { get; } = new List<string>();

        /// <summary>
        /// A field's or picker's placeholder or title, and any view's x:Name (XAML sets it as the
        /// StyleId), matched by type and pick.
        /// </summary>
        public List<string> Names { get; } = new List<string>();

        /// <summary>
        /// Printed as "(disabled)". It is taken from the control, toolbar item or cell; fields also
        /// count as disabled when read-only.
        /// </summary>
        public bool IsEnabled { get; set; } = true;

        /// <summary>
        /// Tap, Select, Toggle and Type stay null where the node takes no such gesture. Each one is
        /// a closure over the live control, so it acts on that control even after the screen has
        /// been read again.
        /// </summary>
        public Action Tap { get; set; }

        public Action Select { get; set; }

        public Action Toggle { get; set; }

        public Action<string> Type { get; set; }

        /// <summary>
        /// Preorder: the node itself, then each child's subtree in order.
        /// </summary>
        public IEnumerable<Node> Descendants() => new[] { this }.Concat(Children.SelectMany(c => c.Descendants()));

        public bool ShowsItself(string text) => Texts.Any(t => Screen.Same(t, text));

        /// <summary>
        /// ShowsItself checks only this node's texts. Shows searches every descendant, so a row
        /// matches text in any label inside it.
        /// </summary>
        public bool Shows(string text) => Descendants().Any(n => n.ShowsItself(text));

        /// <summary>
        /// The walk starts from the parent, so a node never counts as inside itself.
        /// </summary>
        public bool IsInside(Node ancestor)
        {
            for (var node = Parent; node != null; node = node.Parent)
            {
                if (node == ancestor)
                {
                    return true;
                }
            }
            return false;
        }
    }

    static class Screen
    {
        /// <summary>
        /// Maps each one-character string constant of IconFont to that constant's name. When two
        /// constants share a character, the first field found by reflection wins.
        /// </summary>
        static readonly Dictionary<char, string> Glyphs = typeof(IconFont).GetFields(BindingFlags.Public | BindingFlags.Static)
            .Where(f => f.IsLiteral && f.GetRawConstantValue() is string value && value.Length == 1)
            .GroupBy(f => ((string)f.GetRawConstantValue())[0])
            .ToDictionary(g => g.Key, g => g.First().Name);

        /// <summary>
        /// The pages on screen, outermost first: the top popup alone, else the page Forms shows and
        /// the pages that hold it (navigation, tabbed).
        /// </summary>
        public static List<Page> Pages()
        {
            // Popups sit above Forms' current page, so they are checked first, and only the top
            // one counts.
            var popups = PopupNavigation.Instance.PopupStack;
            var pages = new List<Page>();
            Element top = popups.Count > 0 ? popups[popups.Count - 1] : FormsAppCompatActivity.CurrentPage;
            // Follows Parent links while they are pages, inserting each at the front. For example,
            // a content page inside a NavigationPage inside a TabbedPage comes out as TabbedPage,
            // NavigationPage, ContentPage.
            for (var element = top; element is Page page; element = element.Parent)
            {
                pages.Insert(0, page);
            }
            return pages;
        }

        /// <summary>
        /// Reads the screen; null while no page is on it.
        /// </summary>
        public static Node Read()
        {
            var pages = Pages();
            if (pages.Count == 0)
            {
                return null;
            }
            // The innermost page supplies the body. The outer pages add the title, toolbar items
            // and tabs.
            var page = pages[pages.Count - 1];
            // The title is the innermost non-empty one; for example, an untitled navigation page
            // around a page titled "Pedido" displays "Pedido".
            var root = new Node(page, null, "page")
            {
                Display = pages.Select(p => p.Title).LastOrDefault(t => !string.IsNullOrEmpty(t)) ?? ""
            };
            // Toolbar items of every page in the chain are gathered, outermost page first.
            foreach (var item in pages.SelectMany(p => p.ToolbarItems))
            {
                var node = new Node(item, root);
                Show(node, "toolbar", item.Text, item.IconImageSource);
                node.IsEnabled = item.IsEnabled;
                // Activate runs the item's Clicked and command, as a touch would.
                node.Tap = () => ((IMenuItemController)item).Activate();
            }
            foreach (var tabbed in pages.OfType<TabbedPage>())
            {
                foreach (var child in tabbed.Children)
                {
                    // Each tab becomes a node whose tap switches the tabbed page's CurrentPage.
                    // The current tab is marked in its display.
                    var node = new Node(child, root);
                    Show(node, "tab", child.Title, child.IconImageSource);
                    node.Display += child == tabbed.CurrentPage ? " (selected)" : "";
                    node.Tap = () => tabbed.CurrentPage = child;
                }
            }
            // A navigation title view is read before the page body, so it prints above it.
            var titleView = NavigationPage.GetTitleView(page);
            if (titleView != null)
            {
                Add(titleView, root);
            }
            foreach (var child in page.LogicalChildren)
            {
                Add(child, root);
            }
            return root;
        }

        public static void Print(Node root)
        {
            // Expects the root made by Read, whose Element is always a Page.
            var page = (Page)root.Element;
            Console.WriteLine($"[screen] {page.GetType().Name} \"{root.Display}\" ({page.BindingContext?.GetType().Name})");
            foreach (var child in root.Children)
            {
                Print(child, "  ");
            }
        }

        static void Print(Node node, string indent)
        {
            // Rows and group headers print on one line together with their contents. Their
            // children are therefore not printed again.
            if (node.Kind == "row" || node.Kind == "group")
            {
                Console.WriteLine(indent + node.Kind.PadRight(8) + Inline(node));
                return;
            }
            if (node.Kind != null && node.Display.Length > 0)
            {
                Console.WriteLine(indent + node.Kind.PadRight(8) + node.Display + (node.IsEnabled ? "" : " (disabled)"));
            }
            foreach (var child in node.Children)
            {
                // List contents are indented one more step. Plain layouts add no indent, so nested
                // stacks print flat.
                Print(child, node.Kind == "list" ? indent + "  " : indent);
            }
        }

        /// <summary>
        /// A row on one line: labels as they read, other views after their kind.
        /// </summary>
        static string Inline(Node row)
        {
            // Skip(1) drops the row itself. Nested list and row nodes are left out, so a nested
            // list's "N rows" count does not appear, though the labels inside it do. For example,
            // two labels and a button give "Item | 5,00 | button +".
            var parts = row.Descendants().Skip(1)
                .Where(n => n.Kind != null && n.Kind != "list" && n.Kind != "row" && n.Display.Length > 0)
                .Select(n => n.Kind == "label" ? n.Display : n.Kind + " " + n.Display);
            return string.Join(" | ", parts);
        }

        /// <summary>
        /// Equal as a user reads them: case, accents and runs of spaces aside.
        /// </summary>
        public static bool Same(string a, string b)
        {
            // Both sides first go through Shown, so spacing and icon glyphs compare by name.
            // IgnoreNonSpace drops diacritics, so "Não" equals "nao".
            return string.Compare(Shown(a), Shown(b), CultureInfo.InvariantCulture, CompareOptions.IgnoreCase | CompareOptions.IgnoreNonSpace) == 0;
        }

        /// <summary>
        /// The text on one line, each glyph of the app's icon font given by its IconFont name.
        /// </summary>
        public static string Shown(string text)
        {
            // A glyph of another icon font shows as its code point, e.g. U+F00C.
            var named = string.Concat((text ?? "").Select(c => Glyphs.TryGetValue(c, out var name) ? " " + name + " "
                : c >= '\uE000' && c <= '\uF8FF' ? $" U+{(int)c:X4} " : c.ToString()));
            // Runs of whitespace, newlines included, collapse to one space, which puts multi-line
            // text on one line.
            return Regex.Replace(named, @"\s+", " ").Trim();
        }

        static void Show(Node node, string kind, string text, ImageSource image = null)
        {
            node.Kind = kind;
            // A font icon's glyph is appended to the text, so a button with an icon shows the
            // icon's name after its label.
            var glyph = (image as FontImageSource)?.Glyph;
            node.Display = Shown(text + " " + glyph);
            // Texts receive three things: the full display, the text with icon glyphs removed, and
            // each glyph's name alone. Empty and duplicate entries are dropped, so a label
            // "Salvar" plus an icon yields "Salvar <name>", "Salvar" and "<name>".
            var plain = Shown(new string((text ?? "").Where(c => !Glyphs.ContainsKey(c)).ToArray()));
            var names = (text + glyph).Where(Glyphs.ContainsKey).Select(c => Glyphs[c]);
            node.Texts.AddRange(new[] { node.Display, plain }.Concat(names).Where(t => t.Length > 0).Distinct());
        }

        static void Add(Element element, Node parent)
        {
            // Invisible views are skipped together with their whole subtree. Menu items are
            // skipped here because Read takes toolbar items from the pages.
            if (element is VisualElement visual && !visual.IsVisible || element is MenuItem)
            {
                return;
            }
            var node = new Node(element, parent);
            switch (element)
            {
                case Label label:
                    var spans = label.FormattedText?.Spans.Select(s => s.Text);
                    // Formatted text is the concatenation of its spans, and it takes precedence
                    // over Text.
                    Show(node, "label", spans != null ? string.Concat(spans) : label.Text);
                    break;
                case InputView input:
                    var kind = input is Editor ? "editor" : input is SearchBar ? "search" : "entry";
                    // Without a placeholder, the field uses its StyleId both for its display and
                    // as its name.
                    var placeholder = string.IsNullOrEmpty(input.Placeholder) ? input.StyleId : input.Placeholder;
                    Field(node, kind, placeholder, input.Text, input is Entry entry && entry.IsPassword, t => input.Text = t);
                    // Read-only fields are marked disabled, though Type is still set.
                    node.IsEnabled = input.IsEnabled && !input.IsReadOnly;
                    break;
                case Button button:
                    Show(node, "button", button.Text, button.ImageSource);
                    node.IsEnabled = button.IsEnabled;
                    node.Tap = () => ((IButtonController)button).SendClicked();
                    // Buttons return early: their content is not walked, and their StyleId and tap
                    // gestures are not recorded. SendClicked is their tap.
                    return;
                case ImageButton imageButton:
                    Show(node, "button", null, imageButton.Source);
                    node.IsEnabled = imageButton.IsEnabled;
                    node.Tap = () => ((IButtonController)imageButton).SendClicked();
                    return;
                case CheckBox checkBox:
                    // Check boxes and switches flip their state. A radio button can only be turned
                    // on, as a tap does.
                    Check(node, "check", null, checkBox.IsChecked, () => checkBox.IsChecked = !checkBox.IsChecked);
                    break;
                case Switch toggle:
                    Check(node, "switch", null, toggle.IsToggled, () => toggle.IsToggled = !toggle.IsToggled);
                    break;
                case RadioButton radio:
                    Check(node, "radio", radio.Content as string, radio.IsChecked, () => radio.IsChecked = true);
                    break;
                case InputKitCheckBox kitBox:
                    // The InputKit box toggles by firing its own tap gestures. It returns early so
                    // those same gestures do not also become its Tap.
                    Check(node, "check", kitBox.Text, kitBox.IsChecked, () => TapGestures(kitBox));
                    return;
                case Picker picker:
                    // A SelectedIndex outside the items, such as the -1 of no choice, shows an
                    // empty value, e.g. "Banco: ".
                    bool chosen = picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count;
                    Show(node, "picker", chosen ? picker.Items[picker.SelectedIndex] : "");
                    node.Display = Shown(picker.Title) + ": " + node.Display;
                    node.Names.Add(picker.Title);
                    node.IsEnabled = picker.IsEnabled;
                    break;
                case DatePicker date:
                    // The date is formatted with the picker's own Format string in the current
                    // culture.
                    Show(node, "date", date.Date.ToString(date.Format));
                    break;
                // Only font icons are shown, by glyph name. Other images fall to the default case,
                // which has nothing to show.
                case Image image when image.Source is FontImageSource:
                    Show(node, "icon", null, image.Source);
                    break;
                case ZXingScannerView scanner:
                    node.Kind = "scanner";
                    // "scanning" needs both the camera running and frames being analyzed; if
                    // either is off, it shows "off".
                    node.Display = scanner.IsScanning && scanner.IsAnalyzing ? "scanning" : "off";
                    break;
                case ListView list:
                    AddList(list, node);
                    return;
                case ItemsView items:
                    AddItems(items, node);
                    return;
                case TableView table:
                    AddTable(table, node);
                    return;
                default:
                    // A layout with a bindable ItemsSource is a repeated list. Each child becomes
                    // a row without a select action, and the node is then counted as a list.
                    bool isList = BindableLayout.GetItemsSource(element) != null;
                    foreach (var child in element.LogicalChildren)
                    {
                        if (isList)
                        {
                            AddRow(node, child, null);
                        }
                        else
                        {
                            Add(child, node);
                        }
                    }
                    if (isList)
                    {
                        Rows(node);
                    }
                    break;
            }
            // Every node that reaches here keeps its StyleId as a name. The cases above that
            // return skip this.
            node.Names.Add(element.StyleId);
            // Any view with a tap gesture becomes tappable, a layout or label for example. A tap
            // fires all of its tap recognizers.
            if (element is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
            {
                node.Tap = () => TapGestures(view);
            }
        }

        static void AddCell(Cell cell, Node row)
        {
            var node = new Node(cell, row);
            switch (cell)
            {
                // A ViewCell without a view adds only an empty node.
                case ViewCell viewCell when viewCell.View != null:
                    Add(viewCell.View, node);
                    break;
                case SwitchCell switchCell:
                    Check(node, "switch", switchCell.Text, switchCell.On, () => switchCell.On = !switchCell.On);
                    break;
                case EntryCell entryCell:
                    Field(node, "entry", entryCell.Label ?? entryCell.Placeholder, entryCell.Text, false, t => entryCell.Text = t);
                    node.Names.Add(entryCell.Placeholder);
                    break;
                case TextCell textCell:
                    // Text and detail become two labels, which Inline joins on the row's line as
                    // "text | detail".
                    Show(new Node(cell, node), "label", textCell.Text);
                    Show(new Node(cell, node), "label", textCell.Detail);
                    break;
            }
        }

        /// <summary>
        /// A ListView's rows are the cells Forms makes from its template for each item; a tap on
        /// one goes through NotifyRowTapped, as the platform's list does.
        /// </summary>
        static void AddList(ListView list, Node node)
        {
            AddHeader(list.HeaderElement, node);
            var cells = list.TemplatedItems;
            for (int i = 0; i < cells.Count; i++)
            {
                var cell = cells[i];
                // Without grouping, the flat index is the row's index. With grouping, each entry
                // of TemplatedItems is one group's header cell, and the group's own cells come
                // from GetGroup.
                if (!list.IsGroupingEnabled)
                {
                    int index = i;
                    AddRow(node, cell, () => list.NotifyRowTapped(index, cell));
                    continue;
                }
                // The group index and the position inside it are copied on each pass, so each
                // closure taps its own row.
                int group = i;
                var header = new Node(cell, node, "group");
                AddCell(cell, header);
                var groupCells = ((ITemplatedItemsList<Cell>)cells).GetGroup(group);
                for (int j = 0; j < groupCells.Count; j++)
                {
                    int inGroup = j;
                    var groupCell = groupCells[j];
                    AddRow(node, groupCell, () => list.NotifyRowTapped(group, inGroup, groupCell));
                }
            }
            Rows(node);
            AddHeader(list.FooterElement, node);
        }

        /// <summary>
        /// A CollectionView's rows are made here from its template (or template selector) for each
        /// item; a tap selects the item as the platform's list does.
        /// </summary>
        static void AddItems(ItemsView items, Node node)
        {
            AddHeader((items as StructuredItemsView)?.Header as Element, node);
            // A null ItemsSource reads as no items. When the view is grouped, each group is
            // flattened into its items, so group headers are not shown.
            var source = (items.ItemsSource ?? new object[0]).Cast<object>();
            if (items is GroupableItemsView groupable && groupable.IsGrouped)
            {
                source = source.OfType<IEnumerable>().SelectMany(g => g.Cast<object>());
            }
            foreach (var item in source)
            {
                // A selector picks the template for each item. Without any template, the item's
                // ToString is shown in a label.
                var template = items.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, items) : items.ItemTemplate;
                var view = template?.CreateContent() as View ?? new Label { Text = item?.ToString() };
                view.BindingContext = item;
                // The item is the view's binding context and the ItemsView its parent, so bindings
                // resolve against the item and resources are looked up through the list.
                view.Parent = items;
                AddRow(node, view, items is SelectableItemsView selectable ? SelectIn(selectable, item) : null);
            }
            // The empty view is read only when no visible row was made. An empty view given as a
            // string becomes a label; one given as a view is read as a view.
            if (Rows(node) == 0)
            {
                if (items.EmptyView is string empty)
                {
                    Show(new Node(items, node), "label", empty);
                }
                AddHeader(items.EmptyView as Element, node);
            }
            AddHeader((items as StructuredItemsView)?.Footer as Element, node);
        }

        /// <summary>
        /// None mode gives no select action. Multiple mode toggles the item in SelectedItems, so
        /// selecting an already selected item removes it.
        /// </summary>
        static Action SelectIn(SelectableItemsView view, object item)
        {
            switch (view.SelectionMode)
            {
                case SelectionMode.Single:
                    return () => view.SelectedItem = item;
                case SelectionMode.Multiple:
                    return () =>
                    {
                        if (!view.SelectedItems.Remove(item))
                        {
                            view.SelectedItems.Add(item);
                        }
                    };
                default:
                    return null;
            }
        }

        /// <summary>
        /// A TableView's cells, by section; a tap goes through its model, as the platform's does.
        /// </summary>
        static void AddTable(TableView table, Node node)
        {
            // The model supplies section titles, row counts and cells. RowSelected is what the
            // platform calls on a tap.
            var model = ((ITableViewController)table).Model;
            for (int section = 0; section < model.GetSectionCount(); section++)
            {
                var title = model.GetSectionTitle(section);
                if (!string.IsNullOrEmpty(title))
                {
                    // A section title becomes a group node that holds a single label.
                    Show(new Node(table, new Node(table, node, "group")), "label", title);
                }
                for (int row = 0; row < model.GetRowCount(section); row++)
                {
                    // Copied so each closure keeps its own section and row.
                    int s = section;
                    int r = row;
                    AddRow(node, model.GetCell(section, row), () => model.RowSelected(s, r));
                }
            }
            Rows(node);
        }

        static void AddHeader(Element element, Node node)
        {
            if (element != null)
            {
                Add(element, node);
            }
        }

        static void AddRow(Node list, Element element, Action select)
        {
            // Invisible rows are skipped, so Rows counts only visible ones.
            if (element is VisualElement visual && !visual.IsVisible)
            {
                return;
            }
            var row = new Node(element, list, "row") { Select = select };
            if (element is Cell cell)
            {
                // A disabled cell's row prints as disabled, though its Select is still set.
                row.IsEnabled = cell.IsEnabled;
                AddCell(cell, row);
            }
            else
            {
                Add(element, row);
            }
        }

        static int Rows(Node list)
        {
            // Only row children are counted, so headers, footers and group nodes are not. Three
            // rows print "3 rows"; one prints "1 row".
            int rows = list.Children.Count(c => c.Kind == "row");
            list.Kind = "list";
            list.Display = rows == 1 ? "1 row" : rows + " rows";
            return rows;
        }

        static void Field(Node node, string kind, string placeholder, string text, bool isPassword, Action<string> type)
        {
            // A password shows one asterisk per character. The placeholder goes first, so "abc"
            // under "Senha" shows "Senha: ***".
            Show(node, kind, isPassword ? new string('*', (text ?? "").Length) : text);
            node.Display = Shown(placeholder) + ": " + node.Display;
            node.Names.Add(placeholder);
            node.Type = type;
        }

        static void Check(Node node, string kind, string caption, bool isChecked, Action toggle)
        {
            Show(node, kind, caption);
            // A caption comes before the state, as in "Ativo: on". Without a caption, only "on" or
            // "off" shows.
            node.Display = (node.Display.Length > 0 ? node.Display + ": " : "") + (isChecked ? "on" : "off");
            node.Toggle = toggle;
        }

        static void TapGestures(View view)
        {
            // ToList copies the recognizers first, so a handler that changes the list does not
            // break the loop.
            foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
            {
                tap.SendTapped(view);
            }
        }
    }
}
