using UnityEngine;

namespace PixelLevelEvents {
	public class ColorFinished : ZGameEventBase<ColorFinished> {
		public short brush;
		public bool finished;

		/// <summary>
		/// finish tells whether this brush colour is now fully painted.
		/// </summary>
		public static ColorFinished Create(short brush, bool finish) {
			var result = ZGameEventBase<ColorFinished>.Create();
			result.brush = brush;
			result.finished = finish;
			return result;
		}
	}

	public class LevelEraserTip : ZGameEventBase<LevelEraserTip> {
		public PixelIndex pixelIndex;

		public static LevelEraserTip Create(PixelIndex index) {
			var result = ZGameEventBase<LevelEraserTip>.Create();
			result.pixelIndex = index;
			return result;
		}
	}


	public class LevelFinished : ZGameEventBase<LevelFinished> {
		public bool finished;

		public static LevelFinished Create(bool finish) {
			var result = ZGameEventBase<LevelFinished>.Create();
			result.finished = finish;
			return result;
		}
	}

	// enable or disable checking whether the level is started (starting progress / painting)
	// started of a level : 1) painting a pixel, or 2) long-press an non-painted cell
	// will be described by variable m_bLevelStarted
	public class LevelNOStart : ZGameEventBase<LevelNOStart> {
		/// <summary>
		/// true turns checking on; a level counts as started on the first painted pixel or a long
		/// press on an unpainted cell.
		/// </summary>
		public bool Enable;

		public static LevelNOStart Create(bool enabled) {
			var result = ZGameEventBase<LevelNOStart>.Create();
			result.Enable = enabled;
			return result;
		}
	}
		
	/// <summary>
	/// Refresh level item ,
	/// Change backColor and profress bar 
	/// </summary>
	public class RefreshLevelItem : ZGameEventBase<RefreshLevelItem> {

	}
}
