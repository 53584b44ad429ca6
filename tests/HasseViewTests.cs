/*
 * Checks that HasseView links only items with nothing between them and that DefaultLayout puts
 * each item at the level of the longest chain below it, using divisibility on six integers.
 */
using System.Linq;
using Xunit;

namespace Stalker_Mod_Manager.Tests
{
  public class HasseViewTests
  {
    /// <summary>
    /// Ordered by divisibility: a is less than b when a divides b.
    /// </summary>
    private sealed class Number : HasseView.Item, HasseView.IPoset<HasseView.Item>
    {
      private readonly int _n;

      public Number(int n)
      {
        _n = n;
      }

      public int ImageIndex => 0;

      public string Name => _n.ToString();

      /// <summary>
      /// other._n != _n keeps a number from being less than itself.
      /// </summary>
      public bool IsLessThan(HasseView.Item item) => item is Number other && other._n != _n && other._n % _n == 0;
    }

    [Fact]
    public void Lines_AreTheTransitiveReduction_AndLevelsTheLongestChains()
    {
      var numbers = new[] { 1, 2, 3, 4, 12, 5 }.Select(n => new Number(n)).ToArray();
      using (var view = new HasseView())
      {
        foreach (var number in numbers)
        {
          view.AddItem(number);
        }

        var lines = view.Links.Select(link => link.Lesser.Name + "<" + link.Greater.Name).OrderBy(s => s);
        // 2<12 is implied through 4 and 1<4 through 2, so neither is drawn, while 3<12 stays
        // because no 6 sits between them.
        Assert.Equal(new[] { "1<2", "1<3", "1<5", "2<4", "3<12", "4<12" }, lines);

        var levels = HasseView.DefaultLayout(numbers).ToDictionary(cell => cell.Key.Name, cell => cell.Value.Y);
        // 12 gets level 3 from the chain 1, 2, 4, 12, and 5 gets level 1 from the chain 1, 5.
        Assert.Equal(new[] { 0, 1, 1, 2, 3, 1 }, numbers.Select(n => levels[n.Name]));
      }
    }
  }
}
