/*
 * Holds one pixel-art level: a palette plus a grid of palette indices (brushes), stored as
 * LevelData and read from a bundled resource or an imported file. Init builds a preview texture
 * from the player's saved colors. It also builds a pair of counts for each non-zero brush, target
 * tiles and correctly painted tiles, which the paint calls update to tell whether a color or the
 * whole level is done. Grid cells are flattened column by column as x * height + y, the same
 * layout the level manager uses for saved paint. Brush 0, the first palette entry, is never
 * counted.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using System;
using System.IO;
using System.Linq;

[Serializable]
public class SerializableColor
{
	public byte r;
	public byte g;
	public byte b;

	public Color RGBA() {
		// Alpha is fixed at 1 because the stored color keeps no alpha.
		return new Color ((float)r / 255.0f, (float)g / 255.0f, (float)b / 255.0f, 1.0f);
	}

    public Color Invert(bool bw)
    {
        if (bw)
        {
            // Weighted luminance: pure white gives 255, above 186, so it returns black, while red
            // (200,0,0) gives about 60 and returns white.
            if (r * 0.299f + g * 0.587f + b * 0.114f > 186)
            {
                return Color.black;
            }
            else
            {
                return Color.white;
            }
        }
        else
        {
            return new Color((255 - r) / 255.0f, (255 - g) / 255.0f, (255 - b) / 255.0f);
        }
    }

    public Color Gray()
    {
        // Maps average brightness into 0.6..1.0, so black becomes 0.6 gray and white stays 1.0.
        float v = ((r + g + b) / 765.0f) * 0.4f + 0.6f;
        return new Color(v, v, v, 1.0f);
    }

    public Color DarkGray()
    {
        float v = (r + g + b) / 765.0f;
        return new Color(v, v, v, 1.0f);
    }

    public Color ForVideo()
    {
        // Pure white becomes transparent in the video frame; any other color becomes its
        // average-brightness gray.
        if (r == 255 && g == 255 && b == 255)
        {
            return Color.clear;
        }

        return DarkGray();
    }
}

public class ZPixelLevel
{
    private class IntPair
    {
        /// <summary>
        /// first is how many tiles of the level use this brush; second is how many of them are
        /// painted correctly. The color is complete when the two are equal.
        /// </summary>
        public int first;
        public int second;

        public bool Equal()
        {
            return first == second;
        }
    }

	[Serializable]
	public class LevelData{
		public int width;
		public int height;
		public string uuid;
		public SerializableColor[] palette;
		public short[] raw;

        public void InitWithTexture(Texture2D tex)
        {
            width = tex.width;
            height = tex.height;
            raw = new short[width * height];

            // White is seeded at index 0 so white pixels map to brush 0. Example: a 2x2 texture
            // with red at (0,0) and (1,0), white at (0,1) and blue at (1,1) yields palette white,
            // red, blue and raw 1, 0, 1, 2.
            List<Color32> pallete = new List<Color32>() { new Color32(255, 255, 255, 255)};
            for (int i = 0; i < width; i++)
            {
                for (int j = 0; j < height; j++)
                {
                    Color32 c = (Color32)tex.GetPixel(i, j);
                    if (pallete.IndexOf(c) == -1)
                    {
                        pallete.Add(c);
                    }
                    // The search is linear over the palette built so far, and indices are stored
                    // as short.
                    short index = (short)pallete.IndexOf(c);
                    raw[i * height + j] = index;
                }
            }

            palette = new SerializableColor[pallete.Count];
            for (int i = 0; i < pallete.Count; i++)
            {
                // Only RGB is kept; the texture's alpha is dropped.
                palette[i] = new SerializableColor { r = pallete[i].r, g = pallete[i].g, b = pallete[i].b };
            }
        }
	}

	LevelData _data;

    Texture2D _texture;
    Texture2D _textureForVideo;

    /// <summary>
    /// Keyed by non-zero brush only; rebuilt by Init.
    /// </summary>
    Dictionary<short, IntPair> _ColorCountMap = new Dictionary<short, IntPair>();
    /// <summary>
    /// Slot 0 holds brush 0, followed by the brushes in descending order of tile count.
    /// GetLogicPaleteeIndex and TexCoordinate map between slots and brushes through this list.
    /// </summary>
    List<short> _PaleteeOrder = new List<short>();

    private ZPixelLevel(){
	}

	public int Width {
		get {
			return _data.width;
		}
	}

	public int Height{
		get {
			return _data.height;
		}
	}

	public string UUID {
		get {
			return _data.uuid;
		}
    }

    public String LevelId { get; set; }
    
    short _currentBrush = 1;
	public short CurrentBrush {
		get {
			return _currentBrush;
		}
		set {
			_currentBrush = value;
		}
	}

    public void ResetDynamicData()
    {
        // Picks the most common color; needs Init to have run on a level with at least one
        // non-zero brush.
        _currentBrush = _PaleteeOrder[1];
    }

	public bool CorrectPaintOneTile(short brush) {
		// brush must be a key of the count map, that is a non-zero brush present in the level.
		_ColorCountMap [brush].second++;
        Dump ();
        return ColorFinished (brush);
	}

    public bool DecreasePaintOneTile(short brush)
    {
		_ColorCountMap [brush].second--;
        // True when, after the decrement, no color has any correct tile left.
        return LevelNoStart();	
    }

    public bool LevelNoStart()
    {
		foreach (var item in _ColorCountMap)
		{
			if (item.Value.second != 0)
			{
				return false;
			}
		}
		return true;
    }

	public bool ColorFinished(short brush){
		return _ColorCountMap [brush].Equal ();
    }

    public bool LevelFinished()
    {		
        // An empty map, as for an all-white level, counts as finished.
        foreach (var item in _ColorCountMap)
        {
            if (!item.Value.Equal())
            {
                return false;
            }
        }
        return true;
    }

	public SerializableColor[] GetPalette(){
		if (_data != null) {
			return _data.palette;
		}
		return null;
	}
    
    public bool IsValid(){
		return _data != null;
    }

	public static ZPixelLevel CreateFromFile(string name) {
		ZPixelLevel level = new ZPixelLevel ();
		// The bundled resource wins; the imported file is read only when no resource exists.
		TextAsset asset = Resources.Load ("Levels/" + name) as TextAsset;
		string importFile = Singleton<ZPixelLevelManager>.Instance.ImportLevelPath + "/" + name + ".bytes";
		if (asset != null || File.Exists (importFile)) {
			Stream stream=new MemoryStream(asset != null ? asset.bytes : File.ReadAllBytes (importFile));
			BinaryFormatter formatter=new BinaryFormatter();
			LevelData data = formatter.Deserialize (stream) as LevelData;
			level._data = data;
            level.LevelId = name;
        } else {
			Debug.LogError ("Load level failed " + name);
        }		
		// A level object comes back even on failure, but with no data, so callers check IsValid.
		return level;
	}

    public Texture2D GetPreviewTexture()
    {
        return _texture;
    }

    public Texture2D GetTextureForVideo()
    {
        // A new texture is built on every call.
        _textureForVideo = new Texture2D(Width, Height, TextureFormat.ARGB32, false);

        for (int i = 0; i < Width; i++)
        {
            for (int j = 0; j < Height; j++)
            {
                _textureForVideo.SetPixel(i, j, GetRawColor(i, j).ForVideo());
            }
        }
        _textureForVideo.Apply();
        _textureForVideo.filterMode = FilterMode.Point;
        return _textureForVideo;
    }

    public SerializableColor GetRawColor(int x, int y){
		return ColorOfBrush (GetBrush (x, y));
	}

	public Color ColorOfCurrentBrush(){
        return ColorOfBrush(CurrentBrush).RGBA();
    }

	public short GetBrush(PixelIndex p){
		return GetBrush(p.x, p.y);
	}

	public short GetBrush(int x, int y){
		// With height 10, tile (2,3) is raw[23].
		int index = x * Height + y;
		if (index >= _data.raw.Length) {
			Debug.LogError ("Try to get tile out of range " + x + "," + y);
        }
		short index2 = _data.raw[index];

		return index2;
    }

	public SerializableColor ColorOfBrush(short brush){
		if (brush < 0 || brush >= _data.palette.Length) {
			Debug.LogError ("Bad brush " + brush);
        }
		return _data.palette[brush];
    }

    public Vector2 TexCoordinate(int x, int y) {
        short v = (short)_PaleteeOrder.IndexOf (this.GetBrush (x, y));
        // Slot v picks the (v+1)th of 32 columns in a palette strip, so slot 2 gives u = 3/32.
        // Slots 32 and beyond fall back to u = 1/32, the same as slot 0.
        if (v < 32) {
            return new Vector2 ((v + 1.0f) / 32.0f, 1.0f);
        }
        return new Vector2 (1.0f/32.0f, 1.0f);
    }

    public void RefreshPreviewTexture()
    {
        // Tiles painted with a non-zero color show that color; every other tile shows its target
        // color as dark gray.
        _texture = new Texture2D(Width, Height, TextureFormat.ARGB32, false);

        for (int i = 0; i < Width; i++)
        {
            for (int j = 0; j < Height; j++)
            {
                short c = Singleton<ZPixelLevelManager>.Instance.GetUserPaintColor(this, i, j);
                if (c != 0)
                {
                    _texture.SetPixel(i, j, ColorOfBrush(c).RGBA());
                }
                else
                {
                    _texture.SetPixel(i, j, GetRawColor(i, j).DarkGray());
                }
            }
        }
        _texture.filterMode = FilterMode.Point;
        _texture.Apply();
    }

    private int NextPowerOfTwo(int v)
    {
        // Copies the highest set bit into every lower bit, then adds one. For example, 5 becomes 4
        // (100), then 111 (7), then 8, while an exact power such as 8 stays 8.
        v--;
        v |= v >> 1;
        v |= v >> 2;
        v |= v >> 4;
        v |= v >> 8;
        v |= v >> 16;
        v++;
        return v;
    }

    /// <summary>
    /// images maps flattened tile index to saved brush and is null when no save exists. The manager
    /// must load the save first, because the preview pass reads it through GetUserPaintColor.
    /// </summary>
    public void Init(Dictionary<int, short> images) {
		_texture = new Texture2D(Width, Height, TextureFormat.ARGB32, false);     

		// Recreating the pairs resets both counts; correct counts are rebuilt from images below.
		_ColorCountMap.Clear ();
		for (int i = 0; i < Width; i++) {
			for (int j = 0; j < Height; j++) {
			    short c = Singleton<ZPixelLevelManager>.Instance.GetUserPaintColor(this, i, j);
                if (c != 0)
                {
                    _texture.SetPixel(i, j, ColorOfBrush(c).RGBA());
                }
                else
                {
                    _texture.SetPixel(i, j, GetRawColor(i, j).DarkGray());
                }

				short brush = GetBrush (i, j);
				if(brush != 0){
					if (_ColorCountMap.ContainsKey (brush)) {
						_ColorCountMap [brush].first += 1;	
					} else {
						_ColorCountMap [brush] = new IntPair ();							
						_ColorCountMap [brush].first += 1;
					}					
				}
			}
		}

		_PaleteeOrder.Clear ();
		_PaleteeOrder.Add (0);
		
		// Ties on tile count follow the map's enumeration order.
		var kk = from entry in _ColorCountMap
             orderby entry.Value.first descending
             select entry;
		foreach (var item in kk.ToList())
		{
			_PaleteeOrder.Add (item.Key);
		}

        _texture.filterMode = FilterMode.Point;
        _texture.Apply();

        if (images != null)
        {
            foreach(var item in images){
                int x, y;
                Singleton<ZPixelLevelManager>.Instance.PaintDataIndexToCoordinate(this, item.Key, out x, out y);
                short brush = this.GetBrush(x, y);
                // Only saved tiles whose brush matches the target count as correct; wrong and
                // erased tiles are skipped.
                if (item.Value == brush)
                {
                    if (_ColorCountMap.ContainsKey(brush))
                    {
                        _ColorCountMap[brush].second += 1;
                    }
                }
            }
        }
		Dump ();
	}

	public int GetLogicPaleteeIndex(int index){
		// Slot 0 returns brush 0.
		return _PaleteeOrder[index];
    }

	public void Dump(){
	}
}
