/*
 * Sizes a grid of level cells to fit a UI rectangle, maps screen touches to cells, and sends paint
 * or erase requests to ZPixelLevelManager before telling ZGridMesh to recolor. It also replays a
 * level's recorded paint history in Update, revealing cells in batches. While a replay runs, Init,
 * Redraw, ClickOn, PaintOn and most of CopyShape do nothing. Init must run before the touch and
 * paint methods, because they read _level and _gridMesh. When replay ends on a finished level,
 * Update makes the grid pulse by shrinking the cached rect's size for one CopyShape call and then
 * restoring it.
 */
using UnityEngine;
using System.Collections.Generic;

public class ZGameScene : Singleton<ZGameScene> {
    private ZGridMesh _gridMesh;
    /// <summary>
    /// _corners takes the sample rect's corners, which CopyShape passes to ScreenToWorldPoint as
    /// screen positions. _worldCorners keeps the results in GetWorldCorners order (bottom-left,
    /// top-left, top-right, bottom-right) so GetCenterPosition can read them later.
    /// </summary>
    private Vector3[] _corners;
    private Vector3[] _worldCorners;

    public ZMagnifyingGlass glass;

    private ZPixelLevel _level;

    /// <summary>
    /// Replay state: the flag gates the public methods, _historyTimer adds up frame time against
    /// _historyPlayInterval, and _historyIndex is the next history entry to reveal.
    /// </summary>
    private bool _playingHistory;
    private float _historyTimer;
    private int _historyIndex;

    /// <summary>
    /// _historySet holds the paint-data indices the running replay has revealed so far.
    /// PaintHistory rebuilds _tempSet instead, so taking a snapshot leaves the replay's set
    /// untouched.
    /// </summary>
    private HashSet<int> _historySet = new HashSet<int>();
    private HashSet<int> _tempSet = new HashSet<int>();

    private float _historyPlayInterval;
    private int _historyPlayBatch;

    /// <summary>
    /// Pulse phase. BIG lowers _incrementValue, so the grid grows, until the value reaches 0. SMALL
    /// raises it, so the grid shrinks, until it reaches the cap set by coefficient.
    /// </summary>
    private enum ScaleType
    {
        NONE,
        BIG,
        SMALL
    }

    private ScaleType _scaleType;


    private RectTransform _rectTransform;

    /// <summary>
    /// _increment turns the pulse on. _incrementValue is the number of UI units taken off the
    /// cached rect's width and height in SetScale.
    /// </summary>
    private bool _increment;
    private float _incrementValue;

    /// <summary>
    /// Cap on _incrementValue as a fraction of the rect width: a 600-wide rect pulses by up to 30
    /// units.
    /// </summary>
    private float coefficient=0.05f;
    void Awake()
    {
        // Buffers are allocated once here and reused by every CopyShape call.
        _corners = new Vector3[4];
        _worldCorners = new Vector3[4];
    }

    public void Init(ZPixelLevel level)
    {
        // Init is ignored during replay, so the level and mesh cannot change while the replay
        // reads them.
        if (_playingHistory)
        {
            return;
        }
        _level = level;
        _gridMesh = GetComponent<ZGridMesh>();
        _gridMesh.Init(_level);
    }

    public void CopyShape(RectTransform sample)
    {

        // Only the first rect passed in is kept; SetScale and ChangeisIncrement reshape against it
        // later, even when the method returns early during replay.
        if (_rectTransform == null)
        {
            _rectTransform = sample;
        }

        if (_playingHistory)
        {
            return;
        }
        sample.GetWorldCorners(_corners);
        for (int i = 0; i < _corners.Length; ++i)
        {
            _worldCorners[i] = Camera.main.ScreenToWorldPoint(_corners[i]);
            _worldCorners[i].z = 0;
        }

        // Corner 1 is top-left and corner 3 is bottom-right, so these give the rect's world height
        // and width.
        float height = _worldCorners[1].y - _worldCorners[0].y;
        float width = _worldCorners[3].x - _worldCorners[0].x;

        //world pixel length
        float pixelLength = Mathf.Min(width / _level.Width, height / _level.Height);

        // Using the smaller ratio keeps the whole grid inside the rect. For example, a 6×8 world
        // rect and a 30×20 level give min(0.2, 0.4) = 0.2, which makes a 6×4 grid. One local unit
        // is one cell, which the pixel-index methods rely on.
        transform.localScale = new Vector3(pixelLength, pixelLength, 0);

        // ZGridMesh places its vertices from local (0,0) upward, so anchoring at the bottom-left
        // corner aligns the grid's origin with the rect's bottom-left.
        transform.position = _worldCorners[0];
    }

