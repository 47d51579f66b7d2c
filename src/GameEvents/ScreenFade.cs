namespace GameEvents {
	/// <summary>
	/// Screen fade in/out the entire game screen.
	/// </summary>
	public class ScreenFade : ZGameEventBase<ScreenFade> {
		public bool fadeIn;
		public System.Action callBack;

		/// <summary>
		/// Every field is overwritten after the shared Create, so a reused instance keeps no fadeIn
		/// or callBack from an earlier send.
		/// </summary>
		public static ScreenFade Create(bool fadeIn,System.Action callBack) {
			var result = ZGameEventBase<ScreenFade>.Create();
			result.fadeIn = fadeIn;
			result.callBack = callBack;
			return result;
		}
	}

	/// <summary>
	/// Loading fade only fadeout,
	/// when the game finish init load all information.
	/// </summary>
	public class LoadingFade : ZGameEventBase<LoadingFade> {
		public bool fadeIn;
		public System.Action callBack;

		/// <summary>
		/// Same shape as ScreenFade; handlers tell the two apart only by event type, not by any
		/// field.
		/// </summary>
		public static LoadingFade Create(bool fadeIn, System.Action callBack) {
			var result = ZGameEventBase<LoadingFade>.Create();
			result.fadeIn = fadeIn;
			result.callBack = callBack;
			return result;
		}
	}

	public class RateApp : ZGameEventBase<RateApp> {
		
	}

	public class VideoLevelUnlocked: ZGameEventBase<VideoLevelUnlocked> {
		public int id;

		/// <summary>
		/// id is the image id whose video lock is lifted.
		/// </summary>
		public static VideoLevelUnlocked Create(int id) {
			var result = ZGameEventBase<VideoLevelUnlocked>.Create();
			result.id = id;
			return result;
		}
	}
}
