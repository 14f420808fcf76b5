// Stand-in for UnityEngine.Texture and Texture2D (own code, written from the game's callers): blank placeholders that keep sizes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object
    {
        private int m_width;
        private int m_height;

        public Texture() { }

        public virtual int width { get { return m_width; } set { m_width = value; } }
        public virtual int height { get { return m_height; } set { m_height = value; } }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
        public int anisoLevel { get; set; } = 1;
    }

    public class Texture2D : Texture
    {
        private Color[] m_pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true, false) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height, format, mipmap, false) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear)
        {
            this.width = width;
            this.height = height;
            this.format = format;
            // Gives 2 whenever mipmaps are requested, whatever the size. Unity counts the full
            // chain, for example 7 levels for a 64×64 texture.
            mipmapCount = mipmap ? 2 : 1;
        }

        public TextureFormat format { get; private set; }
        public int mipmapCount { get; private set; }

        // Reads the size from PNG or JPEG headers when it can; the pixels stay blank (no art is decoded).
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length == 0) return false;
            int w, h;
            if (TryPngSize(data, out w, out h) || TryJpegSize(data, out w, out h))
            {
                width = w;
                height = h;
            }
            m_pixels = null;
            return true;
        }

        private static bool TryPngSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d.Length < 24 || d[0] != 0x89 || d[1] != (byte)'P' || d[2] != (byte)'N' || d[3] != (byte)'G') return false;
            w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
            h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
            return w > 0 && h > 0;
        }

        private static bool TryJpegSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d.Length < 4 || d[0] != 0xFF || d[1] != 0xD8) return false;
            int i = 2;
            while (i + 9 < d.Length)
            {
                if (d[i] != 0xFF) { i++; continue; }
                byte marker = d[i + 1];
                if (marker == 0xFF) { i++; continue; }
                int len = (d[i + 2] << 8) | d[i + 3];
                bool sof = marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC;
                if (sof)
                {
                    h = (d[i + 5] << 8) | d[i + 6];
                    w = (d[i + 7] << 8) | d[i + 8];
                    return w > 0 && h > 0;
                }
                i += 2 + len;
            }
            return false;
        }

        // Shelf packing: textures in order, rows left to right, growing by powers of two up to maximumAtlasSize.
        // Returns UV rects (0..1) in the same order as the input; a null texture gets an empty rect.
        public Rect[] PackTextures(Texture2D[] textures, int padding, int maximumAtlasSize)
        {
            if (textures == null) return new Rect[0];
            int size = 1;
            List<int[]> places = null;
            while (true)
            {
                places = TryPack(textures, padding, size, size);
                if (places != null || size >= maximumAtlasSize) break;
                size <<= 1;
            }
            int aw = size, ah = size;
            if (places == null)
            {
                // Too big for the maximum: pack in a taller strip and scale down, as Unity shrinks.
                places = TryPack(textures, padding, maximumAtlasSize, int.MaxValue);
            }
            int usedH = 1;
            foreach (int[] p in places) usedH = Math.Max(usedH, p[1] + p[3]);
            if (usedH > ah) ah = usedH;
            width = aw;
            height = ah;
            m_pixels = null;
            Rect[] rects = new Rect[textures.Length];
            for (int i = 0; i < textures.Length; i++)
            {
                int[] p = places[i];
                rects[i] = new Rect((float)p[0] / aw, (float)p[1] / ah, (float)p[2] / aw, (float)p[3] / ah);
            }
            return rects;
        }

        private static List<int[]> TryPack(Texture2D[] textures, int padding, int w, int h)
        {
            List<int[]> places = new List<int[]>();
            int x = 0, y = 0, row = 0;
            foreach (Texture2D t in textures)
            {
                int tw = t == null ? 0 : t.width, th = t == null ? 0 : t.height;
                if (tw > w) return null;
                if (x + tw > w) { x = 0; y += row + padding; row = 0; }
                if ((long)y + th > h) return null;
                places.Add(new[] { x, y, tw, th });
                x += tw + padding;
                row = Math.Max(row, th);
            }
            return places;
        }

        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }

        public bool Resize(int width, int height)
        {
            this.width = width;
            this.height = height;
            m_pixels = null;
            return true;
        }

        private Color[] Pixels()
        {
            int n = Math.Max(0, width) * Math.Max(0, height);
            if (m_pixels == null || m_pixels.Length != n) m_pixels = new Color[n];
            return m_pixels;
        }

        public Color GetPixel(int x, int y)
        {
            if (width <= 0 || height <= 0) return Color.clear;
            // Out-of-range coordinates are always clamped here. Unity clamps or repeats them
            // according to wrapMode.
            x = Mathf.Clamp(x, 0, width - 1);
            y = Mathf.Clamp(y, 0, height - 1);
            return Pixels()[y * width + x];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= width || y >= height) return;
            Pixels()[y * width + x] = color;
        }

        public Color[] GetPixels() { return (Color[])Pixels().Clone(); }

        public void SetPixels(Color[] colors)
        {
            Color[] p = Pixels();
            if (colors != null) Array.Copy(colors, p, Math.Min(colors.Length, p.Length));
        }
    }
}
