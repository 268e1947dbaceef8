// Stand-in for the phone's screen and touch: prints the current page as text and carries out typed
// commands on its elements.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace CyroTix.MobileHost
{
	internal static class Screen
	{
		private static string _question;
		private static string[] _answers;
		private static Action<string> _onAnswer;

		public static void Init()
		{
			MessagingCenter.Subscribe<Page, AlertArguments>(typeof(Screen), Page.AlertSignalName, (page, args) =>
				Ask(args.Title + ": " + args.Message, new[] { args.Accept, args.Cancel }.Where(a => a != null).ToArray(),
					answer => args.SetResult(answer == args.Accept && args.Accept != null)));
			MessagingCenter.Subscribe<Page, ActionSheetArguments>(typeof(Screen), Page.ActionSheetSignalName, (page, args) =>
				Ask(args.Title, args.Buttons.Concat(new[] { args.Destruction, args.Cancel }).Where(a => a != null).ToArray(), args.SetResult));
		}

		/// <summary>Shows a dialog; the next 'answer' command closes it.</summary>
		public static void Ask(string question, string[] answers, Action<string> onAnswer)
		{
			_question = question;
			_answers = answers;
			_onAnswer = onAnswer;
		}

		public static Page CurrentPage()
		{
			var app = Application.Current;
			if (app?.MainPage == null)
				return null;
			var page = app.MainPage.Navigation.ModalStack.LastOrDefault() ?? app.MainPage;
			while (true)
			{
				switch (page)
				{
					case NavigationPage nav when nav.CurrentPage != null: page = nav.CurrentPage; continue;
					case TabbedPage tabs when tabs.CurrentPage != null: page = tabs.CurrentPage; continue;
					case FlyoutPage flyout when flyout.Detail != null: page = flyout.IsPresented ? flyout.Flyout : flyout.Detail; continue;
				}
				return page;
			}
		}

		#region Reading the page
		private static IEnumerable<Element> Children(Element element)
		{
			if (element is ListView list)
			{
				var items = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
				for (var i = 0; i < items.Count; i++)
					yield return items[i];
				yield break;
			}
			if (element is ViewCell viewCell && viewCell.View != null)
			{
				yield return viewCell.View;
				yield break;
			}
			foreach (var child in ((IElementController)element).LogicalChildren.ToList())
				yield return child;
		}

		private static IEnumerable<Element> Walk(Element element)
		{
			if (element is VisualElement visual && !visual.IsVisible)
				yield break;
			yield return element;
			foreach (var child in Children(element))
				foreach (var e in Walk(child))
					yield return e;
		}

		/// <summary>The x:Name of each element: the field of its XAML owner that holds it.</summary>
		private static Dictionary<Element, string> Names(List<Element> elements)
		{
			var names = new Dictionary<Element, string>();
			var set = new HashSet<Element>(elements);
			foreach (var owner in elements)
			{
				for (var type = owner.GetType(); type != null && type.Assembly != typeof(Element).Assembly; type = type.BaseType)
					foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (typeof(Element).IsAssignableFrom(field.FieldType) && field.GetValue(owner) is Element value
							&& set.Contains(value) && !names.ContainsKey(value))
							names[value] = field.Name.Replace(">k__BackingField", "").TrimStart('<', '_');
			}
			return names;
		}

		private static string Describe(Element e, string name)
		{
			var n = name == null ? "" : " " + name;
			switch (e)
			{
				case Label l: return string.IsNullOrEmpty(l.Text ?? l.FormattedText?.ToString()) ? null : "label" + n + ": " + (l.Text ?? l.FormattedText.ToString());
				case Entry en: return "entry" + n + ": \"" + (en.IsPassword ? new string('*', (en.Text ?? "").Length) : en.Text) + "\"" + (string.IsNullOrEmpty(en.Placeholder) ? "" : " (" + en.Placeholder + ")");
				case Editor ed: return "editor" + n + ": \"" + ed.Text + "\"";
				case SearchBar sb: return "search" + n + ": \"" + sb.Text + "\"";
				case Picker p: return "picker" + n + ": " + (p.SelectedIndex >= 0 ? "[" + p.Items[p.SelectedIndex] + "]" : "[]") + " of " + string.Join(" | ", p.Items);
				case Switch s: return "switch" + n + ": " + (s.IsToggled ? "on" : "off");
				case CheckBox c: return "checkbox" + n + ": " + (c.IsChecked ? "on" : "off");
				case Button b: return "button" + n + ": " + b.Text + (b.IsEnabled ? "" : " (disabled)");
				case ImageButton ib: return "button" + n + ": (image)";
				case TextCell tc: return "cell" + n + ": " + tc.Text + (string.IsNullOrEmpty(tc.Detail) ? "" : " - " + tc.Detail);
				case Cell cell: return "cell" + n + ":";
				case View v when v.GestureRecognizers.OfType<TapGestureRecognizer>().Any(): return "tap" + n;
			}
			return null;
		}

		private static List<(Element Element, string Name, string Text)> Lines(Page page)
		{
			var elements = Walk(page).ToList();
			var names = Names(elements);
			var lines = new List<(Element, string, string)>();
			foreach (var e in elements)
			{
				names.TryGetValue(e, out var name);
				var text = Describe(e, name);
				if (text != null)
					lines.Add((e, name, text));
			}
			return lines;
		}
		#endregion

		public static string Render()
		{
			var sb = new StringBuilder();
			var page = CurrentPage();
			sb.AppendLine("=== " + (page == null ? "(no page)" : page.GetType().Name + (string.IsNullOrEmpty(page.Title) ? "" : " \"" + page.Title + "\"")));
			if (page != null)
			{
				if (page.Parent is TabbedPage tabs)
					sb.AppendLine("  tabs: " + string.Join(" | ", tabs.Children.Select(t => t == page ? "[" + t.Title + "]" : t.Title)));
				var lines = Lines(page);
				for (var i = 0; i < lines.Count; i++)
					sb.AppendLine("  " + i + " " + lines[i].Text);
			}
			if (_question != null)
				sb.AppendLine("  dialog: " + _question + " [" + string.Join(" | ", _answers) + "]");
			return sb.ToString();
		}

		private static Element Find(string key)
		{
			var lines = Lines(CurrentPage());
			if (int.TryParse(key, out var index) && index >= 0 && index < lines.Count)
				return lines[index].Element;
			return lines.FirstOrDefault(l => l.Name == key).Element
				?? lines.FirstOrDefault(l => l.Text.EndsWith(": " + key, StringComparison.OrdinalIgnoreCase)).Element;
		}

		/// <summary>Carries out one command; returns false on 'quit'.</summary>
		public static bool Execute(string line)
		{
			var words = (line ?? "").Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
			var command = words.Length > 0 ? words[0].ToLowerInvariant() : "print";
			switch (command)
			{
				case "quit":
					return false;
				case "print":
					break;
				case "back":
					var page = CurrentPage();
					if (page != null && !page.SendBackButtonPressed())
					{
						if (Application.Current.MainPage.Navigation.ModalStack.Count > 0)
							Application.Current.MainPage.Navigation.PopModalAsync();
						else
							page.Navigation.PopAsync();
					}
					break;
				case "answer":
					var answer = line.Trim().Substring(command.Length).Trim();
					var onAnswer = _onAnswer;
					_question = null;
					_onAnswer = null;
					onAnswer?.Invoke(_answers?.FirstOrDefault(a => string.Equals(a, answer, StringComparison.OrdinalIgnoreCase)) ?? answer);
					break;
				case "set":
					if (words.Length < 2 || !Set(Find(words[1]), words.Length > 2 ? words[2] : ""))
						Console.WriteLine("! nothing to set: " + line);
					break;
				case "tap":
					var key = string.Join(" ", words.Skip(1));
					if (CurrentPage()?.Parent is TabbedPage tabbed && tabbed.Children.FirstOrDefault(t => t.Title == key) is Page tab)
						tabbed.CurrentPage = tab;
					else if (words.Length < 2 || !Tap(Find(key)))
						Console.WriteLine("! nothing to tap: " + line);
					break;
				default:
					Console.WriteLine("commands: print | set <name|#> <text> | tap <name|#|text|tab> | back | answer <button> | quit");
					break;
			}
			return true;
		}

		private static bool Set(Element element, string value)
		{
			switch (element)
			{
				case Entry entry: entry.Text = value; return true;
				case Editor editor: editor.Text = value; return true;
				case SearchBar search: search.Text = value; return true;
				case Switch sw: sw.IsToggled = value == "on" || value == "true"; return true;
				case CheckBox box: box.IsChecked = value == "on" || value == "true"; return true;
				case Picker picker:
					picker.SelectedIndex = int.TryParse(value, out var i) ? i : picker.Items.IndexOf(value);
					return picker.SelectedIndex >= 0;
			}
			return false;
		}

		private static bool Tap(Element element)
		{
			switch (element)
			{
				case Button button when button.IsEnabled: ((IButtonController)button).SendClicked(); return true;
				case ImageButton image when image.IsEnabled: ((IButtonController)image).SendClicked(); return true;
				case Entry entry: entry.SendCompleted(); return true;
				case Cell cell:
					var list = cell.Parent as ListView;
					if (list == null)
						return false;
					var items = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
					var index = Enumerable.Range(0, items.Count).FirstOrDefault(i => items[i] == cell);
					list.NotifyRowTapped(index, cell);
					return true;
				case View view:
					var taps = view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
					taps.ForEach(t => t.SendTapped(view));
					return taps.Count > 0;
			}
			return false;
		}
	}
}