    public Vector3 GetCenterPosition()
    {
        // Returns the midpoint of the last copied rect, not of the grid, which can be narrower
        // along one axis. Before Init it returns zero.
        if(_level !=null){
            return Vector3.Lerp(_worldCorners[0], _worldCorners[2], 0.5f);
        }

        return Vector3.zero;
    }

    public Vector2 GetMapSize()
    {
        if (_level != null)
        {
            return new Vector2(_level.Width, _level.Height);
        }

        return Vector2.zero;
    }

    public ZPixelLevel CurrentLevel {
		get {
			return _level;
		}
	}

    public void Redraw(float alpha, bool updateGlass)
    {
        if (_playingHistory)
        {
            return;
        }
        _gridMesh.Redraw(_level, alpha, updateGlass);
    }

    /// <summary>
    /// True when the cell's target brush is the selected brush and that brush is not 0. Off-grid
    /// cells give false.
    /// </summary>
    public bool IsClickCurrentBrush(PixelIndex index)
    {
        short currBrush = _level.CurrentBrush;
        if (!index.Valid(_level))
        {
            return false;
        }

        return _level.GetBrush(index.x, index.y) == currBrush && currBrush != 0;
    }

    /// <summary>
    /// True when the user's stored color equals the cell's target brush, meaning the cell is
    /// painted correctly. Cells with brush 0 never count.
    /// </summary>
    public bool IsFinishedCurrentClickBrush(PixelIndex index)
    {
        if (!index.Valid(_level))
        {
            return false;
        }
        short brush = _level.GetBrush(index.x, index.y);
        return ZPixelLevelManager.Instance.GetUserPaintColor(_level, index.x, index.y) == brush && brush != 0;
    }

    /// <summary>
    /// Probes four neighbours, each offset by ImproveAreaRatio of a cell, in the order right, left,
    /// down, up. Returns the first one whose target is the selected brush, or the original index if
    /// none is. With a ratio of 0.3, a touch at local (4.8, 2.5) probes x = 5.1 first, so it lands
    /// in cell (5,2).
    /// </summary>
    PixelIndex AlculatePaintPixelIndex(PixelIndex index, Vector2 position)
    {
        PixelIndex pixelIndex;
        pixelIndex = Singleton<ZGameScene>.Instance.GetPixelIndexByScreenPos(position, 1, 0);
        if (Singleton<ZGameScene>.Instance.IsClickCurrentBrush(pixelIndex))
        {
            return  pixelIndex;
        }

        pixelIndex = Singleton<ZGameScene>.Instance.GetPixelIndexByScreenPos(position, -1, 0);
        if (Singleton<ZGameScene>.Instance.IsClickCurrentBrush(pixelIndex))
        {
            return pixelIndex;
        }

        pixelIndex = Singleton<ZGameScene>.Instance.GetPixelIndexByScreenPos(position, 0, -1);
        if (Singleton<ZGameScene>.Instance.IsClickCurrentBrush(pixelIndex))
        {
            return pixelIndex;
        }

        pixelIndex = Singleton<ZGameScene>.Instance.GetPixelIndexByScreenPos(position, 0, 1);
        if (Singleton<ZGameScene>.Instance.IsClickCurrentBrush(pixelIndex))
        {
            return pixelIndex;
        }

        return index;
    }

