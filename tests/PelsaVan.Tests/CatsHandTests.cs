namespace PelsaVan.Tests
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using PelsaVan.IO;
    using PelsaVan.Net;
    using PelsaVan.Reflection;
    using PelsaVan.Resources;
    using PelsaVan.Windows.Forms;
    using Xunit;
    using Assert = Xunit.Assert;

    // CatsHand (001_PelsaVanCatsHand) is a WPF program: these tests run the library parts its jobs go through.
    [Collection(TestFramework.Dialogs.Collection)]
    public class CatsHandTests
    {
        // Same fields and defaults as MainWindow.StateSetting (MainWindow cannot be loaded under Mono).
        public class StateSetting
        {
            public double CursorSize = 20;
            public double FingerSize = 60;
            public double HandSize = 140;
            public double HandDist = 30;
            public double CursorDist = 60;
            public double Opacity = 0.7;

            public int Anime = 200;
            public int Reset = 500;
            public int Mouse = 100;
        }

        // C8: MainWindow saves its settings on close and loads them at the next start.
        [Fact]
        public void SettingsSavedOnCloseAreLoadedAtNextStart()
        {
            var file = Files.InitializerFile("CatsHandTests");
            try
            {
                Files.SerialXml<StateSetting>().Save(file, new StateSetting { Mouse = 300, Opacity = 0.5 });

                var next = Files.InitializerFile("CatsHandTests");
                Assert.True(next.Exists);
                var loaded = Files.SerialXml<StateSetting>().Load(next, null);
                Assert.Equal(300, loaded.Mouse);
                Assert.Equal(0.5, loaded.Opacity);
                Assert.Equal(200, loaded.Anime);
                Assert.Equal(60, loaded.FingerSize);
            }
            finally
            {
                file.Delete();
                if (!file.Directory.EnumerateFileSystemInfos().Any())
                    file.Directory.Delete();
            }
        }

        // C7 and C5: the version form (and the settings window) shown and hidden with the watcher's value; close only hides.
        [Fact]
        public void VersionViewFollowsItsWatcherAndCloseHidesIt()
        {
            var watcher = new ValueWatcher<bool>();
            var changes = 0;
            using (var form = Logo.Image.VersionView(null, true))
            {
                form.TopMost = true;
                form.ShowInTaskbar = false;
                watcher.SetSyncVisible(form);
                watcher.ValueChanged += () => changes++;
                Assert.False(form.Visible);
                var entry = Assembly.GetEntryAssembly();
                Assert.Contains(entry.GetProductName() + "  Ver." + entry.GetProductVersion(), form.Controls[0].Text);

                watcher.Value = true;
                watcher.Value = true;
                Assert.True(form.Visible);
                Assert.Equal(1, changes);

                form.Close();
                Assert.False(form.IsDisposed);
                Assert.False(form.Visible);
                Assert.False(watcher.Value);
                Assert.Equal(2, changes);

                watcher.Value = true;
                Assert.True(form.Visible);

                watcher.UnbindClosingCanceler();
                form.Close();
                Assert.True(form.IsDisposed);
            }
        }

        // C9: CatsHandImage looks for cursor*, finger* and hand*.png in a "resource" folder upward from the exe.
        [Fact]
        public void ImagesFoundInResourceFolderUpwardFromTheExe()
        {
            Assert.True(Files.ExeFile.Exists);

            // CatsHand.exe is built into 001_PelsaVanCatsHand/bin/<configuration>/net48.
            var built = new FileInfo(typeof(CatsHandTests).Assembly.Location).Directory;
            var exeDirectory = built.GetRelativeDirectory("../../../../../001_PelsaVanCatsHand/bin/Debug/net48");
            foreach (var header in new[] { "cursor", "finger", "hand" })
            {
                FileInfo[] files = new FileInfo[0];
                DirectoryInfo dir = exeDirectory;
                while (files.Length == 0 && dir != null)
                {
                    DirectoryInfo resource = dir.GetRelativeDirectory("resource");
                    if (resource != null && resource.Exists)
                        files = resource.GetFiles(header + "*.png", SearchOption.TopDirectoryOnly);
                    dir = dir.Parent;
                }
                var uris = files.Select(f => f.FullName.ToUri()).Where().ToArray().ToReadOnlyCollection();

                Assert.Equal(Path.Combine(exeDirectory.Parent.Parent.Parent.FullName, "resource", header + "0.png"), Assert.Single(uris).LocalPath);
                // a placeholder must decode and must not be fully transparent (a layered window lets clicks through alpha 0)
                using (var image = new System.Drawing.Bitmap(uris[0].LocalPath))
                    Assert.NotEqual(0, image.GetPixel(0, 0).A);
            }
        }
    }
}
