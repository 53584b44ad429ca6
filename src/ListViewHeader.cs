/*
 * Adds titled columns to a ListView and sorts its items by the clicked column, applying one key
 * function per column to each item's Tag. The constructor installs a single Sorter as the view's
 * item sorter. Each column click first updates that sorter's column and direction, then asks the
 * view to sort again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Stalker_Mod_Manager;

internal class ListViewHeader<T>
{
  public ListViewHeader
  (
    ListView                                          listView,
    Nemerle.Builtins.Tuple<string, Nemerle.Builtins.Function<T, IComparable>>[] columns)
  {
    var converters = new Nemerle.Builtins.Function<T, IComparable>[columns.Length];
    // Runs once per tuple: Field0 is the header text and Field1 the key function, stored at the
    // same index as its column so a clicked column index selects its converter.
    for (var i = 0;; ++i)
    {
      if (i == columns.Length)
      {
        break;
      }

      converters[i] = columns[i].Field1;

      var column = new ColumnHeader();
      column.Text = columns[i].Field0;
      _ = listView.Columns.Add(column);
    }

    _sorter = new Sorter(converters);

    // Every later ListView.Sort call goes through this one Sorter, so its column and direction
    // persist between clicks.
    listView.ListViewItemSorter = _sorter;

    listView.ColumnClick += OnColumnClick;
  }

  private void OnColumnClick(object sender, ColumnClickEventArgs args)
  {
    // The sorter state must change before Sort is called, or the view would be re-sorted with the
    // previous column and direction.
    _sorter.Click(args.Column);

    var view = (ListView)sender;
    view.Sort();
  }

  private readonly Sorter _sorter;

  private class Sorter : IComparer
  {
    public Sorter
    (
      Nemerle.Builtins.Function<T, IComparable>[] converters)
    {
      _converters = converters;
    }

    /// <summary>
    /// Clicking the current column flips the direction; clicking another column switches to it in
    /// ascending order. Because _index starts at 0 and _order at Ascending, a first click on column
    /// 0 sorts it descending.
    /// </summary>
    public void Click(int index)
    {
      if (index == _index)
      {
        _order = NextOrder(_order);
      }
      else
      {
        _index = index;
        _order = Order.Ascending;
      }
    }

    public int Compare(object o1, object o2)
    {
      // Every item's Tag must hold a T, or these casts throw during sorting.
      var item1 = (T)((ListViewItem)o1).Tag;
      var item2 = (T)((ListViewItem)o2).Tag;

      var converter = _converters[_index];

      // Descending swaps the operands rather than negating the comparison result.
      return _order switch
      {
        Order.Ascending => converter.apply(item1).CompareTo(
          converter.apply(item2)),
        Order.Descending => converter.apply(item2).CompareTo(converter.apply(
          item1)),
        _ => throw new Nemerle.Core.MatchFailureException()
      };
    }

    private static Order NextOrder
    (
      Order order)
    {
      return order switch
      {
        Order.Ascending => Order.Descending,
        Order.Descending => Order.Ascending,
        _ => throw new Nemerle.Core.MatchFailureException()
      };
    }

    private          int _index;
    private readonly Nemerle.Builtins.Function<T, IComparable>[] _converters;

    private Order _order = Order.Ascending;
  }
}

internal enum Order
{
  Ascending,
  Descending
}
