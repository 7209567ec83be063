// Stand-in for the label API's preview, which cannot be had here. The renderer is a plain
// stand-in: a white image of the paper's size at the given resolution, with each object's current
// value written on it as text.
using System;
using System.Drawing;
using DYMO.CrossPlatform.Common.Helpers;
using DYMO.LabelAPI.Interfaces;

namespace DYMO.CrossPlatform.Common.Helpers
{
    public interface IResolution
    {
        float DpiX { get; }
        float DpiY { get; }
    }

    public interface IScreenResolutionFactory
    {
        IResolution ScreenResolution { get; }
    }

    public class ScreenResolutionFactory : IScreenResolutionFactory
    {
        private class Resolution : IResolution
        {
            public float DpiX { get; set; }
            public float DpiY { get; set; }
        }

        /// <summary>
        /// Drawing on a new bitmap takes the display's resolution; with no display it gets
        /// System.Drawing's default.
        /// </summary>
        public IResolution ScreenResolution
        {
            get
            {
                using (Bitmap bitmap = new Bitmap(1, 1))
                using (Graphics screen = Graphics.FromImage(bitmap))
                    return new Resolution { DpiX = screen.DpiX, DpiY = screen.DpiY };
            }
        }
    }
}

namespace DYMO.LabelAPI
{
    public class LabelBitmap
    {
        internal Bitmap Bitmap { get; set; }
    }

    public static class BitmapFactory
    {
        public static LabelBitmap Create(ILabel<ILayoutManager> label, IResolution resolution, bool whiteBackground)
        {
            if (label == null)
                throw new ArgumentNullException(nameof(label));
            Bitmap bitmap = new Bitmap((int)Math.Round(label.PaperInfo.Width * resolution.DpiX), (int)Math.Round(label.PaperInfo.Height * resolution.DpiY));
            bitmap.SetResolution(resolution.DpiX, resolution.DpiY);
            using (Graphics graphics = Graphics.FromImage(bitmap))
            using (Font font = new Font(FontFamily.GenericSansSerif, 8))
            {
                if (whiteBackground)
                    graphics.Clear(Color.White);
                float y = 0;
                foreach (LabelObject labelObject in label.LayoutManager.LabelObjects)
                {
                    graphics.DrawString(labelObject.Content, font, Brushes.Black, 0, y);
                    y += font.GetHeight(graphics);
                }
            }
            return new LabelBitmap { Bitmap = bitmap };
        }
    }
}

namespace DYMO.LabelAPI.Windows.Skia
{
    public static class LabelBitmapExtensions
    {
        public static Bitmap ToBitmap(this LabelBitmap labelBitmap)
        {
            return labelBitmap.Bitmap;
        }
    }
}
