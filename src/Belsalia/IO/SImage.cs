/*
 * Decodes image bytes, transforms the picture with GDI+ and re-encodes it as JPEG bytes. The
 * transforms are: fit on a colored canvas, crop to an exact size, shrink, watermark with an image
 * or text, and rotate. Every public method loads through Load and finishes through Save. The three
 * resize methods share Draw, which paints one source rectangle into one target rectangle on a
 * fresh canvas, and hand back the original size through their ref parameter.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;

namespace Belsalia.IO
{
    /// <summary>
    /// 图片处理（System.Drawing）：输入为图片文件的字节，输出为 JPEG 文件的字节
    /// </summary>
    public static class SImage
    {
        private static Bitmap Load(byte[] Data)
        {
            // The decoded image is copied into a new Bitmap so the memory stream can be disposed
            // here; GDI+ needs the stream kept open for as long as an image made by FromStream is
            // used.
            using (MemoryStream Stream = new MemoryStream(Data))
            using (Image Source = Image.FromStream(Stream))
                return new Bitmap(Source);
        }

        private static byte[] Save(Image Picture)
        {
            using (MemoryStream Stream = new MemoryStream())
            {
                Picture.Save(Stream, ImageFormat.Jpeg);
                return Stream.ToArray();
            }
        }

        private static byte[] Draw(int Width, int Height, Color Background, Image Source, Rectangle Target, Rectangle From)
        {
            using (Bitmap Result = new Bitmap(Width, Height))
            using (Graphics Canvas = Graphics.FromImage(Result))
            {
                // The canvas is cleared first, so anything outside Target, such as the margins
                // CenterImage leaves, keeps the background color.
                Canvas.Clear(Background);
                Canvas.InterpolationMode = InterpolationMode.HighQualityBicubic;
                Canvas.DrawImage(Source, Target, From, GraphicsUnit.Pixel);
                return Save(Result);
            }
        }

        /// <summary>
        /// 等比缩放后放入 Width×Height 的底色画布中；Size 返回原图尺寸
        /// </summary>
        public static byte[] CenterImage(byte[] Data, int Width, int Height, string Color, PositionMode Mode, ref Size Size)
        {
            using (Bitmap Source = Load(Data))
            {
                Size = Source.Size;
                // Zoom is capped at 1 so small images are never enlarged; 800×600 into 200×200
                // gives min(0.25, 0.333) = 0.25, a 200×150 picture at (0, 25) in Center mode or at
                // (0, 0) otherwise.
                double Zoom = Math.Min(1.0, Math.Min((double)Width / Source.Width, (double)Height / Source.Height));
                int W = Math.Max(1, (int)(Source.Width * Zoom)), H = Math.Max(1, (int)(Source.Height * Zoom));
                Point At = Mode == PositionMode.Center ? new Point((Width - W) / 2, (Height - H) / 2) : Point.Empty;
                return Draw(Width, Height, System.Drawing.Color.FromName(Color), Source, new Rectangle(At, new Size(W, H)), new Rectangle(Point.Empty, Source.Size));
            }
        }

        /// <summary>
        /// 裁剪并缩放为正好 Width×Height（居中或左上角取图）；Size 返回原图尺寸
        /// </summary>
        public static byte[] CutImage(byte[] Data, int Width, int Height, PositionMode Mode, ref Size Size)
        {
            using (Bitmap Source = Load(Data))
            {
                Size = Source.Size;
                // The larger ratio makes the picture cover the whole target, and the crop is the
                // target size divided by it; 800×600 to 200×200 gives Zoom 0.333 and a 600×600
                // crop from (100, 0) in Center mode. Smaller sources are enlarged.
                double Zoom = Math.Max((double)Width / Source.Width, (double)Height / Source.Height);
                int W = Math.Min(Source.Width, (int)Math.Round(Width / Zoom)), H = Math.Min(Source.Height, (int)Math.Round(Height / Zoom));
                Point At = Mode == PositionMode.Center ? new Point((Source.Width - W) / 2, (Source.Height - H) / 2) : Point.Empty;
                return Draw(Width, Height, System.Drawing.Color.White, Source, new Rectangle(0, 0, Width, Height), new Rectangle(At, new Size(W, H)));
            }
        }

        /// <summary>
        /// 缩放到最长边不超过 Zoom 像素（小图不放大）；Size 返回原图尺寸
        /// </summary>
        public static byte[] ZoomImage(byte[] Data, double Zoom, ref Size Size)
        {
            using (Bitmap Source = Load(Data))
            {
                Size = Source.Size;
                // Zoom is the longest-edge limit in pixels: 1600×900 with Zoom 800 gives Rate 0.5
                // and an 800×450 result, while a 600×400 source keeps its size.
                double Rate = Math.Min(1.0, Zoom / Math.Max(Source.Width, Source.Height));
                int W = Math.Max(1, (int)(Source.Width * Rate)), H = Math.Max(1, (int)(Source.Height * Rate));
                return Draw(W, H, System.Drawing.Color.White, Source, new Rectangle(0, 0, W, H), new Rectangle(Point.Empty, Source.Size));
            }
        }

        private static Point Place(Size Picture, Size Mark, PositionMode Mode)
        {
            // Normal puts the mark 10 pixels in from the bottom-right corner, clamped at 0 when
            // the mark is larger; Center can give negative coordinates.
            return Mode == PositionMode.Center
                ? new Point((Picture.Width - Mark.Width) / 2, (Picture.Height - Mark.Height) / 2)
                : new Point(Math.Max(0, Picture.Width - Mark.Width - 10), Math.Max(0, Picture.Height - Mark.Height - 10));
        }

        /// <summary>
        /// 图片水印，Alpha 为不透明度（百分比）；Normal 放在右下角
        /// </summary>
        public static byte[] ImageWatermark(byte[] Data, byte[] Mark, int Alpha, PositionMode Mode)
        {
            using (Bitmap Picture = Load(Data))
            using (Bitmap Water = Load(Mark))
            using (Graphics Canvas = Graphics.FromImage(Picture))
            using (ImageAttributes Attributes = new ImageAttributes())
            {
                ColorMatrix Matrix = new ColorMatrix();
                // Scaling the alpha element of the identity matrix multiplies every watermark
                // pixel's opacity, so Alpha 50 draws it at half strength; the mark keeps its own
                // pixel size.
                Matrix.Matrix33 = Alpha / 100f;
                Attributes.SetColorMatrix(Matrix);
                Point At = Place(Picture.Size, Water.Size, Mode);
                Canvas.DrawImage(Water, new Rectangle(At, Water.Size), 0, 0, Water.Width, Water.Height, GraphicsUnit.Pixel, Attributes);
                return Save(Picture);
            }
        }

        /// <summary>
        /// 文字水印；Normal 放在右下角
        /// </summary>
        public static byte[] TextWatermark(byte[] Data, string Text, string FontName, int FontSize, PositionMode Mode)
        {
            using (Bitmap Picture = Load(Data))
            {
                if (string.IsNullOrEmpty(Text)) return Save(Picture);
                using (Graphics Canvas = Graphics.FromImage(Picture))
                using (Font Font = new Font(FontName, FontSize, GraphicsUnit.Pixel))
                using (Brush Brush = new SolidBrush(Color.FromArgb(128, Color.White)))
                {
                    // The text is measured in the same font and rounded up so Place can keep it
                    // inside the margin; it is drawn in white at alpha 128, with the size in
                    // pixels.
                    SizeF Measure = Canvas.MeasureString(Text, Font);
                    Canvas.DrawString(Text, Font, Brush, Place(Picture.Size, Size.Ceiling(Measure), Mode));
                    return Save(Picture);
                }
            }
        }

        /// <summary>
        /// 向左或向右旋转 90 度
        /// </summary>
        public static byte[] RotateImage(byte[] Data, RotateMode Mode)
        {
            using (Bitmap Picture = Load(Data))
            {
                // Left is a 270-degree clockwise turn; width and height swap.
                Picture.RotateFlip(Mode == RotateMode.Left ? RotateFlipType.Rotate270FlipNone : RotateFlipType.Rotate90FlipNone);
                return Save(Picture);
            }
        }
    }
}
