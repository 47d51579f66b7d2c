/*
 * Owns the loaded levels and the player's per-level paint saves. GetOrCreatePixelLevel loads a
 * level once, reads its save and initialises it. UserPaint then records each tap in the save,
 * keeps the level's correct-tile counts in step and sends events as colors or the level become
 * complete or fall back. Changes only flag a level dirty, and Update writes flagged saves at most
 * every 1.5 seconds. A save maps flattened tile index to painted brush and keeps a history of
 * tiles painted correctly at least once.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

public class ZPixelLevelManager : Singleton<ZPixelLevelManager>
{
	private const int DATA_VERSION_V1 = 100;
    /// <summary>
    /// Written as a 4-byte header before the serialized save; LoadSave skips files whose header
    /// differs.
    /// </summary>
    private const int DATA_VERSION = 100;
    private const float SaveInterval = 1.5f;

    private float mSaveTimer;
    List<ZPixelLevel> mPixelLevels = new List<ZPixelLevel>();
	Dictionary<string, PixelSave> mSave = new Dictionary<string, PixelSave>();
	/// <summary>
	/// Level ids with unwritten changes; Update resets each entry after its write attempt.
	/// </summary>
	Dictionary<string, bool> mDirtyMap = new Dictionary<string, bool>();
    Dictionary<string, ZPixelLevel> mFile2PixLevelTbl = new Dictionary<string, ZPixelLevel>();

	public bool AllDeblock {
		set;
		get;
	}

	/// <summary>
	/// Imported levels live apart from the progress saves, which are also named id.bytes.
	/// </summary>
	public string ImportLevelPath {
		get { return Application.persistentDataPath + "/import"; }
	}

	/// <summary>
	/// Import ids start at 20000, so ZImageImportEntry orders them from 10000 down.
	/// </summary>
	public int GetImportIdByIndex(int index) {
		// Index 3 gives id 20003.
		return 20000 + index;
	}

	public bool Init(){
        return true;
	}

	public ZPixelLevel GetOrCreatePixelLevelById(int levelId)
	{
		return GetOrCreatePixelLevel(levelId.ToString());
	}

	public ZPixelLevel GetOrCreatePixelLevel(string filename) {

        // A cached level is returned as is, without rereading its save.
        if (mFile2PixLevelTbl.ContainsKey(filename)) {
            return mFile2PixLevelTbl[filename];
        }

	    ZPixelLevel level = ZPixelLevel.CreateFromFile(filename);
	    if (level == null || !level.IsValid()) {
            return null;
	    }
        // The save must be loaded before Init, which reads painted colors through
        // GetUserPaintColor and counts correct tiles from the saved image.
        LoadSave(filename, level);

        level.Init(!mSave.ContainsKey(filename) ? null : mSave[filename].image);

	    mPixelLevels.Add(level);
        mFile2PixLevelTbl[filename] = level;
	    return level;
	}

	public int PixelLevelNameToID(string levelName){
		return Int32.Parse (levelName);
    }

	void LoadSave(string levelId, ZPixelLevel level){
		string filename = Application.persistentDataPath + "/" + levelId+".bytes";
		if (File.Exists (filename)) {
			FileStream fs = File.Open (filename, FileMode.Open);
			try{
				byte[] bytes = new byte[4];
				fs.Read (bytes, 0, 4);
				PixelSave p = null;
				int version = BitConverter.ToInt32 (bytes, 0);
                if (version == DATA_VERSION)
                {
					fs.Seek (4, SeekOrigin.Begin);
					BinaryFormatter formatter = new BinaryFormatter ();
					p = (PixelSave)formatter.Deserialize (fs);
				}
				// A save whose uuid differs from the level's is dropped, so a level file replaced
				// under the same id starts fresh.
				if (p != null && level.UUID == p.uuid) {
					mSave [levelId] = p;
                }
	        }
	        catch (Exception e) {
		        Debug.LogError ("Deserialize save error" + e.Message);
			} finally {
				if (fs != null) {
					fs.Close ();
				}
	        }
		}
	}

    public void DeleteFile (int levelId)
    {
        // Dropping the cached level and its save makes the next GetOrCreatePixelLevel reload from
        // files.
        mSave.Remove(levelId.ToString());
        mFile2PixLevelTbl.Remove(levelId.ToString());
		string filename = Application.persistentDataPath + "/" + levelId.ToString() + ".bytes";
        File.Delete(filename);
    }

	public int PaintDataIndex(ZPixelLevel level, int x, int y){
		// Same column-major layout as the level grid. With height 10, (2,3) gives 23, and
		// PaintDataIndexToCoordinate turns 23 back into x 2, y 3.
		return x * level.Height + y;
	}

	public void PaintDataIndexToCoordinate(ZPixelLevel level, int index, out int x, out int y){
		x = index / level.Height;
		y = index - x * level.Height;
	}

	/// <summary>
	/// 0 means no saved color, the same value the eraser stores.
	/// </summary>
	public short GetUserPaintColor(ZPixelLevel level, int x, int y){
		if (!mSave.ContainsKey(level.LevelId)) {
            return 0;
		}

        PixelSave p = mSave[level.LevelId];
        int index = PaintDataIndex(level, x, y);
        if (!p.image.ContainsKey(index))
        {
            return 0;
        }
        
		return p.image[index];
	}

	public int GetLevelUserPaintCount(ZPixelLevel level){
		int count = 0;
		if (mSave.ContainsKey (level.LevelId)) {
			PixelSave p = mSave [level.LevelId];	
			foreach (short c in p.image.Values) {
				if (c != 0) {
					count++;
				}
			}
		}
		return count;
	}

	public bool UserPaint(ZPixelLevel level, int x, int y) {

		short brush = level.CurrentBrush;

        if (!mSave.ContainsKey(level.LevelId))
        {
            mSave[level.LevelId] = new PixelSave();
			mSave[level.LevelId].uuid = level.UUID;
        }

        // -1 marks a tile with no save entry, which keeps it apart from an erased tile holding 0.
        short oldColor = -1;
        int index = PaintDataIndex(level, x, y);
    
        if (mSave[level.LevelId].image.ContainsKey(index)) {
            oldColor = mSave[level.LevelId].image[index];       
        }

		// Erasing stores 0 rather than removing the entry.
		if (oldColor != brush) {
            mSave[level.LevelId].image[PaintDataIndex(level, x, y)] = brush;
            mDirtyMap[level.LevelId] = true;
		}

        // True when the tap placed the tile's target color; brush 0 never qualifies.
        bool levelFinished = level.GetBrush(x, y) == brush && brush != 0;

        if (levelFinished)
        {
            int index_2 = PaintDataIndex(level, x, y);
            // A tile's first correct paint counts it, updates the image list and is the only path
            // that returns true.
            if (!mSave [level.LevelId].history.Contains (index_2)) {
                mSave[level.LevelId].history.Add(index_2);
                mDirtyMap[level.LevelId] = true;
                RefreshLevelFinished(level, brush);
                Singleton<ZImageListManager>.Instance.UpdatePaintedImage(PixelLevelNameToID(level.LevelId));
                return true;
            }
            // A tile already in history that was erased or painted wrong and is now correct again
            // is counted again. Repainting the same color counts nothing.
            if (oldColor != brush)
            {
                RefreshLevelFinished(level, brush);
            }
        }
        else
        {
            if (level.LevelFinished())
            {
                GetEventComp().Send((ZGameEvent)PixelLevelEvents.LevelEraserTip.Create(PixelIndex.NonePixelIndex()));
            }

            // Tiles with no entry or an erased entry have no correct count to take back.
            if (oldColor <= 0) {
                return false;
            }

            // Only a tile that held its target color lowers the count; swapping one wrong color
            // for another changes no count.
            if (oldColor == level.GetBrush(x, y)) {
                level.DecreasePaintOneTile(oldColor);
            }

            if (level.LevelNoStart())
            {
                GetEventComp().Send((ZGameEvent)PixelLevelEvents.LevelNOStart.Create(true));
            }
            else if (!level.LevelFinished())
            {
                GetEventComp().Send((ZGameEvent)PixelLevelEvents.LevelFinished.Create(false));
            }

            if (!level.ColorFinished(oldColor))
            {
                GetEventComp().Send((ZGameEvent)PixelLevelEvents.ColorFinished.Create(oldColor, false));
            }
        }

        if (brush == 0 && level.LevelFinished())
        {
            GetEventComp().Send((ZGameEvent)PixelLevelEvents.LevelEraserTip.Create(new PixelIndex(x, y)));
        }

        return false;
	}

    /// <summary>
    /// Counts one more correct tile of brush, which must be non-zero and present in the level, then
    /// sends color and level completion events.
    /// </summary>
    public void RefreshLevelFinished(ZPixelLevel level, short brush)
    {
        GetEventComp().Send((ZGameEvent) PixelLevelEvents.LevelNOStart.Create(false));
        if (level.CorrectPaintOneTile(brush))
        {
            GetEventComp().Send((ZGameEvent) PixelLevelEvents.ColorFinished.Create(brush, true));
        }

        if (level.LevelFinished())
        {
            GetEventComp().Send((ZGameEvent)PixelLevelEvents.LevelFinished.Create(true));
           
            int id = PixelLevelNameToID(level.LevelId);

            // Each of the first three images ever finished logs its own event. The count is read
            // before SetFinishedImage raises it, so a prior count of 0 ends the name in 1 and a
            // count of 2 ends it in 3.
            if (!Singleton<ZGameRuntime>.Instance.userData.IsImageFinished(id))
            {
                int count = Singleton<ZGameRuntime>.Instance.userData.AccumulateFinishedImageCount();
                if (count <= 2)
                {
                    Singleton<ZTrackingManager>.Instance.LogFreshUserEvent("finish_image_" + (count + 1));
                }
                Singleton<ZGameRuntime>.Instance.userData.SetFinishedImage(id);
            }
        }
    }

	public int HistoryCount(string levelId){
		if (mSave.ContainsKey (levelId)) {
			return mSave [levelId].history.Count;
		}
		return 0;
	}

	/// <summary>
	/// levelId must have a save and index must be below HistoryCount.
	/// </summary>
	public int GetHistoryUnsafe(string levelId, int index){
		return mSave [levelId].history[index];
    }

    /// <summary>
    /// Returns the flattened index of the first saved tile, in dictionary order, whose stored value
    /// differs from its target. Erased tiles over a non-zero target count as differing. Returns -1
    /// when there is none or no save.
    /// </summary>
    public int GetEraserBrushIndex(ZPixelLevel level)
    {
        if (mSave.ContainsKey(level.LevelId))
        {
            foreach (var item in mSave[level.LevelId].image)
            {
                int x, y;
                Singleton<ZPixelLevelManager>.Instance.PaintDataIndexToCoordinate(level, item.Key, out x, out y);
                if (level.GetBrush(x, y) != item.Value)
                {
                    return item.Key;
                }
            }
        }
        return -1;
    }

	public void OnCheat(ZPixelLevel level){
		if (!mSave.ContainsKey (level.LevelId)) {
			mSave [level.LevelId] = new PixelSave ();
			mSave[level.LevelId].uuid = level.UUID;
        }

        // History is rebuilt from scratch with every non-zero tile.
        mSave [level.LevelId].history.Clear ();

		for (int i = 0; i < level.Width; i++) {
			for (int j = 0; j < level.Height; j++) {
				short b = level.GetBrush (i, j);
				if (b != 0) {
					// Read before the image is overwritten, so tiles already correct are not
					// counted twice.
					bool painted = GetUserPaintColor (level, i, j) == b;
					mSave [level.LevelId].history.Add (PaintDataIndex(level, i, j));
					mSave[level.LevelId].image[PaintDataIndex(level, i, j)] = level.GetBrush(i, j);
					if(!painted && level.CorrectPaintOneTile(b)){
						GetEventComp().Send((ZGameEvent)PixelLevelEvents.ColorFinished.Create(b, true));
					}
					if(level.LevelFinished()){
						GetEventComp().Send((ZGameEvent)PixelLevelEvents.LevelFinished.Create(true));
					}
					Singleton<ZImageListManager> .Instance.UpdatePaintedImage (PixelLevelNameToID(level.LevelId));	
                }
            }
        }
        // Marks the image finished directly, without the tracking done in RefreshLevelFinished.
        Singleton<ZGameRuntime>.Instance.userData.SetFinishedImage(PixelLevelNameToID(level.LevelId));
        mDirtyMap[level.LevelId] = true;
		Singleton<ZGameScene>.Instance.Redraw (1.0f, true);
	}

	void Update(){

		mSaveTimer += Time.deltaTime;
		// Only levels in mPixelLevels are written. The dirty flag is reset after each attempt,
		// whether or not a file was written.
		if (mSaveTimer >= SaveInterval) {
			mSaveTimer = 0;
			for(int i = 0; i < mPixelLevels.Count; i++){
				string key = mPixelLevels [i].LevelId;
				if (mDirtyMap.ContainsKey(key) && mDirtyMap [key] == true) {
					if (mSave.ContainsKey (key)) {
						// File layout is a 4-byte version followed by the serialized save, at
						// persistentDataPath/id.bytes.
						FileStream fs = File.Create (Application.persistentDataPath + "/" + key + ".bytes");
						try{
							byte[] version = BitConverter.GetBytes(ZPixelLevelManager.DATA_VERSION);
							fs.Write(version, 0, 4);
			                BinaryFormatter formatter = new BinaryFormatter();
			                formatter.Serialize(fs, mSave[key]);
			                fs.Flush();
			            }
			            catch (Exception e) {
				            Debug.LogError ("Serialize save error " + e.Message);
						} finally {
							if(fs != null){
								fs.Close ();
							}
			            }
			        }
			        mDirtyMap [key] = false;
			    }
			}
		}
	}
}