    /// <summary>
    /// Same probe order as AlculatePaintPixelIndex, but it returns the first neighbour that is not
    /// correctly painted. Off-grid neighbours count as not finished, so near the edge the result
    /// can be invalid, and the caller's Valid check then rejects it.
    /// </summary>
    PixelIndex AlculateEraserPixelIndex(PixelIndex index, Vector2 position) { 
        PixelIndex pixelIndex;        
        pixelIndex = Singleton<ZGameScene>.Instance.GetPixelIndexByScreenPos(position, 1, 0);
        if (!Singleton<ZGameScene>.Instance.IsFinishedCurrentClickBrush(pixelIndex))
        {
            return pixelIndex;
        }

        pixelIndex = Singleton<ZGameScene>.Instance.GetPixelIndexByScreenPos(position, -1, 0);
        if (!Singleton<ZGameScene>.Instance.IsFinishedCurrentClickBrush(pixelIndex))
        {
            return pixelIndex;
        }

        pixelIndex = Singleton<ZGameScene>.Instance.GetPixelIndexByScreenPos(position, 0, -1);
        if (!Singleton<ZGameScene>.Instance.IsFinishedCurrentClickBrush(pixelIndex))
        {
            return pixelIndex;
        }

        pixelIndex = Singleton<ZGameScene>.Instance.GetPixelIndexByScreenPos(position, 0, 1);
        if (!Singleton<ZGameScene>.Instance.IsFinishedCurrentClickBrush(pixelIndex))
        {
            return pixelIndex;
        }

        return index;
    }

    /// <summary>
    /// A tap that misses a cell of the selected brush snaps to a matching neighbour. With brush 0,
    /// a tap on a correctly painted cell moves to a neighbour that is not. Returns false when
    /// nothing was written.
    /// </summary>
    public bool ClickOn(PixelIndex index, Vector2 position, float alpha)
    {
        if (_playingHistory)
        {
            return false;
        }

        if (_level.CurrentBrush != 0)
        {
            if (!IsClickCurrentBrush(index))
            {
                index = AlculatePaintPixelIndex(index, position);
            }
        }
        else
        {
            if (IsFinishedCurrentClickBrush(index))
            {
                index = AlculateEraserPixelIndex(index, position);
            }
        }

        // Snapping can produce an off-grid index, so validity is checked only after the neighbour
        // search.
        if (!index.Valid(_level))
        {
            return false;
        }

        // Writing the color a cell already holds is skipped, which also avoids a full mesh
        // recolor.
        if (ZPixelLevelManager.Instance.GetUserPaintColor(_level, index.x, index.y) == _level.CurrentBrush)
        {
            return false;
        }

        // Redraws with updateGlass true so UV channel 1 picks up the new cell state as well as the
        // vertex colors.
        bool hasPainted = ZPixelLevelManager.Instance.UserPaint(_level, index.x, index.y);
        _gridMesh.Redraw(_level, alpha, true);
		return hasPainted;
    }

    /// <summary>
    /// Drag version of ClickOn: same snapping and checks, but the UserPaint result is not reported.
    /// </summary>
    public void PaintOn(PixelIndex index, Vector2 position, float alpha)
    {
        if (_playingHistory)
        {
            return;
        }

        if (_level.CurrentBrush != 0)
        {
            if (!IsClickCurrentBrush(index))
            {
                index = AlculatePaintPixelIndex(index, position);
            }
        }
        else
        {
            if (IsFinishedCurrentClickBrush(index))
            {
                index = AlculateEraserPixelIndex(index, position);
            }
        }

        if (!index.Valid(_level))
        {
            return ;
        }

        if (ZPixelLevelManager.Instance.GetUserPaintColor(_level, index.x, index.y) == _level.CurrentBrush)
        {
            return ;
        }

        ZPixelLevelManager.Instance.UserPaint(_level, index.x, index.y);
        _gridMesh.Redraw(_level, alpha, true);
    }

