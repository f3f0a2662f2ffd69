/*
 * Attached properties that switch a view's IsVisible according to whether a linked
 * CollectionView's ItemsSource is empty. Setting TargetCollectionView subscribes to that
 * CollectionView's PropertyChanged and, when its ItemsSource raises collection changes, to those
 * changes too. Both handlers are kept in a private attached ItemsSubscription on the target
 * element, so the same delegates can be detached when the target changes. ShowWhenEmpty decides
 * the direction: null leaves visibility alone, true shows the element only while the source is
 * empty, and false shows it only while the source has items.
 */
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Obvolix.Attached;

public static class CollectionViewExtensions
{
    public static readonly BindableProperty ShowWhenEmptyProperty =
        BindableProperty.CreateAttached("ShowWhenEmpty",
            typeof(bool?),
            typeof(CollectionViewExtensions),
            defaultValue: null,
            propertyChanged: OnShowWhenEmptyChanged);

    public static readonly BindableProperty TargetCollectionViewProperty =
        BindableProperty.CreateAttached("TargetCollectionView",
            typeof(CollectionView),
            typeof(CollectionViewExtensions),
            defaultValue: null,
            propertyChanged: OnTargetCollectionViewChanged);

    /// <summary>
    /// Keeps the exact delegate instances so they can be removed later. Source records which
    /// collection currently has SourceHandler attached, because ItemsSource may have been replaced
    /// since then.
    /// </summary>
    private sealed class ItemsSubscription
    {
        public PropertyChangedEventHandler ViewHandler;
        public NotifyCollectionChangedEventHandler SourceHandler;
        public INotifyCollectionChanged Source;
    }

    /// <summary>
    /// Private per-element slot that holds the subscription for the element's current target.
    /// </summary>
    private static readonly BindableProperty ItemsSubscriptionProperty =
        BindableProperty.CreateAttached("ItemsSubscription",
            typeof(ItemsSubscription),
            typeof(CollectionViewExtensions),
            defaultValue: null);

    public static bool? GetShowWhenEmpty(BindableObject view) =>
        (bool?)view.GetValue(ShowWhenEmptyProperty);

    public static void SetShowWhenEmpty(BindableObject view, bool? value) =>
        view.SetValue(ShowWhenEmptyProperty, value);

    public static CollectionView GetTargetCollectionView(BindableObject view) =>
        (CollectionView)view.GetValue(TargetCollectionViewProperty);

    public static void SetTargetCollectionView(BindableObject view, CollectionView value) =>
        view.SetValue(TargetCollectionViewProperty, value);

    private static void OnTargetCollectionViewChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is not VisualElement targetElement)
            return;

        // The old target is detached first, because subscribing would overwrite the stored
        // subscription and leave the old handlers unreachable.
        if (oldValue is CollectionView oldCollectionView)
        {
            UnsubscribeFromCollectionView(oldCollectionView, targetElement);
        }

        if (newValue is CollectionView newCollectionView)
        {
            SubscribeToCollectionView(newCollectionView, targetElement);
            // Visibility is applied right away instead of waiting for the first change.
            UpdateVisibility(targetElement, newCollectionView);
        }
    }

    private static void OnShowWhenEmptyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is not VisualElement targetElement)
            return;

        var collectionView = GetTargetCollectionView(targetElement);
        if (collectionView != null)
        {
            UpdateVisibility(targetElement, collectionView);
        }
    }

    private static void SubscribeToCollectionView(CollectionView collectionView, VisualElement targetElement)
    {
        var subscription = new ItemsSubscription();
        // When ItemsSource is replaced, the collection subscription moves to the new source and
        // visibility is re-evaluated.
        subscription.ViewHandler = (s, e) =>
        {
            if (e.PropertyName == ItemsView.ItemsSourceProperty.PropertyName)
            {
                UpdateItemsSourceSubscription(collectionView, targetElement);
                UpdateVisibility(targetElement, collectionView);
            }
        };
        subscription.SourceHandler = (s, e) => UpdateVisibility(targetElement, collectionView);
        // The subscription is stored before UpdateItemsSourceSubscription runs, because that
        // method reads it back from the element.
        targetElement.SetValue(ItemsSubscriptionProperty, subscription);
        collectionView.PropertyChanged += subscription.ViewHandler;

        UpdateItemsSourceSubscription(collectionView, targetElement);
    }

    private static void UnsubscribeFromCollectionView(CollectionView collectionView, VisualElement targetElement)
    {
        var subscription = (ItemsSubscription)targetElement.GetValue(ItemsSubscriptionProperty);
        collectionView.PropertyChanged -= subscription.ViewHandler;
        if (subscription.Source != null)
        {
            subscription.Source.CollectionChanged -= subscription.SourceHandler;
        }
        targetElement.ClearValue(ItemsSubscriptionProperty);
    }

    private static void UpdateItemsSourceSubscription(CollectionView collectionView, VisualElement targetElement)
    {
        var subscription = (ItemsSubscription)targetElement.GetValue(ItemsSubscriptionProperty);
        // Detaching from the previous source stops a replaced collection from still driving
        // visibility.
        if (subscription.Source != null)
        {
            subscription.Source.CollectionChanged -= subscription.SourceHandler;
            subscription.Source = null;
        }
        // A source that does not implement INotifyCollectionChanged, such as a plain List, is
        // re-checked only when ItemsSource or ShowWhenEmpty changes.
        if (collectionView.ItemsSource is INotifyCollectionChanged observableCollection)
        {
            subscription.Source = observableCollection;
            observableCollection.CollectionChanged += subscription.SourceHandler;
        }
    }

    private static void UpdateVisibility(VisualElement element, CollectionView collectionView)
    {
        var showWhenEmpty = GetShowWhenEmpty(element);

        if (!showWhenEmpty.HasValue || collectionView == null)
            return;

        bool isEmpty = IsItemsSourceEmpty(collectionView.ItemsSource);

        // Example: with ShowWhenEmpty true, a Count of 0 makes the element visible and a Count of
        // 3 hides it. With false, the result is the reverse.
        element.IsVisible = showWhenEmpty.Value ? isEmpty : !isEmpty;
    }

    private static bool IsItemsSourceEmpty(IEnumerable itemsSource)
    {
        if (itemsSource == null)
            return true;

        // ICollection answers through Count without enumerating. Any other sequence is enumerated,
        // but only its first element is requested.
        if (itemsSource is ICollection collection)
            return collection.Count == 0;

        var enumerator = itemsSource.GetEnumerator();
        return !enumerator.MoveNext();
    }
}
