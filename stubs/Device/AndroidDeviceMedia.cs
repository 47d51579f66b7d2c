// Stand-in for the phone side of `com.elsadex.core.Utils` (second part): the device's gallery and
// video maker. Saved pictures and videos are kept in the device's gallery, the folder
// DCIM/<album> in the data folder; makeVideo "encodes" the frames it is given into a file that
// lists them, one a line; readGalleryImage hands over the picture the host's `gallery <png>`
// command chose (the user's pick), cropped to the screen rectangle asked. Replies as on a phone.
using System;
using System.IO;
using UnityEngine;

namespace StandIn.Device
{
    public static partial class AndroidDevice
    {
        /// <summary>The picture the user picks in the gallery (a PNG/JPG file), or null when none.</summary>
        public static string GalleryPicture;

        private static bool Keep(string album, string file)
        {
            try
            {
                string dir = Path.Combine(Application.persistentDataPath, "DCIM", album);
                Directory.CreateDirectory(dir);
                File.Copy(file, Path.Combine(dir, Path.GetFileName(file)), true);
                Console.WriteLine("device: kept " + Path.GetFileName(file) + " in DCIM/" + album);
                return true;
            }
            catch (Exception e)
            {
                Console.WriteLine("device: cannot keep " + file + ": " + e.Message);
                return false;
            }
        }

        private static void saveImage(string album, string image) { Reply("ZenSDK_SaveImageDone", Keep(album, image) ? "0" : "1"); }

        private static void saveVideo(string album, string video) { Reply("ZenSDK_SaveVideoDone", Keep(album, video) ? "0" : "1"); }

        // The frames path/<prefix><start>.png .. <prefix><end>.png make the video path/<name>.
        private static void makeVideo(string path, string prefix, int start, int end, string name)
        {
            var frames = new System.Collections.Generic.List<string>();
            for (int i = start; i <= end; i++)
            {
                string frame = prefix + i + ".png";
                if (!File.Exists(Path.Combine(path, frame)))
                {
                    Console.WriteLine("device: video frame " + frame + " missing");
                    Reply("ZenSDK_MakeVideoDone", "1:" + frame);
                    return;
                }
                frames.Add(frame);
            }
            File.WriteAllLines(Path.Combine(path, name), frames);
            Console.WriteLine("device: video " + name + " made of " + frames.Count + " frames");
            Reply("ZenSDK_MakeVideoDone", "0:" + name);
        }

        // The picked picture laid over the screen, cut to the rectangle (fractions of the screen
        // from its top-left corner), written to path as a PNG; "1" when nothing is picked.
        private static void readGalleryImage(string path, float xLeft, float xRight, float yTop, float yBottom)
        {
            Texture2D picture = new Texture2D(1, 1);
            if (GalleryPicture == null || !File.Exists(GalleryPicture) || !picture.LoadImage(File.ReadAllBytes(GalleryPicture)))
            {
                Console.WriteLine("device: no gallery picture picked");
                Reply("ZenSDK_ReadImageDone", "1");
                return;
            }
            int w = picture.width, h = picture.height;
            int x0 = Clamp(Math.Min(xLeft, xRight) * w, w), x1 = Clamp(Math.Max(xLeft, xRight) * w, w);
            int y0 = Clamp((1 - Math.Max(yTop, yBottom)) * h, h), y1 = Clamp((1 - Math.Min(yTop, yBottom)) * h, h);
            Texture2D cut = new Texture2D(Math.Max(1, x1 - x0), Math.Max(1, y1 - y0));
            for (int y = 0; y < cut.height; y++)
                for (int x = 0; x < cut.width; x++) cut.SetPixel(x, y, picture.GetPixel(x0 + x, y0 + y));
            File.WriteAllBytes(path, cut.EncodeToPNG());
            Console.WriteLine("device: gallery picture " + Path.GetFileName(GalleryPicture) + " cut to " + cut.width + "x" + cut.height + " at " + x0 + "," + y0);
            Reply("ZenSDK_ReadImageDone", "0");
        }

        private static int Clamp(float v, int max) { return Math.Min(max, Math.Max(0, (int)Math.Round(v))); }
    }
}
