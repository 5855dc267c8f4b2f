// Stand-in for the phone's screen and touch: after each step it prints the visible page as text,
// and it takes one command a line from standard input (see Help).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Gcm.Client;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace AndroidHost
{
    static class Program
    {
        const string Help = "commands: type NAME TEXT | tap NAME|TEXT | pick NAME INDEX | select LIST INDEX | menu TITLE | back | answer TEXT | scan TEXT | push TEXT | wait MINUTES | quit";

        static void Main()
        {
            Settle(() => Launcher.Launch());
            Print();
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                if (line.Trim().Length == 0) continue;
                if (Console.IsInputRedirected) Console.WriteLine("> " + line.Trim());
                Settle(() => Run(line.Trim()));
                Print();
            }
        }

        // Runs a step, then pumps until the app is idle; a crash in the app is printed and the pumping goes on.
        static void Settle(Action step)
        {
            try { step(); }
            catch (Exception e) { Console.WriteLine("error: " + (e.InnerException ?? e).Message); }
            while (true)
            {
                // Unlike Android, where an exception that escapes on the main thread ends the
                // process, each crash is printed and RunUntilIdle is called again, so the loop
                // ends only once a pump finishes without throwing.
                try { HeadlessPlatform.RunUntilIdle(); return; }
                catch (Exception e) { Console.WriteLine("crash: " + e); }
            }
        }

        static (string, string) Split(string s)
        {
            int i = s.IndexOf(' ');
            return i < 0 ? (s, "") : (s.Substring(0, i), s.Substring(i + 1));
        }

        static void Run(string line)
        {
            var (command, rest) = Split(line);
            var (name, arg) = Split(rest);
            var page = HeadlessPlatform.VisiblePage;
            switch (command)
            {
                case "type":
                    ((Find(name) as InputView) ?? throw new ArgumentException(name + " takes no text")).Text = arg;
                    break;
                case "tap": Tap(Find(rest)); break;
                case "pick":
                    var picker = (Picker)Find(name);
                    if (!picker.IsEnabled) throw new ArgumentException("disabled");
                    picker.SelectedIndex = int.Parse(arg);
                    break;
                case "select": TapRow(Rows((ListView)Find(name))[int.Parse(arg)]); break;
                case "menu":
                    var menu = Flyout() ?? throw new ArgumentException("no menu");
                    TapRow(Rows(menu).FirstOrDefault(r => Title(r.Cell) == rest) ?? throw new ArgumentException("no menu entry " + rest));
                    break;
                // On a phone, back on the first page closes the app; here a false result from
                // HeadlessPlatform.Back only prints a note, and the session and its pages stay as
                // they were.
                case "back": if (!HeadlessPlatform.Back()) Console.WriteLine("(back would close the app)"); break;
                case "answer": HeadlessPlatform.Answer(rest); break;
                case "scan":
                    var raise = page?.GetType().GetMethod("RaiseScanResult") ?? throw new ArgumentException("no scanner showing");
                    raise.Invoke(page, new object[] { rest });
                    break;
                case "push": GcmClient.DeliverMessage(rest); break;
                case "wait": HeadlessPlatform.Advance(TimeSpan.FromMinutes(double.Parse(rest, CultureInfo.InvariantCulture))); break;
                default: Console.WriteLine(Help); break;
            }
        }

        // A view on the visible page by x:Name, else by the text it shows.
        static Element Find(string key)
        {
            var shown = Lines();
            return shown.FirstOrDefault(l => (l.Name ?? l.Element.StyleId) == key)?.Element
                ?? shown.FirstOrDefault(l => l.Text == key)?.Element
                ?? shown.FirstOrDefault(l => l.Text?.Split('\n')[0] == key)?.Element
                ?? throw new ArgumentException("no view " + key);
        }

        // A tap goes to the view or the nearest view around it that takes taps.
        static void Tap(Element element)
        {
            for (var e = element; e != null && !(e is Page); e = e.Parent)
            {
                // A disabled view, or a disabled ancestor met on the way up, makes the tap fail
                // with an error, whereas on a device the touch would just do nothing.
                if (e is VisualElement { IsEnabled: false }) throw new ArgumentException("disabled");
                if (e is Button button) { button.SendClicked(); return; }
                if (e is SearchBar search) { search.OnSearchButtonPressed(); return; }
                var taps = (e as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
                if (taps?.Count > 0) { taps.ForEach(t => t.SendTapped((View)e)); return; }
                if (e is Cell cell && cell.Parent is ListView list && Rows(list).FirstOrDefault(r => r.Cell == cell) is Row row) { TapRow(row); return; }
            }
            throw new ArgumentException("nothing to tap there");
        }

        sealed class Row { public ListView List; public int Group, Index; public Cell Cell; }

        static List<Row> Rows(ListView list)
        {
            var items = (ITemplatedItemsList<Cell>)list.TemplatedItems;
            if (!list.IsGroupingEnabled)
                return Enumerable.Range(0, items.Count).Select(i => new Row { List = list, Group = -1, Index = i, Cell = items[i] }).ToList();
            return Enumerable.Range(0, items.Count).SelectMany(g => { var group = items.GetGroup(g); return Enumerable.Range(0, group.Count)
                .Select(i => new Row { List = list, Group = g, Index = i, Cell = group[i] }); }).ToList();
        }

        static void TapRow(Row row)
        {
            if (row.Group < 0) row.List.NotifyRowTapped(row.Index, row.Cell);
            else row.List.NotifyRowTapped(row.Group, row.Index, row.Cell);
        }

        // The menu list of a MasterDetailPage (FlyoutPage) on screen.
        static ListView Flyout()
        {
            var page = HeadlessPlatform.ModalStack.LastOrDefault() ?? Application.Current?.MainPage;
            while (page != null && !(page is FlyoutPage)) page = (page as IPageContainer<Page>)?.CurrentPage;
            return (page as FlyoutPage)?.Flyout is Page flyout ? Lines(flyout).Select(l => l.Element).OfType<ListView>().FirstOrDefault() : null;
        }

        static string Title(Cell cell) => cell.BindingContext?.GetType().GetProperty("Title")?.GetValue(cell.BindingContext)?.ToString() ?? Text(cell);

        static string Text(Cell cell) => cell switch
        {
            TextCell t => t.Text + (string.IsNullOrEmpty(t.Detail) ? "" : " / " + t.Detail),
            EntryCell e => e.Label + ": " + e.Text,
            SwitchCell s => s.Text + ": " + (s.On ? "on" : "off"),
            _ => null,
        };

        sealed class Line { public Element Element; public int Depth; public string Name, Text, Shown; }

        static List<Line> Lines(Element root = null)
        {
            var lines = new List<Line>();
            root ??= HeadlessPlatform.VisiblePage;
            if (root != null) Walk(root, 0, lines);
            return lines;
        }

        static void Walk(Element e, int depth, List<Line> lines)
        {
            if (e is VisualElement { IsVisible: false }) return;
            var name = e.StyleId;
            // Pickers and entries built in code have no x:Name: they are named by their place on screen (picker1, entry1, ...).
            if (name == null && (e is Picker || e is InputView))
                name = (e is Picker ? "picker" : "entry") + (lines.Count(l => l.Element.StyleId == null && (e is Picker ? l.Element is Picker : l.Element is InputView)) + 1);
            bool taps = (e as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().Any() == true;
            string off = e is VisualElement { IsEnabled: false } ? " (disabled)" : "";
            void Add(string text, string shown, int d = -1) => lines.Add(new Line { Element = e, Depth = d < 0 ? depth : d, Name = name, Text = text, Shown = shown });
            switch (e)
            {
                case Label label:
                    var text = label.Text ?? label.FormattedText?.ToString();
                    Add(text, taps ? "<" + name + "> " + text + off : name != null ? name + ": " + text : text);
                    return;
                case Button button: Add(button.Text, "(" + name + ") " + button.Text + off); return;
                case InputView input:
                    var value = input.Text;
                    Add(value, "[" + name + "] " + (string.IsNullOrEmpty(value) ? "(" + input.Placeholder + ")" : (input as Entry)?.IsPassword == true ? new string('*', value.Length) : value));
                    return;
                case Picker picker:
                    Add(null, "{" + name + "} " + (picker.SelectedIndex < 0 ? "(" + picker.Title + ") " : "") +
                        string.Join(" | ", picker.Items.Select((item, i) => i == picker.SelectedIndex ? "*" + item + "*" : item)) + off);
                    return;
                case Image image:
                    if (taps) Add(null, "<" + name + "> image " + image.Source switch { FileImageSource f => f.File, UriImageSource u => u.Uri?.ToString(), _ => "" });
                    return;
                case Xamarin.Forms.Maps.Map map:
                    string At(Xamarin.Forms.Maps.Position p) => p.Latitude.ToString(CultureInfo.InvariantCulture) + "," + p.Longitude.ToString(CultureInfo.InvariantCulture);
                    Add(null, name + ": map" + (map.VisibleRegion == null ? "" : " at " + At(map.VisibleRegion.Center)) +
                        string.Concat(map.Pins.Select(pin => ", pin " + pin.Label + " at " + At(pin.Position))));
                    return;
                case ListView list:
                    Add(null, "#" + name);
                    var items = (ITemplatedItemsList<Cell>)list.TemplatedItems;
                    int n = 0, group = -1;
                    foreach (var row in Rows(list))
                    {
                        if (row.Group != group && (group = row.Group) >= 0) Cell(items[group], "-- ", depth + 1, lines);
                        Cell(row.Cell, (n++) + ". ", depth + 1, lines);
                    }
                    return;
                case TableView table:
                    foreach (var section in table.Root)
                    {
                        if (!string.IsNullOrEmpty(section.Title)) lines.Add(new Line { Element = table, Depth = depth, Shown = "-- " + section.Title + " --" });
                        foreach (var cell in section) Cell(cell, "", depth, lines);
                    }
                    return;
            }
            if (taps) { Add(null, "<" + name + ">" + off); depth++; }
            foreach (var child in ((IElementController)e).LogicalChildren) Walk(child, depth, lines);
        }

        static void Cell(Cell cell, string prefix, int depth, List<Line> lines)
        {
            var text = Text(cell);
            if (text != null || prefix != "") lines.Add(new Line { Element = cell, Depth = depth, Text = text, Shown = (prefix + text).TrimEnd() });
            if (cell is ViewCell { View: { } view }) Walk(view, depth + 1, lines);
        }

        static void Print()
        {
            var page = HeadlessPlatform.VisiblePage;
            Console.WriteLine();
            Console.WriteLine("== " + page?.Title + " (" + page?.GetType().Name + ") ==");
            var menu = Flyout();
            if (menu != null) Console.WriteLine("menu: " + string.Join(" | ", Rows(menu).Select(r => Title(r.Cell))));
            foreach (var dialog in HeadlessPlatform.Dialogs)
            {
                if (dialog is AlertArguments a) Console.WriteLine("! " + a.Title + ": " + a.Message + " " + Buttons(a.Accept, a.Cancel));
                else if (dialog is ActionSheetArguments s) Console.WriteLine("! " + s.Title + ": " + Buttons(s.Buttons.Append(s.Destruction).Append(s.Cancel).ToArray()));
            }
            foreach (var line in Lines()) Console.WriteLine(new string(' ', 2 * line.Depth) + line.Shown);
        }

        static string Buttons(params string[] buttons) => string.Join(" ", buttons.Where(b => !string.IsNullOrEmpty(b)).Select(b => "[" + b + "]"));
    }
}
