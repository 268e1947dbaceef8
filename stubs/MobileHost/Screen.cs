// Stand-in for the phone's screen and touch: prints the current page as text and carries out typed
// commands on its elements.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using CyroTix.Framework.Collection;
using CyroTix.Mobile.UI.Controls.Primitive;
using CyroTix.Shared.Controls.DrawingContext;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using ZXing.Net.Mobile.Forms;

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
					case CarouselPage carousel when carousel.CurrentPage != null: page = carousel.CurrentPage; continue;
					case FlyoutPage flyout when flyout.Detail != null: page = flyout.IsPresented ? flyout.Flyout : flyout.Detail; continue;
				}
				return page;
			}
		}

		#region Pages coming and going
		private static readonly ConditionalWeakTable<Page, object> Hooked = new ConditionalWeakTable<Page, object>();
		private static readonly ConditionalWeakTable<Page, object> Rendered = new ConditionalWeakTable<Page, object>();

		/// <summary>
		/// What the device's platform does as pages come and go: the page that comes on the screen gets Appearing (the
		/// main page, a modal page pushed, the page under a popped one, a container's new current page), the page that
		/// leaves it Disappearing.
		/// </summary>
		public static void Show(Application app)
		{
			// A new main page: the phone's platform drops the modal pages with the old one (Android's Platform.SetPage takes a new
			// navigation model); here, with no platform as its inner navigation, the app's navigation proxy holds them.
			var modals = (Lazy<List<Page>>)typeof(NavigationProxy).GetField("_modalStack", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(app.NavigationProxy);
			app.PropertyChanging += (s, e) => { if (e.PropertyName == nameof(Application.MainPage)) { Top(app)?.SendDisappearing(); modals.Value.Clear(); } };
			app.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(Application.MainPage)) Appear(Top(app)); };
			app.ModalPushing += (s, e) => Top(app)?.SendDisappearing();
			app.ModalPushed += (s, e) => Appear(e.Modal);
			app.ModalPopped += (s, e) => { e.Modal.SendDisappearing(); Appear(Top(app)); };
			Appear(Top(app));
		}

		private static Page Top(Application app) => app.MainPage?.Navigation.ModalStack.LastOrDefault() ?? app.MainPage;

		private static void Appear(Page page)
		{
			for (var p = page; p != null; p = (p as IPageContainer<Page>)?.CurrentPage)
			{
				// The page has its renderer on the screen: what it sends to the platform (its alerts) goes out.
				p.IsPlatformEnabled = true;
				if (p is IPageContainer<Page> container && !Hooked.TryGetValue(p, out _))
				{
					// A container on the screen changes its current page: the old one leaves the screen, the new one comes.
					var shown = p;
					Hooked.Add(shown, null);
					shown.PropertyChanging += (s, e) => { if (e.PropertyName == "CurrentPage" && Shown(shown)) container.CurrentPage?.SendDisappearing(); };
					shown.PropertyChanged += (s, e) => { if (e.PropertyName == "CurrentPage" && Shown(shown)) Appear(container.CurrentPage); };
				}
			}
			page?.SendAppearing();
			if (page != null)
				LayOut(page);
		}

		/// <summary>
		/// What the page's renderers do: each of its views is on the platform (and each added later), and the page is laid
		/// out at the phone's screen size, so views that fill themselves in on their size do.
		/// </summary>
		private static void LayOut(Page page)
		{
			if (Rendered.TryAdd(page, null))
				page.DescendantAdded += (s, e) => OnPlatform(e.Element);
			OnPlatform(page);
			page.Layout(new Rectangle(Point.Zero, Device.Info.ScaledScreenSize));
		}

		private static void OnPlatform(Element element)
		{
			if (element is VisualElement view && !(view is Page))
				view.IsPlatformEnabled = true;
			foreach (var child in ((IElementController)element).LogicalChildren)
				OnPlatform(child);
		}

		private static bool Shown(Page page)
		{
			for (var p = Top(Application.Current); p != null; p = (p as IPageContainer<Page>)?.CurrentPage)
				if (p == page)
					return true;
			return false;
		}
		#endregion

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
				case ImageButton ib: return "button" + n + ": " + (Picture(ib) ?? "(image)");
				case TextCell tc: return "cell" + n + ": " + tc.Text + (string.IsNullOrEmpty(tc.Detail) ? "" : " - " + tc.Detail);
				case Cell cell: return "cell" + n + ":";
				case View v when v.GestureRecognizers.OfType<TapGestureRecognizer>().Any(): return "tap" + n + (Picture(v) is string image ? ": " + image : "");
			}
			return null;
		}

		/// <summary>The name of the first image in <paramref name="view"/>: its file, or the resource it loads (save.png).</summary>
		private static string Picture(View view)
		{
			switch (Walk(view).Select(e => (e as Image)?.Source ?? (e as ImageButton)?.Source).FirstOrDefault(s => s != null))
			{
				case FileImageSource file: return file.File;
				case UriImageSource uri: return System.IO.Path.GetFileName(uri.Uri?.AbsolutePath);
				case StreamImageSource stream when Captured(stream.Stream, 0) is string name:
					var dot = name.LastIndexOf('.');
					return dot > 0 ? name.Substring(name.LastIndexOf('.', dot - 1) + 1) : name;
				case StreamImageSource stream when Cached(stream) is string image: return image;
			}
			return null;
		}

		/// <summary>The name of the installation's image that the app's ImageCache holds as <paramref name="source"/> (blue of 0#blue).</summary>
		private static string Cached(ImageSource source)
		{
			var flags = BindingFlags.Static | BindingFlags.Instance | BindingFlags.NonPublic;
			foreach (var cache in ((ThreadSafeDictionary<string, ImageCache>)typeof(ImageCache).GetField("Instances", flags).GetValue(null)).Values)
			{
				var images = typeof(ImageCache).GetField("_bitmapImageCache", flags).GetValue(cache);
				foreach (var key in (System.Collections.IEnumerable)images.GetType().GetProperty("Keys").GetValue(images))
					if (images.GetType().GetProperty("Item").GetValue(images, new[] { key }) == source)
						return ((string)key.GetType().GetField("_name", flags).GetValue(key)).Split('#').Last();
			}
			return null;
		}

		/// <summary>The first text that a delegate's closures hold: the name of the resource or image a stream loads.</summary>
		private static string Captured(object target, int depth)
		{
			if (target is Delegate d)
				target = d.Target;
			if (target == null || depth > 4)
				return null;
			foreach (var field in target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				if ((field.GetValue(target) is string text ? text
					: typeof(Delegate).IsAssignableFrom(field.FieldType) || field.FieldType.IsDefined(typeof(CompilerGeneratedAttribute))
						? Captured(field.GetValue(target), depth + 1) : null) is string found)
					return found;
			return null;
		}

		private static List<(Element Element, string Name, string Text)> Lines(Page page)
		{
			var elements = Walk(page).ToList();
			var names = Names(elements);
			var lines = new List<(Element, string, string)>();
			var taps = new HashSet<TapGestureRecognizer>();
			foreach (var e in elements)
			{
				names.TryGetValue(e, out var name);
				var text = Describe(e, name);
				if (text != null && text.StartsWith("tap"))
				{
					// The nested layouts of one button share its recognizer: one line for the button.
					var recognizers = ((View)e).GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
					if (recognizers.All(taps.Contains))
						continue;
					taps.UnionWith(recognizers);
				}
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
				case "hold":
					if (words.Length < 2 || !Hold(Find(string.Join(" ", words.Skip(1)))))
						Console.WriteLine("! nothing to hold: " + line);
					break;
				case "swipe":
					if (words.Length < 2 || !Swipe(words[1] == "next" ? 1 : words[1] == "prev" ? -1 : 0))
						Console.WriteLine("! nothing to swipe: " + line);
					break;
				case "scan":
					// The camera's part: the scanner view on the screen reads the code.
					if (Walk(CurrentPage()).OfType<ZXingScannerView>().FirstOrDefault() is ZXingScannerView scanner)
						scanner.RaiseScanResult(new ZXing.Result(line.Trim().Substring(command.Length).Trim()));
					else
						Console.WriteLine("! nothing to scan: " + line);
					break;
				default:
					Console.WriteLine("commands: print | set <name|#> <text> | tap <name|#|text|image|tab> | hold <name|#|text> | swipe <next|prev> | scan <text> | back | answer <button> | quit");
					break;
			}
			return true;
		}

		private static bool Set(Element element, string value)
		{
			switch (element)
			{
				case Entry entry: Type(entry, () => entry.Text = value); return true;
				case Editor editor: Type(editor, () => editor.Text = value); return true;
				case SearchBar search: search.Text = value; return true;
				case Switch sw: sw.IsToggled = value == "on" || value == "true"; return true;
				case CheckBox box: box.IsChecked = value == "on" || value == "true"; return true;
				case Picker picker:
					picker.SelectedIndex = int.TryParse(value, out var i) ? i : picker.Items.IndexOf(value);
					return picker.SelectedIndex >= 0;
			}
			return false;
		}

		/// <summary>As a finger does: focuses the field, types, and leaves the field (Focused, the text, Unfocused).</summary>
		private static void Type(VisualElement field, Action typing)
		{
			field.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
			typing();
			field.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
		}

		/// <summary>A swipe in the carousel that shows the page: its next (<paramref name="step"/> 1) or previous (-1) card.</summary>
		private static bool Swipe(int step)
		{
			for (Element e = CurrentPage(); e != null; e = e.Parent)
				if (e is CarouselPage carousel)
				{
					var index = carousel.Children.IndexOf(carousel.CurrentPage) + step;
					if (step == 0 || index < 0 || index >= carousel.Children.Count)
						return false;
					carousel.CurrentPage = carousel.Children[index];
					return true;
				}
			return false;
		}

		/// <summary>A long press on a list's row: as the phone's list renderer does, the row's list raises its long press with the row's item as sender.</summary>
		private static bool Hold(Element element)
		{
			for (var e = element; e != null; e = e.Parent)
				if (e is Cell cell && cell.Parent is CustomListView list)
				{
					list.OnLongPress(cell.BindingContext, new TappedEventArgs(null));
					return true;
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
					// The finger lands on the innermost view that carries the recognizer; its renderer sends the tap from it.
					taps.ForEach(t => t.SendTapped(Walk(view).OfType<View>().Last(v => v.GestureRecognizers.Contains(t))));
					return taps.Count > 0;
			}
			return false;
		}
	}
}
