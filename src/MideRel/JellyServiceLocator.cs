/*
 * Static entry point that creates one JBIocContainer in its static constructor and registers the
 * services. File caching and Facebook get a web or mobile implementation depending on
 * RuntimePlatformHelper.IsWeb, and texture utilities and the two spin controllers are registered
 * too. Each service property calls IocContainer.Get. Since the container caches what it builds,
 * every read returns the same instance, created on first access.
 */
#region Using Statements
using TraceUtils;
using MideRel.Ioc;
using MideRel.FacebookConnector;
using MideRel.FacebookConnector.Concrete;
using MideRel.Logs;
using PirateKings.Game.AutoSpin;
using PirateKings.Game.FastSpin;
using PirateKings.Managers.Caching;
using PirateKings.Managers.Helpers;
using PirateKings.MideRel.Textures;
#endregion

namespace MideRel {
	public static class JellyServiceLocator {

		#region Properties
		/// <summary>
		/// Assigned once in the static constructor, after the file cache, Facebook and texture
		/// registrations and before RegisterModules.
		/// </summary>
		public static readonly TraceLogManager TraceLogManager;

		public static IIocContainer IocContainer {
			get;
			private set;
		}

		public static AbstractFacebookConnector FB {
			get {
				return IocContainer.Get<AbstractFacebookConnector>();
			}
		}

		public static IAutoSpinController AutoSpinController {
			get {
				return IocContainer.Get<IAutoSpinController>();
			}
		}

		public static IFastSpinController FastSpinController {
			get {
				return IocContainer.Get<IFastSpinController>();
			}
		}

		public static ITextureUtils TextureUtils {
			get {
				return IocContainer.Get<ITextureUtils>();
			}
		}

		public static IFileCacheManager FileCacheManager {
			get {
				return IocContainer.Get<IFileCacheManager>();
			}
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Runs once, before the first use of any member of this class. If it throws, the type
		/// stays unusable for the rest of the process.
		/// </summary>
		static JellyServiceLocator() {
			IocContainer = new JBIocContainer();

			RegisterFileCacheManager();
			RegisterFacebook();
			RegisterTextureUtils();
			TraceLogManager = new TraceLogManager();

			RegisterModules();
		}

		/// <summary>
		/// Public so the spin controllers can be registered again. Doing so drops their cached
		/// instances, and the next property read builds new ones.
		/// </summary>
		public static void RegisterModules() {
			IocContainer.Register<IAutoSpinController, AutoSpinController>();
			IocContainer.Register<IFastSpinController, FastSpinController>();
		}

		#endregion

		#region Private Methods

		#region Boot
		private static void RegisterFileCacheManager() {
			// Web builds get the web implementation, and every other platform gets the mobile one.
			if (RuntimePlatformHelper.IsWeb) {
				IocContainer.Register<IFileCacheManager, WebFileCacheManager>();
				return;
			}
			IocContainer.Register<IFileCacheManager, MobileFileCacheManager>();
		}

		private static void RegisterTextureUtils() {
			IocContainer.Register<ITextureUtils, TextureUtils>();
		}
		#endregion


		// facebook

		public static void RegisterFacebook() {
			JalsaVio.Log( "JellyServiceLocator: Instantiating concrete FB implementation for: {0}", JalsaVio.LogLevelType.Trace, RuntimePlatformHelper.IsWeb ? "Web" : "Mobile" );
			if (RuntimePlatformHelper.IsWeb) {
				IocContainer.Register<AbstractFacebookConnector, WebFacebookConnector>();
				return;
			}
			IocContainer.Register<AbstractFacebookConnector, MobileFacebookConnector>();
		}
		#endregion
	}
}
