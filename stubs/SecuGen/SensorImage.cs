// Stand-in for the SecuGen sensor's image capture: reads a finger image file (PNG, BMP or binary
// PGM) and turns it into the sensor's 260 x 300 grey bytes.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace SecuGen.FDxSDKPro.Windows
{
    internal static class SensorImage
    {
        public static bool IsImageFile(string path)
        {
            string ext = Path.GetExtension(path).ToLowerInvariant();
            return ext == ".png" || ext == ".bmp" || ext == ".pgm";
        }

        /// <summary>The image scaled to the sensor's size, or null if it cannot be decoded (yet).</summary>
        public static byte[] Load(string path)
        {
            try
            {
                byte[] data = File.ReadAllBytes(path);
                string ext = Path.GetExtension(path).ToLowerInvariant();
                // A PNG or BMP still being written is left for later rather than handed to the decoder.
                if ((ext == ".png" && (data.Length < 12 || Encoding.ASCII.GetString(data, data.Length - 8, 4) != "IEND"))
                    || (ext == ".bmp" && (data.Length < 6 || BitConverter.ToInt32(data, 2) > data.Length)))
                {
                    return null;
                }
                int w, h;
                byte[] grey = ext == ".pgm"
                    ? DecodePgm(data, out w, out h)
                    : DecodeBitmap(data, out w, out h);
                return grey == null ? null : Scale(grey, w, h, FingerTemplate.Width, FingerTemplate.Height);
            }
            catch (Exception)
            {
                return null;
            }
        }

        static byte[] DecodeBitmap(byte[] data, out int w, out int h)
        {
            using (MemoryStream ms = new MemoryStream(data))
            using (Bitmap bmp = new Bitmap(ms))
            {
                w = bmp.Width;
                h = bmp.Height;
                BitmapData bd = bmp.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
                byte[] bgra = new byte[bd.Stride * h];
                Marshal.Copy(bd.Scan0, bgra, 0, bgra.Length);
                bmp.UnlockBits(bd);
                byte[] grey = new byte[w * h];
                for (int y = 0; y < h; y++)
                {
                    for (int x = 0; x < w; x++)
                    {
                        int o = y * bd.Stride + 4 * x;
                        grey[y * w + x] = (byte)((bgra[o + 2] * 299 + bgra[o + 1] * 587 + bgra[o] * 114) / 1000);
                    }
                }
                return grey;
            }
        }

        /// <summary>Binary PGM (P5): header fields separated by white space and # comments.</summary>
        static byte[] DecodePgm(byte[] data, out int w, out int h)
        {
            int pos = 0;
            string magic = Token(data, ref pos);
            w = int.Parse(Token(data, ref pos));
            h = int.Parse(Token(data, ref pos));
            int max = int.Parse(Token(data, ref pos));
            pos++;
            int bytes = max < 256 ? 1 : 2;
            if (magic != "P5" || w <= 0 || h <= 0 || max <= 0 || max > 65535 || data.Length < pos + w * h * bytes)
            {
                return null;
            }
            byte[] grey = new byte[w * h];
            for (int i = 0; i < grey.Length; i++)
            {
                int v = bytes == 1 ? data[pos + i] : (data[pos + 2 * i] << 8) | data[pos + 2 * i + 1];
                grey[i] = (byte)(Math.Min(v, max) * 255 / max);
            }
            return grey;
        }

        static string Token(byte[] data, ref int pos)
        {
            while (pos < data.Length && (char.IsWhiteSpace((char)data[pos]) || data[pos] == '#'))
            {
                if (data[pos] == '#')
                {
                    while (pos < data.Length && data[pos] != '\n')
                    {
                        pos++;
                    }
                }
                else
                {
                    pos++;
                }
            }
            StringBuilder sb = new StringBuilder();
            while (pos < data.Length && !char.IsWhiteSpace((char)data[pos]))
            {
                sb.Append((char)data[pos++]);
            }
            return sb.ToString();
        }

        /// <summary>Bilinear resampling (a copy when the size already fits).</summary>
        static byte[] Scale(byte[] src, int w, int h, int tw, int th)
        {
            if (w == tw && h == th)
            {
                return src;
            }
            byte[] dst = new byte[tw * th];
            for (int y = 0; y < th; y++)
            {
                double fy = Math.Max(0, Math.Min(h - 1, (y + 0.5) * h / th - 0.5));
                int y0 = (int)fy, y1 = Math.Min(h - 1, y0 + 1);
                for (int x = 0; x < tw; x++)
                {
                    double fx = Math.Max(0, Math.Min(w - 1, (x + 0.5) * w / tw - 0.5));
                    int x0 = (int)fx, x1 = Math.Min(w - 1, x0 + 1);
                    double top = src[y0 * w + x0] + (src[y0 * w + x1] - src[y0 * w + x0]) * (fx - x0);
                    double bottom = src[y1 * w + x0] + (src[y1 * w + x1] - src[y1 * w + x0]) * (fx - x0);
                    dst[y * tw + x] = (byte)Math.Round(top + (bottom - top) * (fy - y0));
                }
            }
            return dst;
        }
    }
}
