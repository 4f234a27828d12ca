/*
 * Shows ItemsSource as a horizontal carousel: each element becomes a CarouselItemView made from
 * ItemTemplate, and the views sit in an inner AbsoluteLayout where they are moved and scaled from
 * one scroll offset. SetItems rebuilds the views and calls LayoutItems, which works out the item
 * size and scroll range from the layout height and ItemAspectRatio. UpdateItemsForCurrentScroll
 * then sets each item's offset, scale and stacking and publishes CentreItem. Pan gestures move the
 * scroll offset, but a mostly vertical drag is handed to a FormsPullToRefresh ancestor when one
 * exists. A tap sets SelectedItem and then clears it, raising events and commands.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace Pelrevel.Controls
{
    public class FormsCarousel : Grid
    {
        /// <summary>
        /// Executed from OnSelectedItemChanged, first with the tapped item's binding context and
        /// then with null, because the tap command sets and then clears SelectedItem.
        /// </summary>
        public static readonly BindableProperty SelectedCommandProperty
            = BindableProperty.Create(nameof(SelectedCommand), typeof(ICommand), typeof(FormsCarousel));
        public static readonly BindableProperty CentreItemChangedCommandProperty
            = BindableProperty.Create(nameof(CentreItemChangedCommand), typeof(ICommand), typeof(FormsCarousel));

        public event EventHandler SelectedItemChanged;
        public event EventHandler CentreItemChanged;

        public ICommand SelectedCommand
        {
            get => (ICommand)GetValue(SelectedCommandProperty);
            set => SetValue(SelectedCommandProperty, value);
        }

        public ICommand CentreItemChangedCommand
        {
            get => (ICommand)GetValue(CentreItemChangedCommandProperty);
            set => SetValue(CentreItemChangedCommandProperty, value);
        }

        /// <summary>
        /// Any new source, null included, rebuilds every item view through SetItems.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty
            = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(FormsCarousel), defaultBindingMode: BindingMode.TwoWay, propertyChanged: ItemsSourceChanged);

        public static readonly BindableProperty ItemTemplateProperty
            = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(FormsCarousel));

        public static readonly BindableProperty SelectedItemProperty
            = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(FormsCarousel), null, BindingMode.TwoWay, null,
                    OnSelectedItemChanged);

        /// <summary>
        /// Fraction of the scroll range used each time LayoutItems runs, clamped to 0..1. For
        /// example, with 5 items of width 100, scrollMax is 400; the default 0.5 gives a scroll of
        /// 200, so the centre index is 2.
        /// </summary>
        public static readonly BindableProperty InitialScrollProperty
            = BindableProperty.Create(nameof(InitialScroll), typeof(double), typeof(FormsCarousel), 0.5);

        /// <summary>
        /// Width divided by height; an item's height is always the full height of the inner layout.
        /// </summary>
        public static readonly BindableProperty ItemAspectRatioProperty
            = BindableProperty.Create(nameof(ItemAspectRatio), typeof(double), typeof(FormsCarousel), 1.0);

        /// <summary>
        /// OneWayToSource, so the control pushes the centred item's binding context out to the
        /// binding; UpdateItemsForCurrentScroll writes it.
        /// </summary>
        public static readonly BindableProperty CentreItemProperty
            = BindableProperty.Create(nameof(CentreItem), typeof(object), typeof(FormsCarousel), null, BindingMode.OneWayToSource, null,
                    OnCentreItemChanged);

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public double ItemAspectRatio
        {
            get => (double)GetValue(ItemAspectRatioProperty);
            set => SetValue(ItemAspectRatioProperty, value);
        }

        public double InitialScroll
        {
            get => (double)GetValue(InitialScrollProperty);
            set => SetValue(InitialScrollProperty, value);
        }

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        public object CentreItem
        {
            get => GetValue(CentreItemProperty);
            set => SetValue(CentreItemProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        private static void ItemsSourceChanged(BindableObject bindable, object oldValue, object newValue) =>
            ((FormsCarousel)bindable).SetItems();


        /// <summary>
        /// Kept in ItemsSource order, so each item's Index equals its position in this list.
        /// </summary>
        private List<CarouselItem> _carouselItems;
        private double _carouselXCentre;
        private double _itemHeight;
        private double _itemWidth;
        /// <summary>
        /// Recomputed from _currentScroll in UpdateItemsForCurrentScroll; it is 0 before any
        /// layout.
        /// </summary>
        private int _centreItemIndex;
        /// <summary>
        /// itemWidth * (count - 1): a scroll of 0 centres the first item and _scrollMax centres the
        /// last.
        /// </summary>
        private double _scrollMax;
        private double _currentScroll;
        /// <summary>
        /// Scroll value when the current pan began; Running events subtract TotalX from it, and
        /// Completed or Canceled stores the snapped result here.
        /// </summary>
        private double _lastScroll;
        /// <summary>
        /// One command instance is shared by the tap recognizers of all items.
        /// </summary>
        private ICommand _innerSelectedCommand;
        private PanGestureRecognizer _panGesture;
        private readonly AbsoluteLayout _itemsAbsLayout;
        private FormsPullToRefresh _refreshView;

        /// <summary>
        /// Null until a pan's direction is decided; true sends the rest of the gesture to
        /// _refreshView, and false scrolls the carousel.
        /// </summary>
        private bool? _shouldScrollParent = null;


        public View GetCenterView()
        {
            // This returns the view of the item currently at the centre, and null when there is
            // no such item.
            if(_centreItemIndex < _carouselItems.Count)
            {
                return _carouselItems[_centreItemIndex].View.Content;
            }
            return null;
        }

        public FormsCarousel()
        {
            _carouselItems = new List<CarouselItem>();

            // Its SizeChanged runs LayoutItems, so items are sized once the layout has real
            // dimensions.
            _itemsAbsLayout = new AbsoluteLayout { BackgroundColor = BackgroundColor, HorizontalOptions = LayoutOptions.Fill };
            Children.Add(_itemsAbsLayout);
            _itemsAbsLayout.SizeChanged += AbsLayoutSizeChanged;

            // Setting and then clearing SelectedItem makes every tap a change, even on the same
            // item again, so the callback fires for the item and then for null.
            _innerSelectedCommand = new Command<View>(view =>
            {
                SelectedItem = view.BindingContext;
                SelectedItem = null;
            });

            // On Android no pan recognizer is attached; pan events then reach the carousel only
            // through the public OnPanUpdated overload.
            if (Device.RuntimePlatform != Device.Android)
            {
                _panGesture = new PanGestureRecognizer();
                _panGesture.PanUpdated += OnPanUpdated;
                GestureRecognizers.Add(_panGesture);
            }
        }

        /// <summary>
        /// Calls Op on each item view in index order.
        /// </summary>
        public void ApplyActionToAllViews(Action<CarouselItemView> Op)
        {
            foreach (CarouselItem item in _carouselItems)
            {
                Op(item.View);
            }
        }

        private void OnPanUpdated(object sender, PanUpdatedEventArgs e)
        {
            // handle pan
            HandlePanUpdated(e);
        }

        /// <summary>
        /// Entry point for pan events delivered from outside; the second argument is not read.
        /// </summary>
        public void OnPanUpdated(PanUpdatedEventArgs e, bool? _isSwiped)
        {
            HandlePanUpdated(e);
        }

        private void HandlePanUpdated(PanUpdatedEventArgs e)
        {

            switch (e.StatusType)
            {
                case GestureStatus.Started:
                    // Each gesture decides its direction afresh, and the refresh ancestor is
                    // looked up again.
                    _shouldScrollParent = null;

                    FindPullToRefreshContentView();

                    _refreshView?.HandlePanUpdated(e, GestureStatus.Started);
                    break;

                case GestureStatus.Running:
                    var horizontal = Math.Abs(e.TotalX);
                    var vertical = Math.Abs(e.TotalY);

                    if ((_refreshView != null) && _shouldScrollParent == null)
                    {

                        // The direction is chosen once, after the drag passes 1 unit on either
                        // axis, and only when a refresh ancestor exists. For example, TotalX 3 and
                        // TotalY 5 makes it vertical for the rest of the gesture.
                        if (horizontal > 1.0 || vertical > 1.0)
                        {
                            _shouldScrollParent = vertical > horizontal;

                        }
                    }

                    if (_shouldScrollParent == true)
                    {
                        _refreshView.HandlePanUpdated(e, GestureStatus.Started);
                    }
                    else
                    {
                        // The offset is measured from _lastScroll and clamped to [0, _scrollMax].
                        // Dragging left makes TotalX negative and moves later items toward the
                        // centre; for example, last 200 with TotalX -150 gives 350.
                        _currentScroll =
                            Math.Min(Math.Max(_lastScroll - e.TotalX, 0), _scrollMax);
                        UpdateItemsForCurrentScroll();
                    }
                    break;

                case GestureStatus.Completed:
                case GestureStatus.Canceled:
                    // Snaps with animation to the nearest item and forces the centre and stacking
                    // update; the snapped value then becomes the base for the next pan.
                    UpdateItemsForCurrentScroll(AnimateMode.YES, CentreItemUpdateMode.FORCE, SnapToCentreMode.YES);
                    _lastScroll = _currentScroll;

                    _refreshView?.HandlePanUpdated(e, GestureStatus.Started);

                    _shouldScrollParent = null;
                    break;
            }
        }

        private void AbsLayoutSizeChanged(object sender, EventArgs e)
        {
            LayoutItems();
        }

        protected virtual void LayoutItems()
        {
            // Nothing is laid out until the layout has a size and there are items.
            if (_itemsAbsLayout.Width <= 0 || _itemsAbsLayout.Height <= 0)
                return;
            if (_carouselItems.Count == 0)
                return;

            _carouselXCentre = _itemsAbsLayout.Width / 2;
            _itemHeight = _itemsAbsLayout.Height;
            // For example, height 200 and ratio 0.75 give an item width of 150.
            _itemWidth = _itemHeight * ItemAspectRatio;
            _scrollMax = _itemWidth * (_carouselItems.Count - 1);

            // Runs on every size change, so a resize moves the carousel back to the InitialScroll
            // position.
            _currentScroll = _scrollMax * Math.Min(1.0, Math.Max(0.0, InitialScroll));
            UpdateItemsForCurrentScroll(centreItemUpdate: CentreItemUpdateMode.FORCE, snapToCentre: SnapToCentreMode.YES);
            _lastScroll = _currentScroll;

            foreach (CarouselItem item in _carouselItems)
            {
                // Every view sits at the origin; horizontal placement comes only from
                // TranslationX, set in UpdateItemsForCurrentScroll.
                AbsoluteLayout.SetLayoutBounds(item.View,
                            new Rectangle(0, 0, _itemWidth, _itemHeight));
            }
        }

        /// <summary>
        /// The animate enum.
        /// </summary>
        private enum AnimateMode
        {
            /// <summary>
            /// The yes.
            /// </summary>
            YES,
            /// <summary>
            /// The no.
            /// </summary>
            NO
        }

        /// <summary>
        /// The centre item update mode enum.
        /// </summary>
        private enum CentreItemUpdateMode
        {
            /// <summary>
            /// The force.
            /// </summary>
            FORCE,
            /// <summary>
            /// The default.
            /// </summary>
            DEFAULT
        }

        /// <summary>
        /// The snap to centre mode enum.
        /// </summary>
        private enum SnapToCentreMode
        {
            /// <summary>
            /// The yes snap to centre.
            /// </summary>
            YES,

            /// <summary>
            /// The no snap to centre.
            /// </summary>
            NO
        }

        private void UpdateItemsForCurrentScroll(AnimateMode animate = AnimateMode.NO, CentreItemUpdateMode centreItemUpdate = CentreItemUpdateMode.DEFAULT, SnapToCentreMode snapToCentre = SnapToCentreMode.NO)
        {
            bool centreItemChanged = centreItemUpdate == CentreItemUpdateMode.FORCE;
            // Rounds scroll / itemWidth to the nearest item. With width 100, a scroll of 149 gives
            // floor(199 / 100) = 1, and 150 gives 2.
            int newCentreItem = (int)Math.Floor((_currentScroll + _itemWidth / 2.0) / _itemWidth);
            if (newCentreItem != _centreItemIndex)
            {
                _centreItemIndex = newCentreItem;
                centreItemChanged = true;
            }

            if (snapToCentre == SnapToCentreMode.YES)
            {
                // Snapping sets the scroll to an exact multiple of the item width, so the centre
                // item sits at distance 0.
                _currentScroll = _centreItemIndex * _itemWidth;
            }

            foreach (var item in _carouselItems)
            {
                // The item's distance from the centre, in item widths.
                var xRel = (((double)item.Index * _itemWidth) - _currentScroll) / _itemWidth;
                // scale = 2 * (1 - 2 * atan(|xRel| + 1) / π). At xRel 0, atan(1) = π/4, so the
                // scale is 1; at xRel 1, atan(2) ≈ 1.107, so the scale is about 0.59. It falls
                // toward 0 as the distance grows.
                var scale = (float)(2.0 * ((2.0 * -Math.Atan(Math.Abs(xRel) + 1.0) / Math.PI) + 1.0));
                // The offset grows as the scale shrinks, up to 2.2 item widths; at xRel 1 with
                // width 100 it is about 90. The sign of xRel puts the item left or right of
                // centre.
                var scaleWidthDiff = (float)_itemWidth * (1f - scale) * 2.2f;
                var xOffset = Math.Sign(xRel) * scaleWidthDiff;

                // Subtracting half a width centres the item on _carouselXCentre plus its offset.
                item.XPos = _carouselXCentre + xOffset - _itemWidth / 2.0;
                item.Scale = scale;

                if (centreItemChanged)
                {
                    item.View.IsCentreItem = item.Index == _centreItemIndex;

                    // Items are raised in index order up to the centre, so the centre item ends on
                    // top of the earlier ones. Later items are each lowered to the bottom in turn,
                    // so the farthest right item ends lowest.
                    if (item.Index <= _centreItemIndex)
                        _itemsAbsLayout.RaiseChild(item.View);
                    else
                        _itemsAbsLayout.LowerChild(item.View);
                }

                if (animate == AnimateMode.YES)
                {
                    // The 500 ms animations are started but not awaited.
                    item.View.TranslateTo(item.XPos, 0, 500, Easing.CubicOut);
                    item.View.ScaleTo(item.Scale, 500, Easing.CubicOut);
                }
                else
                {
                    item.View.TranslationX = item.XPos;
                    item.View.Scale = item.Scale;
                }
            }

            // Publishes the centred item's binding context only when that index exists.
            if (_carouselItems.Count > 0 && _centreItemIndex < _carouselItems.Count)
            {
                CentreItem = _carouselItems.ElementAt(_centreItemIndex).View.BindingContext;
            }
        }

        protected virtual void SetItems()
        {
            _itemsAbsLayout.Children.Clear();
            _carouselItems.Clear();

            // Clearing these runs their change callbacks, which raise the events and commands with
            // null.
            SelectedItem = null;
            CentreItem = null;

            if (ItemsSource == null)
                return;

            int index = 0;
            foreach (var item in ItemsSource)
            {
                var view = GetItemView(item);
                var carouselItem = new CarouselItem { View = view, XPos = 0, Scale = 1, Index = index++ };

                _carouselItems.Add(carouselItem);
            }

            foreach (CarouselItem item in _carouselItems)
            {
                _itemsAbsLayout.Children.Add(item.View);
            }

            // Does nothing if the layout has no size yet; its SizeChanged lays the items out
            // later.
            LayoutItems();
        }

        protected virtual CarouselItemView GetItemView(object item)
        {
            // ItemTemplate must be set before ItemsSource is assigned, and it must produce a
            // CarouselItemView or an ArgumentException is thrown.
            var view = ItemTemplate.CreateContent() as CarouselItemView;
            if (view is null)
                throw new ArgumentException($"ItemTemplate {ItemTemplate?.GetType()?.FullName}" +
                    "did not create a View of type CarouselItemView");

            view.BindingContext = item;

            // The view is the command parameter, so the shared command can read the tapped item's
            // BindingContext.
            var singleTap = new TapGestureRecognizer { Command = _innerSelectedCommand, CommandParameter = view };
            AddGesture(view, singleTap);

            return view;
        }

        /// <summary>
        /// Adds the same recognizer to the view and, recursively, to the children of any
        /// Layout&lt;View&gt;, so taps on inner children still select the item.
        /// </summary>
        private void AddGesture(View view, GestureRecognizer gesture)
        {
            view.GestureRecognizers.Add(gesture);

            if (!(view is Layout<View> layout))
                return;

            foreach (var child in layout.Children)
                AddGesture(child, gesture);
        }

        private static void OnSelectedItemChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is FormsCarousel carousel))
                return;

            // Compares references; the callback returns early only when the same non-null object
            // is set again.
            if (newValue == oldValue && newValue != null)
                return;

            carousel.SelectedItemChanged?.Invoke(carousel, EventArgs.Empty);

            if (carousel.SelectedCommand?.CanExecute(newValue) ?? false)
                carousel.SelectedCommand?.Execute(newValue);
        }


        private static void OnCentreItemChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is FormsCarousel carousel))
                return;

            // Same rule as for SelectedItem: only a repeated non-null value is ignored.
            if (newValue == oldValue && newValue != null)
                return;

            carousel.CentreItemChanged?.Invoke(carousel, EventArgs.Empty);

            if (carousel.CentreItemChangedCommand?.CanExecute(newValue) ?? false)
                carousel.CentreItemChangedCommand?.Execute(newValue);
        }

        // search up the visual tree from our parent to find the FormsPullToRefresh if present
        private void FindPullToRefreshContentView()
        {
            Element parent = Parent;

            // Look for a pull to refresh container while we have a parent to check
            while (parent != null)
            {
                // if the current parent is a pull to refresh container, use it
                if (parent is FormsPullToRefresh refreshContainer)
                {
                    _refreshView = refreshContainer;
                    break;
                }
                else
                {
                    // not found it yet, get the next parent up, and keep looking
                    parent = parent.Parent;
                }
            }

            // Ends as null when the walk finds no container, so a refresh view from an earlier
            // gesture is not kept.
            _refreshView = parent as FormsPullToRefresh;
        }



        /// <summary>
        /// State for one item: its view, its position in the list, and the translation and scale
        /// last computed for it.
        /// </summary>
        private class CarouselItem
        {
            public CarouselItemView View { get; set; }

            public double XPos { get; set; }

            public int Index { get; set; }

            public double Scale { get; set; } = 1;
        }
    }

}
