// Stands in for the Xamarin.Forms Android ItemsView renderers (CollectionView, CarouselView): each item of ItemsSource
// gets a view from ItemTemplate (or its selector), bound to the item and made a logical child of the ItemsView,
// kept in step with the collection's changes and with ItemsSource/ItemTemplate being replaced, on the main thread.
using System.Collections.Specialized;
using System.Runtime.CompilerServices;

namespace Xamarin.Forms.Headless
{
    static class HeadlessItems
    {
        static readonly ConditionalWeakTable<Page, object> Watched = new ConditionalWeakTable<Page, object>();
        static readonly ConditionalWeakTable<ItemsView, Realizer> Realized = new ConditionalWeakTable<ItemsView, Realizer>();

        static void OnMain(Action action)
        {
            if (HeadlessPlatform.OnMain) action();
            else HeadlessPlatform.Post(action);
        }

        // A shown page: its ItemsViews now, and those added under it later.
        internal static void Watch(Page page)
        {
            if (!Watched.TryGetValue(page, out _))
            {
                Watched.Add(page, page);
                page.DescendantAdded += (_, e) => { if (e.Element is ItemsView v) OnMain(() => Realize(v)); };
            }
            foreach (var v in page.Descendants().OfType<ItemsView>().ToList()) Realize(v);
        }

        static void Realize(ItemsView view)
        {
            if (!Realized.TryGetValue(view, out _)) Realized.Add(view, new Realizer(view));
        }

        sealed class Realizer
        {
            readonly ItemsView _view;
            readonly List<(object? Item, View View)> _shown = new List<(object? Item, View View)>();
            INotifyCollectionChanged? _source;

            public Realizer(ItemsView view)
            {
                _view = view;
                view.PropertyChanged += (_, e) =>
                {
                    if (e.PropertyName == ItemsView.ItemsSourceProperty.PropertyName || e.PropertyName == ItemsView.ItemTemplateProperty.PropertyName)
                        OnMain(Replaced);
                };
                Replaced();
            }

            void Replaced()
            {
                if (_source != null) _source.CollectionChanged -= Changed;
                _source = _view.ItemsSource as INotifyCollectionChanged;
                if (_source != null) _source.CollectionChanged += Changed;
                Sync(true);
            }

            void Changed(object? sender, NotifyCollectionChangedEventArgs e) => OnMain(() => Sync(false));

            // Views of items still there are kept; the logical children follow the items' order.
            void Sync(bool rebuild)
            {
                var spare = rebuild ? new List<(object? Item, View View)>() : _shown.ToList();
                var next = new List<(object? Item, View View)>();
                foreach (var item in _view.ItemsSource?.Cast<object?>().ToList() ?? new List<object?>())
                {
                    var i = spare.FindIndex(s => Equals(s.Item, item));
                    if (i >= 0) { next.Add(spare[i]); spare.RemoveAt(i); }
                    else if (Build(item) is View v) next.Add((item, v));
                }
                var same = 0;
                while (same < _shown.Count && same < next.Count && _shown[same].View == next[same].View) same++;
                foreach (var s in _shown.Skip(same)) _view.RemoveLogicalChild(s.View);
                foreach (var n in next.Skip(same)) _view.AddLogicalChild(n.View);
                _shown.Clear();
                _shown.AddRange(next);
            }

            View? Build(object? item)
            {
                var template = _view.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, _view) : _view.ItemTemplate;
                if (template?.CreateContent() is not View view) return null;
                view.BindingContext = item;
                return view;
            }
        }
    }
}
