/*
 * Draws the items of a partial order and lets the user pick a node or a line between two nodes.
 * AddItem, RemoveItem and RemoveAllItems each run the layout: the Layout function maps items to
 * grid cells, OnLayout turns the cells into pixel rectangles kept in _nodes, and OnPaint and
 * OnMouseDown both read _nodes and the Links query. The order comes only from items that implement
 * IPoset, so an item without it is never the lesser of a pair. The selection is held as an option,
 * and a change of the selected item repaints the view and raises SelectionChanged.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Nemerle.Core;

namespace Stalker_Mod_Manager {
    /// <summary>
    /// Draws a partial order as a Hasse diagram: every item as its image and name, greater items
    /// above lesser ones, and a line for each pair a &lt; b with nothing between them. Clicking a
    /// node selects it, clicking a line raises Link, clicking empty space clears the selection.
    /// </summary>
    internal class HasseView : ScrollableControl {
        /// <summary>
        /// What the view needs of each node: the index of its image in ImageList and the name drawn
        /// under it.
        /// </summary>
        public interface Item {
            int ImageIndex { get; }
            string Name { get; }
        }

        /// <summary>
        /// Items that implement this are the source of the order; IsLess asks only the lesser side
        /// whether it is below the other item.
        /// </summary>
        public interface IPoset<T> {
            bool IsLessThan(T item);
        }

        public sealed class LinkEventArgs : EventArgs {
            public LinkEventArgs(Item head, Item tail) {
                Head = head;
                Tail = tail;
            }

            /// <summary>The greater end of the line.</summary>
            public Item Head { get; }

            /// <summary>The lesser end of the line.</summary>
            public Item Tail { get; }
        }

        /// <summary>
        /// Places each item in a grid cell: its column within its level, and its level, the length
        /// of its longest chain of lesser items.
        /// </summary>
        public static readonly Func<IList<Item>, Dictionary<Item, Point>> DefaultLayout = items => {
            var levels = new Dictionary<Item, int>();
            // Level keeps each item's level in levels, so an item reached along several chains is
            // computed once; an item with no lesser items gets 0 through DefaultIfEmpty. Example:
            // with a < b < c, Level(c) asks Level(b), which asks Level(a) = 0, so b is 1 and c is
            // 2.
            int Level(Item b) {
                if(!levels.TryGetValue(b, out var level)) {
                    level = items.Where(a => IsLess(a, b)).Select(a => Level(a) + 1).DefaultIfEmpty(0).Max();
                    levels[b] = level;
                }
                return level;
            }
            var cells = new Dictionary<Item, Point>();
            var columns = new Dictionary<int, int>();
            foreach(var item in items) {
                int level = Level(item);
                // TryGetValue leaves column at 0 the first time a level is seen, so items fill
                // each level from the left in list order.
                columns.TryGetValue(level, out var column);
                cells[item] = new Point(column, level);
                columns[level] = column + 1;
            }
            return cells;
        };

        /// <summary>
        /// Gap in pixels around and between cells, and also the margin around the scrollable area.
        /// </summary>
        private const int _spacing = 24;
        private readonly List<Item> _items = new List<Item>();
        /// <summary>
        /// Pixel bounds of each node from the last layout, read by painting, hit testing, TopOf and
        /// BottomOf.
        /// </summary>
        private Dictionary<Item, Rectangle> _nodes = new Dictionary<Item, Rectangle>();
        private option<Item> _selection = option<Item>.None._N_constant_object;

        public HasseView() {
            AutoScroll = true;
            DoubleBuffered = true;
            ResizeRedraw = true;
        }

        public event EventHandler SelectionChanged;

        public event EventHandler<LinkEventArgs> Link;

        /// <summary>
        /// new hides the Control.Layout event with this property. The function is called on each
        /// layout with the item list and must give a cell to every item that ends a link, since
        /// TopOf and BottomOf index _nodes by item.
        /// </summary>
        public new Func<IList<Item>, Dictionary<Item, Point>> Layout { get; set; } = DefaultLayout;

        public ImageList ImageList { get; set; }

        public Color NodeBackColor { get; set; }

        public Color NodeForeColor { get; set; }

        public Color SelectionBackColor { get; set; }

        public Color SelectionForeColor { get; set; }

        public IEnumerable<Item> Items => _items;

        public option<Item> Selection {
            get { return _selection; }
            // Compares the selected item before and after rather than the option objects, so
            // setting the same item again neither repaints nor raises SelectionChanged.
            set {
                var old = Selected;
                _selection = value;
                if(old != Selected) {
                    Invalidate();
                    SelectionChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// The lines of the diagram: each pair lesser &lt; greater with no item between them.
        /// </summary>
        internal IEnumerable<(Item Lesser, Item Greater)> Links =>
            from a in _items
            from b in _items
            where IsLess(a, b) && !_items.Any(c => IsLess(a, c) && IsLess(c, b))
            select (a, b);

        /// <summary>
        /// Unwraps the option into an item or null, so nodes can be compared with it by reference.
        /// </summary>
        private Item Selected => _selection is option<Item>.Some selected ? selected.val : null;

        public void AddItem(Item item) {
            _items.Add(item);
            PerformLayout();
        }

        public void RemoveItem(Item item) {
            _items.Remove(item);
            // The selection is cleared through the Selection setter only when the removed item was
            // the selected one, which raises SelectionChanged.
            if(Selected == item)
                Selection = option<Item>.None._N_constant_object;
            PerformLayout();
        }

        public void RemoveAllItems() {
            _items.Clear();
            Selection = option<Item>.None._N_constant_object;
            PerformLayout();
        }

        /// <summary>
        /// a must implement IPoset; otherwise the answer is false whatever b is.
        /// </summary>
        private static bool IsLess(Item a, Item b) {
            return a is IPoset<Item> poset && poset.IsLessThan(b);
        }

        private Size CellSize {
            get {
                // Without an image list, cells are sized as if for 64 by 64 images.
                var image = ImageList?.ImageSize ?? new Size(64, 64);
                // Width is at least 96 pixels so names have room; height holds the image, one line
                // of text and 8 pixels of padding.
                return new Size(Math.Max(image.Width, 96), image.Height + Font.Height + 8);
            }
        }

        protected override void OnLayout(LayoutEventArgs e) {
            var cells = Layout(_items);
            // top is the highest level, and rows are flipped with top - Y so the highest level is
            // drawn first. Example: levels 0 to 2 with a cell height of 100 put level 2 at y 24
            // and level 0 at y 24 + 2 * 124 = 272.
            int top = cells.Values.Select(p => p.Y).DefaultIfEmpty(0).Max();
            var size = CellSize;
            _nodes = cells.ToDictionary(
                pair => pair.Key,
                pair => new Rectangle(
                    _spacing + pair.Value.X * (size.Width + _spacing),
                    _spacing + (top - pair.Value.Y) * (size.Height + _spacing),
                    size.Width, size.Height));
            // The scrollable area reaches the farthest node edge plus one spacing; with no nodes
            // it is empty, since Max on an empty sequence throws.
            AutoScrollMinSize = _nodes.Count == 0 ? Size.Empty : new Size(
                _nodes.Values.Max(r => r.Right) + _spacing, _nodes.Values.Max(r => r.Bottom) + _spacing);
            Invalidate();
            base.OnLayout(e);
        }

        protected override void OnPaint(PaintEventArgs e) {
            base.OnPaint(e);
            // AutoScrollPosition is zero or negative when scrolled, so translating by it draws the
            // content in its own coordinates.
            e.Graphics.TranslateTransform(AutoScrollPosition.X, AutoScrollPosition.Y);
            using(var pen = new Pen(NodeForeColor)) {
                // Lines are drawn first so that node rectangles cover their ends; each runs from
                // the bottom centre of the greater node to the top centre of the lesser.
                foreach(var link in Links)
                    e.Graphics.DrawLine(pen, BottomOf(link.Greater), TopOf(link.Lesser));
            }
            foreach(var node in _nodes) {
                bool selected = Selected == node.Key;
                var bounds = node.Value;
                using(var brush = new SolidBrush(selected ? SelectionBackColor : NodeBackColor))
                    e.Graphics.FillRectangle(brush, bounds);
                // An image index past the end of the list draws no image.
                if(ImageList != null && node.Key.ImageIndex < ImageList.Images.Count)
                    e.Graphics.DrawImage(ImageList.Images[node.Key.ImageIndex],
                        bounds.X + (bounds.Width - ImageList.ImageSize.Width) / 2, bounds.Y + 4);
                // The name takes one text row 4 pixels above the bottom edge, centred and cut with
                // an ellipsis when too long.
                var text = new Rectangle(bounds.X, bounds.Bottom - Font.Height - 4, bounds.Width, Font.Height);
                TextRenderer.DrawText(e.Graphics, node.Key.Name, Font, text,
                    selected ? SelectionForeColor : NodeForeColor,
                    TextFormatFlags.HorizontalCenter | TextFormatFlags.EndEllipsis);
            }
        }

        protected override void OnMouseDown(MouseEventArgs e) {
            base.OnMouseDown(e);
            Focus();
            // Turns the click into content coordinates, the reverse of the transform used for
            // painting.
            var p = new Point(e.X - AutoScrollPosition.X, e.Y - AutoScrollPosition.Y);
            // When no node contains the point, FirstOrDefault yields a default pair whose Key is
            // null.
            var hit = _nodes.FirstOrDefault(node => node.Value.Contains(p)).Key;
            if(hit != null) {
                Selection = new option<Item>.Some(hit);
                return;
            }
            // Nodes take precedence over lines; a line counts as hit within 3 pixels, and only the
            // first such line raises Link.
            foreach(var link in Links) {
                if(Distance(p, BottomOf(link.Greater), TopOf(link.Lesser)) <= 3) {
                    Link?.Invoke(this, new LinkEventArgs(link.Greater, link.Lesser));
                    return;
                }
            }
            Selection = option<Item>.None._N_constant_object;
        }

        private Point TopOf(Item item) {
            var r = _nodes[item];
            return new Point(r.X + r.Width / 2, r.Top);
        }

        private Point BottomOf(Item item) {
            var r = _nodes[item];
            return new Point(r.X + r.Width / 2, r.Bottom);
        }

        /// <summary>
        /// Distance from p to the segment from a to b: t projects p onto the line and is clamped to
        /// 0..1, so points beyond an end measure to that end, and a segment of length zero measures
        /// to a. Example: a = (0,0), b = (10,0), p = (15,4) gives t = 1 and sqrt(25 + 16), about
        /// 6.4.
        /// </summary>
        private static double Distance(Point p, Point a, Point b) {
            double dx = b.X - a.X, dy = b.Y - a.Y;
            double t = dx == 0 && dy == 0 ? 0 : Math.Max(0, Math.Min(1, ((p.X - a.X) * dx + (p.Y - a.Y) * dy) / (dx * dx + dy * dy)));
            double x = a.X + t * dx - p.X, y = a.Y + t * dy - p.Y;
            return Math.Sqrt(x * x + y * y);
        }
    }
}
