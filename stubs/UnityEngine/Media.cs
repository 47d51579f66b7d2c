// Stand-in for Unity's media assets: Texture, Texture2D (real pixels, bottom row first as in Unity;
// PNG/JPG in and PNG out through StbImageSharp/StbImageWriteSharp), RenderTexture (a pixel buffer
// that rendering never changes), Sprite, Font, AudioClip and AudioSource (keeps its state, plays
// no sound). Only the members the game calls.
using System;
using System.IO;

namespace UnityEngine
{
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }

    public class Texture : Object
    {
        internal int _width, _height;
        public virtual int width { get { return _width; } }
        public virtual int height { get { return _height; } }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;

        /// <summary>Unity's default wrap mode (Repeat): coordinates outside the texture wrap round.</summary>
        internal int Index(int x, int y)
        {
            x %= _width; if (x < 0) x += _width;
            y %= _height; if (y < 0) y += _height;
            return y * _width + x;
        }
    }

    /// <summary>Pixels are kept as Color32 (the game's formats are 8 bits a channel), row 0 at the bottom.</summary>
    public class Texture2D : Texture
    {
        internal Color32[] _pixels;
        private TextureFormat _format;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            _format = textureFormat;
            Allocate(width, height);
        }

        private void Allocate(int w, int h)
        {
            _width = w;
            _height = h;
            _pixels = new Color32[w * h];
        }

        private Color32 Store(Color32 c)
        {
            if (_format == TextureFormat.RGB24) c.a = 255;
            return c;
        }

        public Color GetPixel(int x, int y) { return _pixels[Index(x, y)]; }

        public void SetPixel(int x, int y, Color color) { _pixels[Index(x, y)] = Store(color); }

        /// <summary>Samples at normalised (u, v) with pixel centres at (i + 0.5) / size, blending four pixels.</summary>
        public Color GetPixelBilinear(float u, float v)
        {
            float fx = u * _width - 0.5f, fy = v * _height - 0.5f;
            int x0 = (int)Math.Floor(fx), y0 = (int)Math.Floor(fy);
            float tx = fx - x0, ty = fy - y0;
            Color bottom = Color.Lerp(GetPixel(x0, y0), GetPixel(x0 + 1, y0), tx);
            Color top = Color.Lerp(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), tx);
            return Color.Lerp(bottom, top, ty);
        }

        public void SetPixels32(Color32[] colors)
        {
            if (colors == null || colors.Length != _pixels.Length)
                throw new ArgumentException("Array size must be width*height (" + _pixels.Length + ")");
            for (int i = 0; i < colors.Length; i++) _pixels[i] = Store(colors[i]);
        }

        /// <summary>Uploads to the GPU in Unity; here the pixels already are what GetPixel reads.</summary>
        public void Apply() { }

        /// <summary>Copies a block of RenderTexture.active (a blank screen when none) to (destX, destY).</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture rt = RenderTexture.active;
            int sx = (int)source.x, sy = (int)source.y, w = (int)source.width, h = (int)source.height;
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    int dx = destX + x, dy = destY + y, rx = sx + x, ry = sy + y;
                    if (dx < 0 || dy < 0 || dx >= _width || dy >= _height) continue;
                    Color32 c = default(Color32);
                    if (rt != null && rx >= 0 && ry >= 0 && rx < rt.width && ry < rt.height) c = rt._pixels[ry * rt.width + rx];
                    _pixels[dy * _width + dx] = Store(c);
                }
            }
        }

        /// <summary>PNG rows run top-down, so the last texture row is written first.</summary>
        public byte[] EncodeToPNG()
        {
            int comps = _format == TextureFormat.RGB24 ? 3 : 4;
            byte[] data = new byte[_width * _height * comps];
            int k = 0;
            for (int row = _height - 1; row >= 0; row--)
            {
                for (int x = 0; x < _width; x++)
                {
                    Color32 c = _pixels[row * _width + x];
                    data[k++] = c.r; data[k++] = c.g; data[k++] = c.b;
                    if (comps == 4) data[k++] = c.a;
                }
            }
            using MemoryStream ms = new MemoryStream();
            new StbImageWriteSharp.ImageWriter().WritePng(data, _width, _height,
                comps == 3 ? StbImageWriteSharp.ColorComponents.RedGreenBlue : StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms);
            return ms.ToArray();
        }

        /// <summary>Replaces size and pixels with a decoded PNG/JPG; false (texture unchanged) when it cannot be read.</summary>
        public bool LoadImage(byte[] data)
        {
            StbImageSharp.ImageResult img;
            try { img = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { return false; }
            if (img == null || img.Width <= 0 || img.Height <= 0) return false;
            bool alpha = img.SourceComp == StbImageSharp.ColorComponents.RedGreenBlueAlpha || img.SourceComp == StbImageSharp.ColorComponents.GreyAlpha;
            _format = alpha ? TextureFormat.RGBA32 : TextureFormat.RGB24;
            Allocate(img.Width, img.Height);
            for (int row = 0; row < _height; row++)
            {
                int y = _height - 1 - row;
                for (int x = 0; x < _width; x++)
                {
                    int i = (row * _width + x) * 4;
                    _pixels[y * _width + x] = new Color32(img.Data[i], img.Data[i + 1], img.Data[i + 2], img.Data[i + 3]);
                }
            }
            return true;
        }
    }

    /// <summary>A render target; cameras do not draw into it, so its pixels stay as created (clear).</summary>
    public class RenderTexture : Texture
    {
        internal Color32[] _pixels;

        public RenderTexture(int width, int height, int depth)
        {
            _width = width;
            _height = height;
            _pixels = new Color32[width * height];
        }

        public static RenderTexture active { get; set; }
    }

    public class Sprite : Object
    {
        private Texture2D _texture;
        private Rect _rect;
        private Vector2 _pivot;

        private Sprite() { }

        /// <summary>pivot is normalised in the rect, as Unity takes it.</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { _texture = texture, _rect = rect, _pivot = pivot };
        }

        public Texture2D texture { get { return _texture; } }
        public Rect rect { get { return _rect; } }
        /// <summary>In pixels from the rect's bottom-left corner, as Unity reports it.</summary>
        public Vector2 pivot { get { return new Vector2(_pivot.x * _rect.width, _pivot.y * _rect.height); } }
    }

    /// <summary>A named font asset (Resources.Load creates it through this constructor).</summary>
    public class Font : Object
    {
        public Font() { }
    }

    /// <summary>A named sound; length in seconds (0 for a placeholder file, or set by a prefab's JSON).</summary>
    public class AudioClip : Object
    {
        public float length { get; internal set; }
    }

    /// <summary>Keeps what a player would show: clip, volume, loop, mute and whether it is playing (by game time).</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public bool mute;
        [NonSerialized] private bool _playing;
        [NonSerialized] private float _startTime;
        [NonSerialized] private float _oneShotEnd = -1f;

        public void Play()
        {
            if (clip == null) return;
            _playing = true;
            _startTime = Time.time;
        }

        public void Stop() { _playing = false; _oneShotEnd = -1f; }

        public void Pause() { _playing = false; }

        public void PlayOneShot(AudioClip oneShot) { PlayOneShot(oneShot, 1f); }

        public void PlayOneShot(AudioClip oneShot, float volumeScale)
        {
            if (oneShot != null) _oneShotEnd = Math.Max(_oneShotEnd, Time.time + oneShot.length);
        }

        public bool isPlaying
        {
            get
            {
                if (Time.time < _oneShotEnd) return true;
                return _playing && clip != null && (loop || Time.time - _startTime < clip.length);
            }
        }
    }
}
