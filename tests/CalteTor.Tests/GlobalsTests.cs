using System;
using System.IO;
using Xunit;

namespace CalteTor.Tests
{
    public class GlobalsTests
    {
        [Fact]
        public void ReportsPathIsTheUserFolderWhenItCanBeMadeElseTheCommonReportsFolder()
        {
            string root = Path.Combine(Path.GetTempPath(), "CalteTorTests-" + Guid.NewGuid().ToString("N"));
            string previous = Globals.ReportsUserPath;
            try
            {
                Globals.ReportsUserPath = Path.Combine(root, "reports");
                Assert.Equal(Globals.ReportsUserPath, Globals.ReportsPath);
                Assert.True(Directory.Exists(Globals.ReportsUserPath));

                // A folder under a plain file can't be made.
                File.WriteAllText(Path.Combine(root, "file"), "");
                Globals.ReportsUserPath = Path.Combine(root, "file", "reports");
                string fallback = Path.Combine(Globals.UserDataFolderPath, "Reports");
                string path;
                try
                {
                    path = Globals.ReportsPath;
                }
                catch (Exception e) when (e.InnerException is UnauthorizedAccessException)
                {
                    // Under Mono the common data folder is /usr/share, where only root can make
                    // one: then the fallback fails as well, and says so.
                    Assert.Equal("Can't access reports folder", e.Message);
                    return;
                }
                Assert.Equal(fallback, path);
                Assert.True(Directory.Exists(fallback));
            }
            finally
            {
                Globals.ReportsUserPath = previous;
                Directory.Delete(root, true);
            }
        }
    }
}
