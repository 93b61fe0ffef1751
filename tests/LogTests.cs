/*
 * Checks that AppLog.Read filters entries by level and returns only entries added since the
 * previous read, including entries that read skipped by level.
 */
using Fenbenix.Logging;
using System.Linq;
using Xunit;

namespace MelviVex.Server.Tests
{
  public class LogTests
  {
    [Fact]
    public void ReadGivesNewEntriesAtOrAboveTheLevel()
    {
      var log = new AppLog();
      var logger = log.SetSource("Test");
      logger.Info("one");
      logger.Warning("two");

      Assert.Equal(new[] { "two" }, log.Read(3).Select(x => x.Text));
      // The first read moved past the Info entry as well, so it is not returned now even though
      // level 0 would admit it.
      Assert.Empty(log.Read(0));

      logger.Info("three");
      var entry = Assert.Single(log.Read(0));
      Assert.Equal("Test", entry.Source);
      Assert.Equal("three", entry.Text);
    }
  }
}