    /// <summary>
    /// Starts a replay only if history exists. It greys the grid and then lets Update reveal the
    /// entries in order.
    /// </summary>
    public void PlayHistory()
    {
        int count = ZPixelLevelManager.Instance.HistoryCount(_level.LevelId);

        if (count <= 0)
        {
            return;
        }

        _playingHistory = true;
        _historyTimer = 0;
        _historyIndex = 0;
        _historySet.Clear();
        _gridMesh.ToInitGray(_level);

        _historyPlayBatch = 1;
        _historyPlayInterval = 0.01f;
        float totalPlayTime = _historyPlayInterval * count;
        // At 0.01 s per entry, a replay longer than 6 s is batched to about 600 steps. For
        // example, 3000 entries give 30 s, so the batch is 5. With fewer than 600 entries the
        // batch stays at 1.
        if (totalPlayTime >= 6)
        {
            _historyPlayBatch = count / 600;
        }
    }

    public void StopPlayHistory()
    {
        _playingHistory = false;
    }

    /// <summary>
    /// Estimated replay length times fps. For example, 3000 entries at batch 5 and 0.01 s take 6 s,
    /// which is 72 frames at 12 fps. Returns 0 until PlayHistory has set a batch.
    /// </summary>
    public int GetFrameCountOfFPS(int fps)
    {
        if (_historyPlayBatch <= 0) return 0;

        int count = ZPixelLevelManager.Instance.HistoryCount(_level.LevelId);
        float totalPlayTime = ((float)count / (float)_historyPlayBatch) * _historyPlayInterval;
        return Mathf.RoundToInt(totalPlayTime * fps);
    }

    public PixelIndex GetPixelIndexByScreenPos(Vector2 pos)
    {
        Vector3 worldPos = Camera.main.ScreenToWorldPoint(pos);
        Vector3 localPos = transform.InverseTransformPoint(worldPos);
        // Local units are cells, so truncation gives the cell column and row. Casting rounds
        // toward zero, so a local x between -1 and 0 also gives column 0.
        int x = (int)localPos.x;
        int y = (int)localPos.y;
        return new PixelIndex(x, y);
    }

    /// <summary>
    /// Shifts the local point by xDir and yDir times ImproveAreaRatio, in cell units, before
    /// truncating. The neighbour probes use this to widen the touch area.
    /// </summary>
    public PixelIndex GetPixelIndexByScreenPos(Vector2 pos ,int xDir ,int yDir) {
        float areaRatio = ZTableUtil.GameConfig().ImproveAreaRatio; 
        Vector3 worldPos = Camera.main.ScreenToWorldPoint(pos);
        Vector3 localPos = transform.InverseTransformPoint(worldPos);
        localPos.x += (xDir * areaRatio);
        localPos.y += (yDir * areaRatio);
        int x = (int)localPos.x;
        int y = (int)localPos.y;
        return new PixelIndex(x, y);
    }

    /// <summary>
    /// Inverse of GetPixelIndexByScreenPos: the +0.5 picks the cell's centre in local space, which
    /// is then mapped to screen coordinates.
    /// </summary>
    public Vector2 CenterOfTile(PixelIndex index)
    {
        Vector3 worldPos = transform.TransformPoint(new Vector3(index.x + 0.5f, index.y + 0.5f, 0));
        return Camera.main.WorldToScreenPoint(worldPos);
    }

    short GetPaintColorAtPos(Vector2 pos)
    {
        PixelIndex index = GetPixelIndexByScreenPos(pos);
        return ZPixelLevelManager.Instance.GetUserPaintColor(_level, index.x, index.y);
    }

    /// <summary>
    /// Shows the first round(ratio × count) history entries, for example 50 of 100 at a ratio of
    /// 0.5. It works whether or not a replay is running, and writes the mesh colors directly.
    /// </summary>
    public void PaintHistory(float ratio)
    {
        int count = ZPixelLevelManager.Instance.HistoryCount(_level.LevelId);
        _tempSet.Clear();
        
        int showCnt = (int)Mathf.RoundToInt(ratio * count);
        for (int i=0; i < showCnt; ++i) {
            int k = ZPixelLevelManager.Instance.GetHistoryUnsafe(_level.LevelId, i);
            _tempSet.Add(k);
        }

        _gridMesh.PlayHistory(_level, _tempSet);
    }

