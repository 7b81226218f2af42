using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace PhoneCleanView.VirutalPanel
{
    /// <summary>
    /// Wrap panel for item lists of equal-sized items (photo and video thumbnails) that only
    /// realizes the items in view. Children holds just the realized containers, which the detail
    /// controls read to load thumbnails for what is visible.
    /// </summary>
    public class VirtualWrapPanel : VirtualizingPanel, IScrollInfo, IChildInfo
    {
        public static readonly DependencyProperty ItemWidthProperty =
            DependencyProperty.Register("ItemWidth", typeof(double), typeof(VirtualWrapPanel),
            new FrameworkPropertyMetadata(120.0, FrameworkPropertyMetadataOptions.AffectsMeasure));

        public double ItemWidth
        {
            get { return (double)GetValue(ItemWidthProperty); }
            set { SetValue(ItemWidthProperty, value); }
        }

        public static readonly DependencyProperty ItemHeightProperty =
            DependencyProperty.Register("ItemHeight", typeof(double), typeof(VirtualWrapPanel),
            new FrameworkPropertyMetadata(120.0, FrameworkPropertyMetadataOptions.AffectsMeasure));

        public double ItemHeight
        {
            get { return (double)GetValue(ItemHeightProperty); }
            set { SetValue(ItemHeightProperty, value); }
        }

        private TranslateTransform _trans = new TranslateTransform();
        private Size _extent = new Size(0, 0);
        private Size _viewport = new Size(0, 0);
        private Point _offset;

        public VirtualWrapPanel()
        {
            // Children are arranged at unscrolled positions; scrolling moves the whole panel
            // through this transform.
            this.RenderTransform = _trans;
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            // Viewport and items per row must be current before the visible range is computed from
            // them.
            UpdateScrollInfo(availableSize);

            int firstIndex, lastIndex;
            GetVisibleRange(out firstIndex, out lastIndex);

            UIElementCollection children = this.InternalChildren;
            IItemContainerGenerator generator = this.ItemContainerGenerator;
            if (generator == null)
            {
                return availableSize;
            }
            GeneratorPosition startPos = generator.GeneratorPositionFromIndex(firstIndex);
            // Offset 0 means the position is a realized child, so insertion starts there;
            // otherwise the first item goes after that child.
            int childIndex = (startPos.Offset == 0) ? startPos.Index : startPos.Index + 1;
            using (generator.StartAt(startPos, GeneratorDirection.Forward, true))
            {
                for (int itemIndex = firstIndex; itemIndex <= lastIndex; ++itemIndex, ++childIndex)
                {
                    bool newlyRealized;
                    UIElement child = generator.GenerateNext(out newlyRealized) as UIElement;
                    if (child == null)
                    {
                        break;
                    }
                    if (newlyRealized)
                    {
                        if (childIndex >= children.Count)
                        {
                            base.AddInternalChild(child);
                        }
                        else
                        {
                            base.InsertInternalChild(childIndex, child);
                        }
                        // Only new containers are inserted and prepared; reused ones are already
                        // in Children.
                        generator.PrepareItemContainer(child);
                    }
                    child.Measure(new Size(ItemWidth, ItemHeight));
                }
            }
            // Runs after generation so containers that left the visible range are released.
            CleanUpItems(firstIndex, lastIndex);

            // With unbounded space, the panel asks for its full extent.
            double width = double.IsInfinity(availableSize.Width) ? _extent.Width : availableSize.Width;
            double height = double.IsInfinity(availableSize.Height) ? _extent.Height : availableSize.Height;
            return new Size(width, height);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            IItemContainerGenerator generator = this.ItemContainerGenerator;
            UpdateScrollInfo(finalSize);
            for (int i = 0; i < this.Children.Count; i++)
            {
                UIElement child = this.Children[i];
                // Children holds only realized containers, so the slot is found from the item
                // index, not the child index.
                int itemIndex = generator.IndexFromGeneratorPosition(new GeneratorPosition(i, 0));
                child.Arrange(GetChildRect(itemIndex));
            }
            return finalSize;
        }

        /// <summary>
        /// The layout slot of the item at itemIndex, in panel coordinates before scrolling.
        /// </summary>
        public Rect GetChildRect(int itemIndex)
        {
            int perRow = GetItemsPerRow();
            // Example: viewport 500, ItemWidth 120 gives 4 per row; item 9 is row 2, column 1, at
            // (120, 240).
            int row = itemIndex / perRow;
            int column = itemIndex % perRow;
            return new Rect(column * ItemWidth, row * ItemHeight, ItemWidth, ItemHeight);
        }

        private int GetItemsPerRow()
        {
            double width = _viewport.Width;
            // An unbounded or zero width falls back to a single column.
            if (double.IsInfinity(width) || width <= 0 || ItemWidth <= 0)
            {
                return 1;
            }
            return Math.Max(1, (int)Math.Floor(width / ItemWidth));
        }

        private int GetItemCount()
        {
            ItemsControl owner = ItemsControl.GetItemsOwner(this);
            return owner == null ? 0 : owner.Items.Count;
        }

        private void GetVisibleRange(out int firstIndex, out int lastIndex)
        {
            int perRow = GetItemsPerRow();
            int count = GetItemCount();
            double viewHeight = double.IsInfinity(_viewport.Height) ? _extent.Height : _viewport.Height;
            // Example: offset 250, ItemHeight 120, view 400, 4 per row: first = 2*4 = 8, last =
            // ceil(650/120)*4 - 1 = 23, then clamped to count - 1.
            firstIndex = (int)Math.Floor(_offset.Y / ItemHeight) * perRow;
            lastIndex = (int)Math.Ceiling((_offset.Y + viewHeight) / ItemHeight) * perRow - 1;
            if (lastIndex >= count)
            {
                lastIndex = count - 1;
            }
            // With no items last is -1 and first becomes 0, so nothing is generated and
            // CleanUpItems removes every child.
            if (firstIndex > lastIndex)
            {
                firstIndex = Math.Max(0, lastIndex);
            }
        }

        private void CleanUpItems(int minDesiredGenerated, int maxDesiredGenerated)
        {
            UIElementCollection children = this.InternalChildren;
            IItemContainerGenerator generator = this.ItemContainerGenerator;
            // Walking backward keeps the indexes of children not yet visited valid as others are
            // removed.
            for (int i = children.Count - 1; i >= 0; i--)
            {
                GeneratorPosition childGeneratorPos = new GeneratorPosition(i, 0);
                int itemIndex = generator.IndexFromGeneratorPosition(childGeneratorPos);
                if (itemIndex < minDesiredGenerated || itemIndex > maxDesiredGenerated)
                {
                    generator.Remove(childGeneratorPos, 1);
                    RemoveInternalChildRange(i, 1);
                }
            }
        }

        protected override void OnItemsChanged(object sender, ItemsChangedEventArgs args)
        {
            switch (args.Action)
            {
                case NotifyCollectionChangedAction.Remove:
                case NotifyCollectionChangedAction.Replace:
                case NotifyCollectionChangedAction.Move:
                    // Position.Index here is a child index, so this drops the realized containers
                    // of the affected items.
                    RemoveInternalChildRange(args.Position.Index, args.ItemUICount);
                    break;
            }
        }

        private void UpdateScrollInfo(Size availableSize)
        {
            _viewport = availableSize;
            int perRow = GetItemsPerRow();
            // Rounds rows up: 10 items at 4 per row make 3 rows.
            int rows = (GetItemCount() + perRow - 1) / perRow;
            Size extent = new Size(perRow * ItemWidth, rows * ItemHeight);
            if (extent != _extent)
            {
                _extent = extent;
            }
            if (ScrollOwner != null)
            {
                ScrollOwner.InvalidateScrollInfo();
            }
        }

        #region IScrollInfo

        public ScrollViewer ScrollOwner { get; set; }

        public bool CanHorizontallyScroll { get; set; }

        public bool CanVerticallyScroll { get; set; }

        public double HorizontalOffset { get { return _offset.X; } }

        public double VerticalOffset { get { return _offset.Y; } }

        public double ExtentHeight { get { return _extent.Height; } }

        public double ExtentWidth { get { return _extent.Width; } }

        public double ViewportHeight { get { return _viewport.Height; } }

        public double ViewportWidth { get { return _viewport.Width; } }

        public void LineUp() { SetVerticalOffset(this.VerticalOffset - 10); }

        public void LineDown() { SetVerticalOffset(this.VerticalOffset + 10); }

        public void PageUp() { SetVerticalOffset(this.VerticalOffset - _viewport.Height); }

        public void PageDown() { SetVerticalOffset(this.VerticalOffset + _viewport.Height); }

        public void MouseWheelUp() { SetVerticalOffset(this.VerticalOffset - ItemHeight / 2); }

        public void MouseWheelDown() { SetVerticalOffset(this.VerticalOffset + ItemHeight / 2); }

        public void LineLeft() { }

        public void LineRight() { }

        public void PageLeft() { }

        public void PageRight() { }

        public void MouseWheelLeft() { }

        public void MouseWheelRight() { }

        public void SetHorizontalOffset(double offset) { }

        public Rect MakeVisible(Visual visual, Rect rectangle)
        {
            return rectangle;
        }

        public void SetVerticalOffset(double offset)
        {
            // When everything fits, the offset is pinned to 0; otherwise it stops at extent minus
            // viewport, e.g. 1200 - 400 = 800.
            if (offset < 0 || _viewport.Height >= _extent.Height)
            {
                offset = 0;
            }
            else if (offset + _viewport.Height >= _extent.Height)
            {
                offset = _extent.Height - _viewport.Height;
            }
            _offset.Y = offset;
            if (ScrollOwner != null)
            {
                ScrollOwner.InvalidateScrollInfo();
            }
            _trans.Y = -offset;
            // A new offset changes the visible range, so measure must run again to realize and
            // clean up containers.
            InvalidateMeasure();
        }

        #endregion
    }
}
