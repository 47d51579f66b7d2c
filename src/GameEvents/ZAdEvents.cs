using UnityEngine;
using UnityEngine.UI;

namespace GameEvents {
    /// *************** Events for Ad Config ********** BEGIN
    /// <summary>
    /// Event Occurred when we finish our largest range of Ad unit re-build
    /// </summary>
    public class ZAdConfigReBuilt : ZGameEventBase<ZAdConfigReBuilt> {
        /// <summary>
        /// Config that was just rebuilt, carried to listeners of this event.
        /// </summary>
        public ZAdConfig rebuiltConfig;

        public static ZAdConfigReBuilt Create(ZAdConfig adConfig) {
            var e = Create();
            e.rebuiltConfig = adConfig;
            return e;
        }
    }

    /// <summary>
    /// Event Occurred When we adjusted ad configs according to situation
    /// </summary>
    public class ZAdConfigAdjusted : ZGameEventBase<ZAdConfigAdjusted> {
        /// <summary>
        /// Config after adjustment, carried to listeners of this event.
        /// </summary>
        public ZAdConfig adjustedConfig;

        public static ZAdConfigAdjusted Create(ZAdConfig adConfig) {
            var e = Create();
            e.adjustedConfig = adConfig;
            return e;
        }
    }

    /// *************** Events for Ad Config ********** END

    /// *************** Events for when ad disabled by purchase ********** BEGIN
    public class ZAdDisableEvent : ZGameEventBase<ZAdDisableEvent> {
    }
    /// *************** Events for when ad disabled by purchase ********** END

    /// *************** Event for Inter Ad ********** BEGIN
    public class ZAdShowInterEvent : ZGameEventBase<ZAdShowInterEvent> {

        /// <summary>
        /// Defaults to a non-forced show; the one-argument Create keeps this default.
        /// </summary>
        public ZAdShowInterEvent () {
            ForceShow = false;
        }
		
		/// <summary>
		/// 是否强制展现
		/// </summary>
        public bool ForceShow {
            get;
            set;
        }

        public string AdSlot {
            get;
            set;
        }
        /// <summary>
        /// Creates an interstitial request for the given slot without forcing it.
        /// </summary>
        public static ZAdShowInterEvent Create(string adSlot) {
            var e = Create();
            e.AdSlot = adSlot;
            return e;
        }
        /// <summary>
        /// Creates an interstitial request with an explicit force flag and slot.
        /// </summary>
        public static ZAdShowInterEvent Create (bool bForceShow, string adSlot) {
            var e = Create();
            e.ForceShow = bForceShow;
            e.AdSlot = adSlot;
            return e;
        }

    }
    public class ZAdInterClosedEvent : ZGameEventBase<ZAdInterClosedEvent> {
    }
    /// *************** Event for Inter Ad ********** END


    /// *************** Event for Banner Ad ********** BEGIN
    public class ZAdShowBannerEvent : ZGameEventBase<ZAdShowBannerEvent> {

        public ZAdShowBannerEvent() {
            ForceShow = false;
        }

		/// <summary>
		/// 是否强制展现
		/// </summary>
		public bool ForceShow {
			get;
			set;
		}
			
		/// <summary>
		/// Creates a banner show request with an explicit force flag.
		/// </summary>
		public static ZAdShowBannerEvent Create (bool bForceShow) {
            var e = Create();
            e.ForceShow = bForceShow;
            return e;
        }
    }
    /// <summary>
    /// Hide request for the banner; ForceShow keeps the same name as on the show event.
    /// </summary>
    public class ZAdHideBannerEvent : ZGameEventBase<ZAdHideBannerEvent> {
        public ZAdHideBannerEvent() {
            ForceShow = false;
        }
		
		/// <summary>
		/// 是否强制展现
		/// </summary>
		public bool ForceShow {
            get;
            set;
        }

        public static ZAdHideBannerEvent Create(bool bForceShow) {
            var e = Create();
            e.ForceShow = bForceShow;
            return e;
        }
    }
    /// *************** Event for Banner Ad ********** END

    /// *************** Event for Reward Ad ********** BEGIN
    public class ZRewardAdClosed : ZGameEventBase<ZRewardAdClosed> {
    }
    public class ZRewardAdLoaded : ZGameEventBase<ZRewardAdLoaded>
    {
    }
    /// *************** Event for Reward Ad ********** END
    public class BannerState : ZGameEventBase<BannerState>
    {
        /// <summary>
        /// True when a banner item reported it was shown, false when it reported it was hidden.
        /// </summary>
        public bool show = false;

        public static BannerState Create(bool show)
        {
            var e = Create();
            e.show = show;
            return e;
        }
    }

}
