/*
 * Loads three image sequences once, named by the file-name prefixes "cursor", "finger" and "hand",
 * and exposes each as a static read-only bitmap collection. GetImage starts at the executable's
 * directory and climbs toward the root. At each level it looks in a "resource" subdirectory for
 * top-level PNG files whose names begin with the prefix. The matching files become URIs and then
 * BitmapImage objects.
 */
using System.Windows.Media.Imaging;
using System.Collections.ObjectModel;
using System.Linq;
using System.IO;
using PelsaVan.IO;
using PelsaVan.Net;

namespace PelsaVan.CatsHand
{
    class CatsHandImage
    {
        private static readonly ReadOnlyCollection<BitmapImage> _cursor = CatsHandImage.GetImage("cursor");
        public static ReadOnlyCollection<BitmapImage> Cursor { get { return CatsHandImage._cursor; } }

        private static readonly ReadOnlyCollection<BitmapImage> _finger = CatsHandImage.GetImage("finger");
        public static ReadOnlyCollection<BitmapImage> Finger { get { return CatsHandImage._finger; } }

        private static readonly ReadOnlyCollection<BitmapImage> _hand = CatsHandImage.GetImage("hand");
        public static ReadOnlyCollection<BitmapImage> Hand { get { return CatsHandImage._hand; } }

        private static ReadOnlyCollection<BitmapImage> GetImage(string header)
        {
            FileInfo[] files = new FileInfo[0];
            DirectoryInfo dir = Files.ExeFile.Directory;
            // The loop stops at the first level that gives at least one match, so a nearer
            // resource folder hides any farther up. If no level up to the root matches, the result
            // is an empty collection.
            while (files.Length == 0 && dir != null)
            {
                DirectoryInfo resource = dir.GetRelativeDirectory("resource");
                if (resource != null && resource.Exists)
                    files = resource.GetFiles(header + "*.png", SearchOption.TopDirectoryOnly);
                dir = dir.Parent;
            }
            return files
                .Select(f => f.FullName.ToUri())
                .Where()
                .Select(uri =>
                {
                    var image = new BitmapImage();
                    image.BeginInit();
                    image.UriSource = uri;
                    image.EndInit();
                    return image;
                })
                .ToArray().ToReadOnlyCollection();
        }
    }
}