    /// <summary>
    /// Puts the running replay's view back onto the mesh after a snapshot from PaintHistory
    /// overwrote the colors.
    /// </summary>
    public void PaintPlayingHistory()
    {
        if (!_playingHistory)
        {
            return;
        }

        _gridMesh.PlayHistory(_level, _historySet);
    }

    void Update()
    {
        // Time.deltaTime × 60 moves _incrementValue by about one unit per frame at 60 fps. Each
        // phase flips when its limit is crossed, so the grid keeps pulsing while _increment stays
        // true.
        if (_increment)
        {
            switch (_scaleType)
            {
                case ZGameScene.ScaleType.BIG :
                    _incrementValue -= Time.deltaTime * 60;               
                    if (_incrementValue > 0) SetScale(); else _scaleType = ZGameScene.ScaleType.SMALL;
                    break;
                case ZGameScene.ScaleType.SMALL:
                    _incrementValue += Time.deltaTime * 60;
                    if (_incrementValue < (_rectTransform.sizeDelta.x * coefficient))
                        SetScale();
                    else  _scaleType = ZGameScene.ScaleType.BIG;
                    break;
            }
        }

        if (!_playingHistory)
        {
            return;
        }

        // The leftover time is kept between frames. At 30 fps, 0.033 s gives three steps and about
        // 0.003 s carries into the next frame.
        _historyTimer += Time.deltaTime;
        // The loop runs at most five steps per frame (i = 1 to 5), so a long frame cannot reveal
        // an unbounded number of batches.
        for (int i = 1; _historyTimer >= _historyPlayInterval && _playingHistory && i < 6 /*controlling fps*/; ++i)
        {
            _historyTimer -= _historyPlayInterval;

            int historyCount = ZPixelLevelManager.Instance.HistoryCount(_level.LevelId);

            // At the end, the replay stops, the pulse is enabled (this has an effect only on a
            // finished level), and the pulse phase is set to SMALL.
            if (_historyIndex >= historyCount)
            {
                _playingHistory = false;
                ChangeisIncrement = true;
                SvaeGameSceneParameter();
                ZLog("history play finished");
                return;
            }

            // Each step reveals up to _historyPlayBatch entries. The inner check stops the last
            // partial batch from reading past the end of the history.
            for (int j = 0; j < _historyPlayBatch; ++j)
            {
                if (_historyIndex < historyCount)
                {
                    int k = ZPixelLevelManager.Instance.GetHistoryUnsafe(_level.LevelId, _historyIndex++);
                    _historySet.Add(k);
                }
            }

            _gridMesh.PlayHistory(_level, _historySet);
        }
    }

    /// <summary>
    /// Takes effect only on a finished level. Turning the pulse off calls CopyShape with the
    /// unshrunk rect, so the grid returns to full size.
    /// </summary>
    public bool ChangeisIncrement
    {
        set
        {
            if (_level != null && _level.LevelFinished())
            {
                _increment = value;
                if (!_increment)
                { 
                    CopyShape(_rectTransform);
                }
            }
        }
    }

    /// <summary>
    /// Shrinks the cached rect by _incrementValue just long enough for CopyShape to measure it,
    /// then restores sizeDelta so the UI layout keeps its real size.
    /// </summary>
    void SetScale()
    {
        Vector2 temp = _rectTransform.sizeDelta;
        _rectTransform.sizeDelta = new Vector2(temp.x - _incrementValue, temp.y - _incrementValue);
        CopyShape(_rectTransform);
        _rectTransform.sizeDelta = temp;
    }

    /// <summary>
    /// Starting in SMALL makes the first pulse shrink the grid from its current size.
    /// </summary>
    void  SvaeGameSceneParameter()
    {
        _scaleType = ZGameScene.ScaleType.SMALL;
    }
}
