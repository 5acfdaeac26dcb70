// Stand-in for the phone's touch screen: what a platform would draw and take as touches, as text. It sends pages
// Appearing/Disappearing as the Forms platform does, shows alerts and action sheets, and lists the visible
// texts, entries, buttons and list items (from their templates and data), numbered for tap and type. Its web
// views load their addresses as a browser does: they report navigating, then navigated.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using SylaLia.V2.Views.Controls;
using TouchEffect;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace PhoneHost
{
    public class Screen
    {
        private readonly Phone phone;
        private readonly List<AlertArguments> alerts = new List<AlertArguments>();
        private readonly List<ActionSheetArguments> sheets = new List<ActionSheetArguments>();
        private readonly ConditionalWeakTable<BindableObject, Dictionary<object, View>> itemViews = new ConditionalWeakTable<BindableObject, Dictionary<object, View>>();
        private readonly ConditionalWeakTable<WebView, WebView> browsers = new ConditionalWeakTable<WebView, WebView>();
        private readonly ConditionalWeakTable<PhoneEntry, PhoneEntry> entries = new ConditionalWeakTable<PhoneEntry, PhoneEntry>();
        private List<Shown> shown = new List<Shown>();
        private Page visible;
        private Page mainPage;

        public Screen(Phone phone)
        {
            this.phone = phone;
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (_, a) => alerts.Add(a));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (_, a) => sheets.Add(a));
        }

        /// <summary>One line of the screen: the element, what it is, and the list item it stands in, if any.</summary>
        private record Shown(Element Element, string Text, Action Touch = null);

        /// <summary>The page on top: the last modal page, else the navigation stack's current page.</summary>
        public Page TopPage
        {
            get
            {
                var main = Application.Current?.MainPage;
                var page = main?.Navigation.ModalStack.LastOrDefault() ?? main;
                while (page is IPageContainer<Page> container && container.CurrentPage != null && container.CurrentPage != page) page = container.CurrentPage;
                return page;
            }
        }

        /// <summary>
        /// As the platform does: a new main page disappears the old one and appears (with its current page); after
        /// that, the page that left the top disappears and the new top page appears.
        /// </summary>
        public void AfterEachAction()
        {
            var main = Application.Current?.MainPage;
            if (main != mainPage)
            {
                mainPage?.SendDisappearing();
                mainPage = main;
                main?.SendAppearing();
            }

            var top = TopPage;
            if (top == visible) return;
            for (Element page = top; page != null; page = page.Parent) Render(page as Page);
            var old = visible;
            visible = top;
            old?.SendDisappearing();
            top?.SendAppearing();
        }

        /// <summary>A page the platform has rendered: Forms then sends its alerts and action sheets; its web views browse.</summary>
        private void Render(Page page)
        {
            if (page == null) return;
            page.IsPlatformEnabled = true;
            foreach (var web in Descendants(page).OfType<WebView>().Where(x => !browsers.TryGetValue(x, out _)))
            {
                browsers.Add(web, web);
                web.PropertyChanged += (_, e) =>
                {
                    if (e.PropertyName == WebView.SourceProperty.PropertyName) Browse(web);
                };
                Browse(web);
            }

            foreach (var entry in Descendants(page).OfType<PhoneEntry>().Where(x => !entries.TryGetValue(x, out _)))
            {
                entries.Add(entry, entry);
                // The phone entry's renderer: a number given through PhoneNumberSetter becomes its text, formatted.
                entry.PropertyChanged += (_, e) =>
                {
                    if (e.PropertyName == PhoneEntry.PhoneNumberSetterProperty.PropertyName && !string.IsNullOrEmpty(entry.PhoneNumberSetter))
                        ((IElementController)entry).SetValueFromRenderer(PhoneEntry.PhoneNumberProperty, entry.GetFormattedNumber(entry.PhoneNumberSetter).clear);
                };
            }
        }

        private static IEnumerable<Element> Descendants(Element element) =>
            new[] { element }.Concat(((IElementController)element).LogicalChildren.SelectMany(Descendants));

        /// <summary>What a browser does with a web view's new address: asks to navigate to it, then loads it and says so.</summary>
        private static void Browse(WebView web)
        {
            if (!(web.Source is UrlWebViewSource source) || string.IsNullOrEmpty(source.Url)) return;
            var navigating = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, source, source.Url);
            ((IWebViewController)web).SendNavigating(navigating);
            if (navigating.Cancel) return;
            Device.BeginInvokeOnMainThread(() =>
                ((IWebViewController)web).SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, source, source.Url, WebNavigationResult.Success)));
        }

        public string Show()
        {
            AfterEachAction();
            shown = new List<Shown>();
            var text = new StringBuilder();
            var page = TopPage;
            text.AppendLine($"== {page?.GetType().Name} {page?.Title}".TrimEnd());
            if (page != null) Visit(page, 0);
            foreach (var popup in PopupNavigation.Instance.PopupStack)
            {
                Add(popup, 0, $"-- popup {popup.GetType().Name}", () => popup.SendBackgroundClick());
                Visit(popup, 1);
            }

            foreach (var alert in alerts.ToList())
            {
                Add(null, 0, "-- alert " + string.Join(" ", new[] { alert.Title, alert.Message }.Where(x => !string.IsNullOrEmpty(x))));
                if (alert.Accept != null) Add(null, 1, $"button \"{alert.Accept}\"", () => Answer(alert, true));
                if (alert.Cancel != null) Add(null, 1, $"button \"{alert.Cancel}\"", () => Answer(alert, false));
            }

            foreach (var sheet in sheets.ToList())
            {
                Add(null, 0, $"-- action sheet {sheet.Title}".TrimEnd());
                foreach (var button in new[] { sheet.Destruction }.Concat(sheet.Buttons ?? Enumerable.Empty<string>()).Append(sheet.Cancel).Where(x => x != null))
                {
                    Add(null, 1, $"button \"{button}\"", () => { sheets.Remove(sheet); sheet.SetResult(button); });
                }
            }

            if (phone.LoadingDialog.ShownText is string loading) Add(null, 0, $"-- loading {loading}".TrimEnd());

            for (var i = 0; i < shown.Count; i++) text.AppendLine($"{i + 1,3}. {shown[i].Text}");
            return text.ToString();
        }

        private void Answer(AlertArguments alert, bool accepted)
        {
            alerts.Remove(alert);
            alert.SetResult(accepted);
        }

        private void Add(Element element, int depth, string text, Action touch = null) => shown.Add(new Shown(element, new string(' ', depth * 2) + text, touch));

        private void Visit(Element element, int depth)
        {
            if (element is VisualElement visual && (!visual.IsVisible || visual.Opacity <= 0)) return;

            // A view moved a screen's width or more aside (a panel waiting to slide in) is off the screen.
            if (element is VisualElement { TranslationX: var dx } && Math.Abs(dx) >= Device.Info.ScaledScreenSize.Width) return;

            // As the platform's layout does: the tab selector builds its tabs once it has its row's size.
            if (element is Selector { Width: <= 0 } selector) selector.Layout(new Rectangle(0, 0, Device.Info.ScaledScreenSize.Width, RowHeight(selector)));
            // So does the calendar: it fills in its days once it has its size.
            if (element is SylaLia.Calendar.Controls.CalendarView { Width: <= 0 } calendar) calendar.Layout(new Rectangle(0, 0, Device.Info.ScaledScreenSize.Width, 300));

            var line = Describe(element);
            if (line != null && element is VisualElement { IsEnabled: false }) line += " (disabled)";
            var touch = TouchOf(element);
            if (line != null || touch != null)
            {
                Add(element, depth, line ?? $"tap {element.GetType().Name}", touch);
                depth++;
            }

            // The phone entry's renderer draws the detected country's flag before the number; a touch there opens the dial code choice.
            if (element is PhoneEntry { CodeSelectionCommand: { } selectCode } codeEntry) Add(codeEntry, depth, $"tap country {codeEntry.FlagDetected}", () => selectCode.Execute(null));

            switch (element)
            {
                case ItemsView items:
                    VisitItems(items, items.ItemsSource, items.ItemTemplate, (items as GroupableItemsView)?.IsGrouped == true ? (items as GroupableItemsView).GroupHeaderTemplate : null, depth, item => Select(items, item));
                    return;
                case ListView list:
                    if (((IListViewController)list).HeaderElement is Element header) Visit(header, depth);
                    VisitItems(list, list.ItemsSource, list.ItemTemplate, list.IsGroupingEnabled ? list.GroupHeaderTemplate : null, depth, item => Select(list, item));
                    if (((IListViewController)list).FooterElement is Element footer) Visit(footer, depth);
                    return;
            }

            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
            {
                Visit(child, depth);
            }
        }

        private static double RowHeight(View view) => (view.Parent as Grid)?.RowDefinitions.ElementAtOrDefault(Grid.GetRow(view))?.Height is { IsAbsolute: true } row ? row.Value : 40;

        private void VisitItems(BindableObject owner, IEnumerable source, DataTemplate template, DataTemplate groupTemplate, int depth, Action<object> select)
        {
            if (source == null || template == null) return;
            var views = itemViews.GetOrCreateValue(owner);
            foreach (var item in source.Cast<object>().ToList())
            {
                if (groupTemplate != null && item is IEnumerable group)
                {
                    if (ItemView(views, owner, ("header", item), groupTemplate, item) is View header) Visit(header, depth);
                    foreach (var inner in group.Cast<object>().ToList()) VisitItem(views, owner, inner, template, depth, select);
                }
                else VisitItem(views, owner, item, template, depth, select);
            }
        }

        /// <summary>A list item: a touch on it (or on a part of it that takes no touch) does what its view does, else selects it.</summary>
        private void VisitItem(Dictionary<object, View> views, BindableObject owner, object item, DataTemplate template, int depth, Action<object> select)
        {
            if (ItemView(views, owner, item, template, item) is View view)
            {
                Add(view, depth, "item", TouchOf(view) ?? (() => select(item)));
                Visit(view, depth + 1);
            }
        }

        /// <summary>The view a list shows for an item: its template's content, bound to the item, made once.</summary>
        private static View ItemView(Dictionary<object, View> views, BindableObject owner, object key, DataTemplate template, object item)
        {
            if (views.TryGetValue(key, out var view)) return view;
            var chosen = template is DataTemplateSelector selector ? selector.SelectTemplate(item, owner) : template;
            var content = chosen?.CreateContent();
            view = content as View ?? (content as ViewCell)?.View;
            if (view == null) return null;
            view.BindingContext = item;
            view.Parent = owner as Element;
            return views[key] = view;
        }

        private static void Select(ItemsView items, object item)
        {
            if (items is SelectableItemsView selectable && selectable.SelectionMode != SelectionMode.None) selectable.SelectedItem = item;
        }

        private static void Select(ListView list, object item)
        {
            list.SelectedItem = item;
            var index = list.ItemsSource.Cast<object>().ToList().IndexOf(item);
            list.NotifyRowTapped(0, Math.Max(index, 0), null);
        }

        private static string Describe(Element element) => element switch
        {
            Button b => $"button \"{b.Text}\"",
            PhoneEntry p => $"phone [{p.Placeholder}] = \"{p.GetFormattedNumber(p.PhoneNumber).Item3}\"",
            Entry e => $"entry [{e.Placeholder}] = \"{e.Text}\"",
            Editor e => $"editor [{e.Placeholder}] = \"{e.Text}\"",
            SearchBar s => $"search [{s.Placeholder}] = \"{s.Text}\"",
            Label l when !string.IsNullOrWhiteSpace(l.Text ?? l.FormattedText?.ToString()) => $"text \"{(l.Text ?? l.FormattedText.ToString()).Replace('\n', ' ')}\"",
            Switch s => $"switch {(s.IsToggled ? "on" : "off")}",
            CheckBox c => $"check {(c.IsChecked ? "on" : "off")}",
            WebView w => $"web {(w.Source as UrlWebViewSource)?.Url}",
            // An icon button as drawn: its glyph, and the badge dot when it shows.
            TouchableIconControlLight t => $"tap {nameof(TouchableIconControlLight)} {t.IconGlyph}{(t.ShowBadge ? " (badge)" : "")}",
            TouchableIconControl t => $"tap {nameof(TouchableIconControl)} {t.IconGlyph}{(t.ShowBadge ? " (badge)" : "")}",
            // An icon-font image (a state mark, a play or delete button): its glyph.
            SylaLia.Plugin.IconFont.CampusImage i => $"icon {i.Icon}",
            // A zone that only takes a finger drawn across it (a panel's handle).
            View v when v.GestureRecognizers.OfType<PanGestureRecognizer>().Any() => $"pan {v.GetType().Name}",
            _ => null
        };

        /// <summary>What a touch on the element does: its button, toggle, touch effect or tap gesture.</summary>
        private static Action TouchOf(Element element)
        {
            switch (element)
            {
                case Button b:
                    return () => ((IButtonController)b).SendClicked();
                case Switch s:
                    return () => s.IsToggled = !s.IsToggled;
                case CheckBox c:
                    return () => c.IsChecked = !c.IsChecked;
            }

            if (element is VisualElement visual && (TouchEff.GetCommand(visual) != null || visual.Effects.OfType<TouchEff>().Any()))
            {
                return () => TouchEff.SimulateTouch(visual);
            }

            if (element is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is TapGestureRecognizer tap)
            {
                return () => Tapped(tap, view);
            }

            return null;
        }

        private static readonly ConditionalWeakTable<TapGestureRecognizer, StrongBox<(int count, DateTime last)>> taps = new ConditionalWeakTable<TapGestureRecognizer, StrongBox<(int, DateTime)>>();

        /// <summary>As the platform counts taps: a gesture wanting N taps fires on the Nth, each within a second of the one before.</summary>
        private static void Tapped(TapGestureRecognizer tap, View view)
        {
            var box = taps.GetOrCreateValue(tap);
            var now = DateTime.UtcNow;
            var count = now - box.Value.last < TimeSpan.FromSeconds(1) ? box.Value.count + 1 : 1;
            box.Value = (count % Math.Max(tap.NumberOfTapsRequired, 1), now);
            if (count >= tap.NumberOfTapsRequired) tap.SendTapped(view);
        }

        /// <summary>Touches line n: its own action, else the nearest touchable line that holds it.</summary>
        public string Tap(int n)
        {
            if (n < 1 || n > shown.Count) return $"no line {n}";
            var line = shown[n - 1];
            var touch = line.Touch;
            for (var parent = line.Element?.Parent; touch == null && parent != null; parent = parent.Parent)
            {
                touch = shown.FirstOrDefault(x => x.Element == parent)?.Touch;
            }

            if (touch == null) return $"line {n} takes no touch";
            touch();
            return $"tapped {line.Text.Trim()}";
        }

        /// <summary>A finger drawn across line n (its element, else the nearest one holding it that takes a pan): up, down, left or right.</summary>
        public string Swipe(int n, string direction)
        {
            if (n < 1 || n > shown.Count) return $"no line {n}";
            var (x, y) = direction switch { "down" => (0, 1), "left" => (-1, 0), "right" => (1, 0), _ => (0, -1) };
            for (var element = shown[n - 1].Element; element != null; element = element.Parent)
            {
                // A list pulled down at its top refreshes.
                if (element is ListView { IsPullToRefreshEnabled: true } list && direction == "down")
                {
                    ((IListViewController)list).SendRefreshing();
                    return $"pulled down {shown[n - 1].Text.Trim()}";
                }

                if (element is View view && view.GestureRecognizers.OfType<PanGestureRecognizer>().FirstOrDefault() is IPanGestureController pan)
                {
                    pan.SendPanStarted(view, 1);
                    for (var step = 1; step <= 10; step++) pan.SendPan(view, x * step * 20, y * step * 20, 1);
                    pan.SendPanCompleted(view, 1);
                    return $"swiped {direction} {shown[n - 1].Text.Trim()}";
                }
            }

            return $"line {n} takes no swipe";
        }

        public string Type(int n, string text)
        {
            if (n >= 1 && n <= shown.Count && shown[n - 1].Element is PhoneEntry phoneEntry)
            {
                // What the phone entry's renderer does with typed text: the number without its mask goes to the control.
                ((IElementController)phoneEntry).SetValueFromRenderer(PhoneEntry.PhoneNumberProperty, phoneEntry.GetFormattedNumber(text).clear);
                return $"typed into {shown[n - 1].Text.Trim()}";
            }

            // A touch on a field focuses the entry inside it, even a hidden one, and the keyboard types there.
            if (n < 1 || n > shown.Count || !(FirstInput(shown[n - 1].Element) is InputView input)) return $"line {n} is no entry";
            input.Focus();
            input.Text = text;
            return $"typed into {shown[n - 1].Text.Trim()}";
        }

        private static InputView FirstInput(Element element) => element as InputView
            ?? ((IElementController)element)?.LogicalChildren.Select(FirstInput).FirstOrDefault(x => x != null);

        /// <summary>The system back button: the top popup, then the top modal page, then the navigation stack.</summary>
        public string Back()
        {
            var popup = PopupNavigation.Instance.PopupStack.LastOrDefault();
            if (popup != null)
            {
                if (!popup.SendBackButtonPressed()) PopupNavigation.Instance.RemovePageAsync(popup);
                return "back (popup)";
            }

            var main = Application.Current.MainPage;
            var modal = main.Navigation.ModalStack.LastOrDefault();
            if (modal != null)
            {
                if (!modal.SendBackButtonPressed()) main.Navigation.PopModalAsync();
                return "back (modal)";
            }

            return main.SendBackButtonPressed() ? "back" : "back (nothing to go back to)";
        }
    }
}
