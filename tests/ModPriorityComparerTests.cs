/*
 * Tests ModPriorityComparer, where mods are ranked only by explicit greater-than edges and ranks
 * follow chains of edges. It covers comparison, a text save and load, and Update pruning mods that
 * are gone.
 */
using System.IO;
using Xunit;

namespace Stalker_Mod_Manager.Tests
{
  public class ModPriorityComparerTests
  {
    /// <summary>
    /// Builds a greater than b greater than c over four mods; d has no edges.
    /// </summary>
    private static ModPriorityComparer Chain()
    {
      var comparer = new ModPriorityComparer();
      comparer.Update(new[] { "a", "b", "c", "d" });
      comparer.MakeGreaterThan("a", "b");
      comparer.MakeGreaterThan("b", "c");
      return comparer;
    }

    [Fact]
    public void Compare_IsTransitive_AndUnrelatedModsAreEqual()
    {
      var comparer = Chain();

      // a and c have no direct edge; they compare through b, and d, with no edges, equals a.
      Assert.Equal(1, comparer.Compare("a", "c"));
      Assert.Equal(-1, comparer.Compare("c", "a"));
      Assert.Equal(0, comparer.Compare("a", "d"));
    }

    [Fact]
    public void SaveThenLoad_KeepsTheOrder()
    {
      var writer = new StringWriter();
      Chain().Save(writer);

      var loaded = new ModPriorityComparer();
      loaded.Load(new StringReader(writer.ToString()));

      Assert.Equal(1, loaded.Compare("a", "c"));
      Assert.Equal(0, loaded.Compare("d", "c"));
    }

    [Fact]
    public void Update_DropsVanishedModsWithTheirEdges_AndAddsNewOnes()
    {
      var comparer = Chain();

      // Dropping b also drops both of its edges, so a and c are no longer related, and the new mod
      // e starts with no edges.
      comparer.Update(new[] { "a", "c", "e" });

      Assert.Equal(0, comparer.Compare("a", "c"));
      Assert.Equal(0, comparer.Compare("e", "a"));
      var writer = new StringWriter();
      comparer.Save(writer);
      Assert.DoesNotContain("b", writer.ToString());
    }
  }
}
