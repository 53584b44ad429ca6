/*
 * Shows a set of mods either as a sortable WinForms ListView (large icons or a detail table) or as
 * a HasseView diagram in which links come from a pluggable mod comparison. Every mod is tracked by
 * one Item that ties its metadata to its list row and its diagram node. Add, remove and enable
 * calls change the list, the diagram and that Item list together. Selection is kept in step
 * between the two views under a re-entrancy flag, and SelectionChanged reports any change to
 * callers.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Nemerle.Builtins;
using Nemerle.Core;

namespace Stalker_Mod_Manager {
    /// <summary>
    /// Both child views fill the control, and the ModViewType setter decides which one is visible.
    /// </summary>
    internal class ModListView : UserControl {
        private static readonly Color _enabledForeColor = SystemColors.ControlText;
        private static readonly Color _disabledForeColor = SystemColors.GrayText;
        private readonly HasseView _hasseView;
        private readonly ListView _listView;
        private readonly ListViewHeader<ModMetadata> _modListViewHeader;
        private ImageList _largeImageList;
        private ImageList _smallImageList;
        private ModViewType _viewType;
        /// <summary>
        /// Each mod has exactly one Item here, and it is the only link from a list row or diagram
        /// node back to its ModMetadata; AddMod puts new items at the front.
        /// </summary>
        private list<Item> _items;
        /// <summary>
        /// Comparer handed to each HasseItem as it is created, so changing it later does not affect
        /// nodes that already exist.
        /// </summary>
        private Function<ModMetadata, ModMetadata, int> _CompareMods;
        private FunctionVoid<ModMetadata, ModMetadata> _DisplayConflict;
        /// <summary>
        /// Set while one view's selection is copied to the other, so that the echoed event from the
        /// second view does not copy it back again.
        /// </summary>
        private bool _isSynchronizingSelection;
        private EventHandler _SelectionChanged;

        /// <summary>
        /// The diagram is laid out before the base control so that it has its new arrangement when
        /// the control lays itself out.
        /// </summary>
        public new virtual void PerformLayout() {
            _hasseView.PerformLayout();
            base.PerformLayout();
        }
        
        /// <summary>
        /// The large and small image lists get the mod's image at the same time, so one index is
        /// valid in both. The constructor puts the default image at index 0, so the first mod with
        /// its own image gets index 1, and any mod without an image uses 0.
        /// </summary>
        public void AddMod(ModMetadata mod) {
            int imageIndex;
            if(mod.Image is option<Bitmap>.Some image) {
                _largeImageList.Images.Add(image.val.ResizeProportional(
                    _largeImageList.ImageSize.Width,
                    _largeImageList.ImageSize.Height));
                imageIndex = _largeImageList.Images.Count - 1;
                _smallImageList.Images.Add(image.val.ResizeProportional(
                    _smallImageList.ImageSize.Width,
                    _smallImageList.ImageSize.Height));
            } else {
                imageIndex = 0;
            }

            // The sub-items must stay in the same order as the header columns built in the
            // constructor, because EnableMod and DisableMod write the status text at sub-item
            // index 3.
            ListViewItem listViewItem = new ListViewItem(new string[] { 
                    mod.Name,
                    mod.Version,
                    mod.Author,
                    mod.IsActive ? Localizer.Strings[42] : Localizer.Strings[43]}, 
                imageIndex) {
                    ForeColor = mod.IsActive ? _enabledForeColor : _disabledForeColor,
                    Selected = false,
                    Tag = mod
                };

            HasseItem hasseItem = new HasseItem(mod, imageIndex, _CompareMods);
            _items = new list<Item>.Cons(new Item(mod, listViewItem, hasseItem), _items);
            _listView.Items.Add(listViewItem);
            // Sorting again after every add keeps the list in the order set by the column header.
            _listView.Sort();
            SizeListViewColumns();
            _hasseView.AddItem(hasseItem);
        }

        /// <summary>
        /// Each of the three structures is searched on its own with == against the mod, and only
        /// the first match is removed from each. A mod that is not present leaves everything
        /// unchanged.
        /// </summary>
        public void RemoveMod(ModMetadata mod) {
            foreach(object obj in _listView.Items) {
                if(obj is ListViewItem listViewItem && (ModMetadata)listViewItem.Tag == mod) {
                    _listView.Items.Remove(listViewItem);
                    break;
                }
            }

            foreach(HasseView.Item viewItem in _hasseView.Items) {
                if(viewItem is HasseItem item) {
                    if(item.Mod == mod) {
                        _hasseView.RemoveItem(item);
                        break;
                    }
                }
            }

            // Walks the Nemerle list by hand until the matching Item is found, then rebuilds
            // _items without it.
            for(var list = _items; list is list<Item>.Cons; ) {
                var xs = ((list<Item>.Cons)list).tl;
                var it = ((list<Item>.Cons)list).hd;
                if(it.Mod == mod) {
                    _items = _items.Remove(it);
                    break;
                }

                list = xs;
            }
        }

        public void ReplaceMod(ModMetadata oldMod, ModMetadata newMod) {
            // The selection has to be read before RemoveMod, because afterwards no Item points to
            // oldMod. Setting Selection again raises SelectionChanged.
            bool wasSelected = Selection is option<ModMetadata>.Some selected && selected.val == oldMod;
            RemoveMod(oldMod);
            AddMod(newMod);
            if(wasSelected)
                Selection = new option<ModMetadata>.Some(newMod);
        }

        public void RemoveAllMods() {
            _listView.Items.Clear();
            _hasseView.RemoveAllItems();
            // The shared empty-list value resets the Item list, so Mods yields nothing until the
            // next AddMod.
            _items = list<Item>.Nil._N_constant_object;
        }

        /// <summary>
        /// Does nothing if the mod is not tracked. Only the list row changes: the diagram node is
        /// not rebuilt, and IsLessThan reads IsActive on each call.
        /// </summary>
        public void EnableMod(ModMetadata mod) {
            if(_items.Find(new ItemMatch(item => item.Mod == mod)) is option<Item>.Some found) {
                var enabledItem = found.val;
                enabledItem.ListViewItem.SubItems[3].Text = Localizer.Strings[42];
                enabledItem.ListViewItem.ForeColor = _enabledForeColor;
            }
        }
		
        public void DisableMod(ModMetadata mod) {
            if(_items.Find(new ItemMatch(item => item.Mod == mod)) is option<Item>.Some found) {
                var disabledItem = found.val;
                disabledItem.ListViewItem.SubItems[3].Text = Localizer.Strings[43];
                disabledItem.ListViewItem.ForeColor = _disabledForeColor;
            }
        }
        
        /// <summary>
        /// Adding and removing handlers is done under a lock on the control, so that subscribers on
        /// other threads do not lose updates to the delegate.
        /// </summary>
        public event EventHandler SelectionChanged {
            add {
                lock(this)
                    _SelectionChanged += value;
            }
            remove {
                lock(this)
                    _SelectionChanged -= value;
            }
        }

        public ModViewType ModViewType {
            get {
                return _viewType;
            }
            // Only the Details mode resizes the columns, because column widths matter only in the
            // table. Diagram mode hides the list and leaves its View setting as it was.
            set {
                _viewType = value;
                if(_viewType == ModViewType.Icons) {
                    _listView.View = View.LargeIcon;
                    _hasseView.Visible = false;
                    _listView.Visible = true;
                } else if(_viewType == ModViewType.Details) {
                    _listView.View = View.Details;
                    _hasseView.Visible = false;
                    _listView.Visible = true;                    
                    SizeListViewColumns();
                } else if(_viewType == ModViewType.Diagram) {
                    _listView.Visible = false;
                    _hasseView.Visible = true;
                }
            }
        }
        
        public option<ModMetadata> Selection {
            get {
                // The getter reads only the diagram's selection and relies on the two views being
                // kept in step. A diagram node with no matching Item gives None.
                if(_hasseView.Selection is option<HasseView.Item>.Some selected) {
                    var hasseViewItem = selected.val;
                    if(_items.Find(new ItemMatch(item => item.HasseViewItem == hasseViewItem)) is option<Item>.Some found)
                        return new option<ModMetadata>.Some(found.val.Mod);
                }

                return option<ModMetadata>.None._N_constant_object;
            }
            // Both views are set directly. The ListView's own ItemSelectionChanged still fires and
            // runs its handler, and SelectionChanged is then raised once more here, even when
            // nothing changed.
            set {
                if(value is option<ModMetadata>.Some selected) {
                    var mod = selected.val;
                    var found = _items.Find(new ItemMatch(item => item.Mod == mod));
                    SetListViewSelection(found);
                    SetHasseViewSelection(found);
                } else {
                    SetListViewSelection(option<Item>.None._N_constant_object);
                    SetHasseViewSelection(option<Item>.None._N_constant_object);
                }

                _SelectionChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        
        public ImageList LargeImageList {
            get {
                return _largeImageList;
            }
            // The large list is shared by the list view and the diagram, so both are pointed at
            // the new instance. The small list is used only by the list view.
            set {
                _largeImageList = value;
                _listView.LargeImageList = _largeImageList;
                _hasseView.ImageList = _largeImageList;
            }
        }
        
        public ImageList SmallImageList {
            get {
                return _smallImageList;
            }
            set {
                _smallImageList = value;
                _listView.SmallImageList = _smallImageList;
            }
        }
        
        public Function<ModMetadata, ModMetadata, int> CompareMods {
            get {
                return _CompareMods;
            }
            set {
                _CompareMods = value;
            }
        }
        
        public FunctionVoid<ModMetadata, ModMetadata> DisplayConflict {
            get {
                return _DisplayConflict;
            }
            set {
                _DisplayConflict = value;
            }
        }
        
        /// <summary>
        /// Mods are yielded newest first, because AddMod adds each new Item to the front of the
        /// list.
        /// </summary>
        public IEnumerable<ModMetadata> Mods {
            get {
                foreach(var item in _items)
                    yield return item.Mod;
            }
        }
        
        public ModListView() {
            {
                // Large icons are 64 by 64 and small ones 32 by 32. AddMod scales each mod image
                // proportionally to these sizes.
                _largeImageList = new ImageList {
                    ColorDepth = ColorDepth.Depth32Bit,
                    ImageSize = new Size(64, 64)
                };
                _smallImageList = new ImageList {
                    ColorDepth = ColorDepth.Depth32Bit,
                    ImageSize = new Size(32, 32)
                };
                // Adding the default image first, under the same key in both lists, gives it index
                // 0. AddMod uses that index for any mod without an image.
                LargeImageList.Images.Add("84EECE8936ABE55C2E446C97DEFB4DCA", Images.DefaultModImage);
                _smallImageList.Images.Add("84EECE8936ABE55C2E446C97DEFB4DCA", Images.DefaultModImage);
            }
            
            {               
                // The defaults make any two mods compare equal and ignore link clicks. Until
                // CompareMods is set, IsLessThan is never true, so the diagram has no links
                // between nodes.
                CompareMods = new EqualOrder();
                DisplayConflict = new IgnoreConflict();
                _items = list<Item>.Nil._N_constant_object;
            }
            
            {
                _listView = new ListView {
                    Dock = DockStyle.Fill,
                    FullRowSelect = true,
                    GridLines = true,
                    MultiSelect = false,
                    Sorting = SortOrder.Ascending,
                    View = View.LargeIcon,
                    LabelWrap = true,
                    Visible = false,
                    LargeImageList = _largeImageList,
                    SmallImageList = _smallImageList,
                    Location = new Point(0, 0)
                };
                _listView.ItemSelectionChanged += _listView_ItemSelectionChanged;
                // The columns follow the sub-items that AddMod fills, in the same order.
                _modListViewHeader = new ListViewHeader<ModMetadata>(_listView, new[] {
                    new Nemerle.Builtins.Tuple<string, Function<ModMetadata, IComparable>>(Localizer.Strings[37], new ModKey(mod => mod.Name)),
                    new Nemerle.Builtins.Tuple<string, Function<ModMetadata, IComparable>>(Localizer.Strings[38], new ModKey(mod => mod.Version)),
                    new Nemerle.Builtins.Tuple<string, Function<ModMetadata, IComparable>>(Localizer.Strings[39], new ModKey(mod => mod.Author)),
                    new Nemerle.Builtins.Tuple<string, Function<ModMetadata, IComparable>>(Localizer.Strings[41], new ModKey(mod => mod.IsActive))
                });
                Controls.Add(_listView);
            }
            
            {
                // Initialised from the LargeImageList property, so diagram nodes use the same
                // image indices as the large-icon view.
                _hasseView = new HasseView {
                    Dock = DockStyle.Fill,
                    Layout = HasseView.DefaultLayout,
                    Location = new Point(0, 0),
                    ImageList = LargeImageList,
                    SelectionForeColor = SystemColors.HighlightText,
                    NodeForeColor = SystemColors.ControlText,
                    SelectionBackColor = SystemColors.Highlight,
                    NodeBackColor = SystemColors.Control
                };
                
                // The two ends of the clicked link are traced back through their Items to their
                // mods, and those mods are passed to DisplayConflict.
                _hasseView.Link += (sender, e) => {
                    DisplayConflict.apply_void(
                        Option.UnSome(_items.Find(new ItemMatch(item => item.HasseViewItem == e.Head))).Mod,
                        Option.UnSome(_items.Find(new ItemMatch(item => item.HasseViewItem == e.Tail))).Mod);
                };
                _hasseView.SelectionChanged += _hasseView_SelectionChanged;
                Controls.Add(_hasseView);
            }
        }

        /// <summary>
        /// In WinForms, a width of -1 sizes each column to fit its longest item text.
        /// </summary>
        private void SizeListViewColumns() {
            foreach(object obj in _listView.Columns) {
                if(obj is ColumnHeader column) {
                    column.Width = - 1;
                }
            }
        }

        /// <summary>
        /// Holds the mod together with its list row and its diagram node, so that a lookup from any
        /// one of them finds the other two by reference.
        /// </summary>
        private class Item {
            private readonly ModMetadata _mod;
            private readonly ListViewItem _listViewItem;
            private readonly HasseView.Item _hasseViewItem;
            public Item(ModMetadata mod, ListViewItem listViewItem, HasseView.Item hasseViewItem) {
                _mod = mod;
                _listViewItem = listViewItem;
                _hasseViewItem = hasseViewItem;
            }
            
            public ModMetadata Mod => _mod;
            
            public ListViewItem ListViewItem => _listViewItem;
            
            public HasseView.Item HasseViewItem => _hasseViewItem;
        }

        /// <summary>
        /// Serves as both the node shown and the partial order the diagram uses to place and link
        /// nodes.
        /// </summary>
        private class HasseItem : HasseView.IPoset < HasseView.Item >, HasseView.Item {
            private readonly Function<ModMetadata, ModMetadata, int> CompareMods;
            private readonly int _imageIndex;
            private readonly ModMetadata _mod;

            public HasseItem(ModMetadata mod, int imageIndex, Function<ModMetadata, ModMetadata, int> CompareMods) {
                _imageIndex = imageIndex;
                _mod = mod;
                this.CompareMods = CompareMods;
            }

            public int ImageIndex => _imageIndex;
            
            public ModMetadata Mod => _mod;

            public string Name => _mod.Name;
            
            /// <summary>
            /// A node ranks below another only when both mods are active and the comparer returns a
            /// negative number. For example, if either mod is inactive the result is false,
            /// whatever the comparer says.
            /// </summary>
            public bool IsLessThan(HasseView.Item item) {
                return item is ModListView.HasseItem other && _mod.IsActive && 
                    other._mod.IsActive && 
                    CompareMods.apply(_mod, other._mod) < 0;
            }
        }

        /// <summary>
        /// Wraps a C# lambda so that it can be passed to Nemerle's list Find, which takes a
        /// Function&lt;Item, bool&gt;.
        /// </summary>
        private sealed class ItemMatch : Function<Item, bool> {
            private readonly Func<Item, bool> _predicate;

            public ItemMatch(Func<Item, bool> predicate) {
                _predicate = predicate;
            }

            public override bool apply(Item item) {
                return _predicate(item);
            }
        }

        /// <summary>
        /// Wraps a key selector for ListViewHeader. Each key is returned as an IComparable so the
        /// column can sort by it.
        /// </summary>
        private sealed class ModKey : Function<ModMetadata, IComparable> {
            private readonly Func<ModMetadata, IComparable> _key;

            public ModKey(Func<ModMetadata, IComparable> key) {
                _key = key;
            }

            public override IComparable apply(ModMetadata mod) {
                return _key(mod);
            }
        }

        private sealed class EqualOrder : Function<ModMetadata, ModMetadata, int> {
            public override int apply(ModMetadata a, ModMetadata b) {
                return 0;
            }
        }

        private sealed class IgnoreConflict : FunctionVoid<ModMetadata, ModMetadata> {
            public override void apply_void(ModMetadata a, ModMetadata b) {
            }
        }

        private void SetHasseViewSelection(option<Item> item) {
            if(item is option<Item>.Some some)
                _hasseView.Selection = new option<HasseView.Item>.Some(some.val.HasseViewItem);
            else _hasseView.Selection = option<HasseView.Item>.None._N_constant_object;
        }

        /// <summary>
        /// Clearing first keeps at most one row selected. Focusing the row makes it the focused
        /// item in the ListView.
        /// </summary>
        private void SetListViewSelection(option<Item> item) {
            if(item is option<Item>.Some some) {
                _listView.SelectedItems.Clear();
                some.val.ListViewItem.Selected = true;
                some.val.ListViewItem.Focused = true;
            }
            else _listView.SelectedItems.Clear();
        }

        /// <summary>
        /// When the list selection changes, the first selected row is mapped to its diagram node,
        /// or the diagram is cleared when no row is selected. The guard stops the diagram's own
        /// event from pushing the selection back. SelectionChanged is raised whether or not the
        /// guard was set.
        /// </summary>
        private void _listView_ItemSelectionChanged(object sender, EventArgs e) {
            if(!_isSynchronizingSelection) {
                _isSynchronizingSelection = true;
                try {
                    if(_listView.SelectedItems.Count > 0) {
                        var listViewItem = _listView.SelectedItems[0];
                        SetHasseViewSelection(_items.Find(new ItemMatch(item => item.ListViewItem == listViewItem)));
                    } else {
                        SetHasseViewSelection(option<Item>.None._N_constant_object);
                    }
                } finally {
                    _isSynchronizingSelection = false;
                }
            }

            _SelectionChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Mirrors the list view handler: it maps the diagram node to its list row under the same
        /// guard, and it also raises SelectionChanged when it was called as the echo of a change
        /// made in the list.
        /// </summary>
        private void _hasseView_SelectionChanged(object sender, EventArgs e) {
            if(!_isSynchronizingSelection) {
                _isSynchronizingSelection = true;
                try {
					if(_hasseView.Selection is option<HasseView.Item>.Some selected) {
                        var hasseViewItem = selected.val;
                        SetListViewSelection(_items.Find(new ItemMatch(item => item.HasseViewItem == hasseViewItem)));
                    } else {
						SetListViewSelection(option<Item>.None._N_constant_object);
					}
                } finally {
                    _isSynchronizingSelection = false;
                }
            }

            _SelectionChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
