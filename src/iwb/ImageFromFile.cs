using System.Drawing;
using System.IO;
using System.Drawing.Imaging;

namespace iwb
{
// A "Refreshable" Image object which doesn't lock the file.
public class ImageFromFile
{
    public static Image LoadImageNoLock(string path)
    {
        MemoryStream ms = new MemoryStream(File.ReadAllBytes(path));
        return Image.FromStream(ms);
    }
}
}
