/*
 * Provides an attached list of context-menu items for views and keeps a routing effect on a view
 * only while that list is non-empty. A view that never had a list set gets a per-view observable
 * collection on first read, and that collection remembers its view. A caller-supplied collection
 * is tied to its view through a weak table. Change events from either kind re-check the effect.
 * New items take the view's binding context, and a binding context change is pushed to every item.
 * ExecuteMenuItem runs an item's command only when CanExecute allows it.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Runtime.CompilerServices;

using IxroVo.Cms;

namespace IxroVo.UI;

public static class ContextMenuEffect
{
    /// <summary>
    /// The items property
    /// </summary>
    public static readonly BindableProperty ItemsProperty =
        BindableProperty.CreateAttached("Items",
            typeof(IList<ContextMenuItem>),
            typeof(ContextMenuEffect),
            default,
            propertyChanged: OnItemsPropertyChanged,
            defaultValueCreator: OnCreateDefaultItems);

    // Views of caller-supplied lists, so their changes can update the effect and binding contexts.
    private static readonly ConditionalWeakTable<object, View> ItemsViews = new ConditionalWeakTable<object, View>();

    private static void AddOrRemoveEffect(View view, IList<ContextMenuItem> items)
    {
        // A null list and an empty list both count as having no items, so either one removes the
        // effect.
        var hasItems = items != null && items.Any();

        // Looking the effect up first keeps at most one instance on the view, however often this
        // runs.
        var effect = view.Effects.FirstOrDefault(e => e is ContextMenuRoutingEffect);

        if (hasItems && effect == null)
        {
            // Use the plat-form specific one
            view.Effects.Add(new ContextMenuRoutingEffect());
        }
        else if (!hasItems && effect != null)
        {
            view.Effects.Remove(effect);
        }
    }

    /// <summary>
    /// Getter for items
    /// </summary>
    /// <param name="bindable">The control</param>
    public static IList<ContextMenuItem> GetItems(BindableObject bindable)
    {
        // On a view with no value set, this read runs OnCreateDefaultItems and wires up a new
        // collection.
        return (IList<ContextMenuItem>)bindable.GetValue(ItemsProperty);
    }

    /// <summary>
    /// Setter for Items
    /// </summary>
    public static void SetItems(BindableObject bindable, IEnumerable<ContextMenuItem> value)
    {
        bindable.SetValue(ItemsProperty, value);
    }

    public static void ExecuteMenuItem(ContextMenuItem item)
    {
        if (item.Command.CanExecute(item.CommandParameter))
        {
            item.Command.Execute(item.CommandParameter);
        }
    }

    /// <summary>
    /// Runs lazily, once per bindable, on its first read. A non-View bindable gets a null list.
    /// </summary>
    private static object OnCreateDefaultItems(BindableObject bindable)
    {
        if (bindable is View view)
        {
            var obs = new ContextObservableCollection(view);
            obs.CollectionChanged += Items_CollectionChanged;
            // The binding-context subscription is made here, when the default collection is
            // created for the view.
            view.BindingContextChanged += View_BindingContextChanged;

            return obs;
        }

        return default;
    }

    private static void OnItemsPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (!(bindable is View view))
        {
            return;
        }

        if (oldValue is INotifyCollectionChanged oldObs)
        {
            // Unhooks the replaced list so its later changes no longer affect this view.
            oldObs.CollectionChanged -= Items_CollectionChanged;
            ItemsViews.Remove(oldObs);
        }

        if (newValue is INotifyCollectionChanged newObs)
        {
            newObs.CollectionChanged += Items_CollectionChanged;
            // AddOrUpdate means a list assigned to two views maps only to the most recent one.
            ItemsViews.AddOrUpdate(newObs, view);
        }

        AddOrRemoveEffect(view, newValue as IList<ContextMenuItem>);
    }

    private static void View_BindingContextChanged(object sender, EventArgs e)
    {
        if (sender is View view)
        {
            foreach (var item in GetItems(view) ?? Array.Empty<ContextMenuItem>())
            {
                item.BindingContext = view.BindingContext;
            }
        }
    }

    private static void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        // The default collection carries its view; for other lists, the view comes from the weak
        // table.
        var view = (sender as ContextObservableCollection)?.View;
        if (view == null && sender != null)
        {
            ItemsViews.TryGetValue(sender, out view);
        }

        if (view != null && sender is IList<ContextMenuItem> obs)
        {
            AddOrRemoveEffect(view, obs);

            // Apply the binding context to new items
            if (e.NewItems != null)
            {
                // Only added items need the context, because existing items received it when they
                // were added or when the context last changed.
                foreach (ContextMenuItem item in e.NewItems)
                {
                    item.BindingContext = view.BindingContext;
                }
            }
        }
    }

    /// <summary>
    /// A marker effect whose presence in Effects is what AddOrRemoveEffect adds and removes. It
    /// holds no state.
    /// </summary>
    public class ContextMenuRoutingEffect : RoutingEffect
    {
        public ContextMenuRoutingEffect() : base()
        {
        }
    }

    /// <summary>
    /// Holds its owning view, so change handlers can find the view without the weak table.
    /// </summary>
    private class ContextObservableCollection : ObservableCollection<ContextMenuItem>
    {
        public View View { get; }

        public ContextObservableCollection(View view)
        {
            View = view;
        }
    }
}
