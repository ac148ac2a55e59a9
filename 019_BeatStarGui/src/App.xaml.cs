using System;
using System.IO;
using System.Windows;
using AbCommons.Factories;
using AbCommons.Helper;
using AbCommons.Models;
using AbDefault;
using AbLanguage.Model;
using AbLog;
using PrinoTia;
using BeatStar.Gui.Helper;
using BeatStar.Gui.Model;
using BeatStar.Gui.ViewModel.ViewModels.ContentViewModels;
using BeatStar.Gui.ViewModel.ViewModels.ContentViewModels.PlayerViewModels;

namespace BeatStar.Gui
{
	/// <summary>
	/// Interaction logic for App.xaml
	/// </summary>
	public partial class App : AbstractApplication
	{
		/// <summary>
		/// Handles the app settings.
		/// </summary>
		public static Settings Settings { get; private set; }

		/// <summary>
		/// The splash screen is switched off, so the resource path below is never needed and
		/// returns null.
		/// </summary>
		protected override bool IsSplashScreenEnabled => false;

		/// <summary>
		/// Gets the path of the splash screen resource.
		/// </summary>
		/// <returns></returns>
		protected override string GetSplashScreenResourcePath()
		{
			return null;
		}

		/// <summary>
		/// Creates the app information.
		/// </summary>
		/// <returns></returns>
		protected override AppInformation CreateAppInformation()
		{
			// The feature flags set below overwrite whatever the stored properties produce, so
			// they always decide purpose and features.
			var appInformation =
				EvaluateCompilerFeatureFlags(
					AppInformationFactory.Create(BeatStar.Gui.Properties.Settings.Default.Properties, null));
			return appInformation;
		}

		/// <summary>
		/// Create the application's main window
		/// </summary>
		protected override Window CreateMainWindow()
		{
			return new View.Windows.MainWindow();
		}

		/// <summary>
		/// Initializes the ISettings singleton.
		/// </summary>
		/// <param name="appInformation"></param>
		/// <returns>An ISettings singleton</returns>
		protected override ISettings InitializeSettings(AppInformation appInformation)
		{
			var applicationJsonSettingsPath = ApplicationPathHelper.GetApplicationJsonSettingsPath(appInformation);
			// Load only when the file exists. A first run, or a deleted file, starts from default
			// values instead.
			if (File.Exists(applicationJsonSettingsPath))
			{
				Settings = Settings.Load(applicationJsonSettingsPath);
			}
			else
			{
				Settings = new Settings();
				Settings.SetDefaultValues();
			}

			// Save settings path which is later used to save on manual new settings save
			Settings.SetFilePath(ApplicationPathHelper.GetApplicationJsonSettingsPath(appInformation));

			return Settings;
		}

		/// <summary>
		/// Executes on application exit.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected override void OnExit(object sender, ExitEventArgs e)
		{
			// Tell mediator colleagues about shutdown before the base exit runs, while the
			// application and its services still exist.
			Patterns.Mediator.Instance.NotifyColleagues(Patterns.MediatorToken.ApplicationShutdown);
			base.OnExit(sender, e);
		}

		/// <summary>
		/// Initialize application.
		/// </summary>
		protected override void AppInitialization()
		{
			switch (Environment.OSVersion.Platform)
			{
				case PlatformID.Win32S:
				case PlatformID.Win32Windows:
				case PlatformID.Win32NT:
					// Native libraries are loaded from a subfolder that matches process bitness.
					// For example, a 64-bit process uses "<application path>\x64".
					InteropHelper.RegisterLibrariesSearchPath(
						$@"{ApplicationPathHelper.GetApplicationPath()}\{(Environment.Is64BitProcess ? "x64" : "x86")}");
					break;
				case PlatformID.Unix:
				case PlatformID.MacOSX:
					// If LD_LIBRARY_PATH is unset, the value passed here is null. Platforms not
					// listed register no search path.
					InteropHelper.RegisterLibrariesSearchPath(
						Environment.GetEnvironmentVariable("LD_LIBRARY_PATH"));
					break;
			}
		}

		/// <summary>
		/// Evaluates the feature flags in order to set the compiler feature flags.
		/// </summary>
		/// <param name="appInformation"></param>
		/// <returns></returns>
		private static AppInformation EvaluateCompilerFeatureFlags(AppInformation appInformation)
		{
			// These values are fixed at build time and take precedence over the settings-derived
			// information.
			appInformation.Purpose = Purpose.Commercial;
			appInformation.Features.LiteRegistration = false;
			appInformation.Features.Advertisements = false;
			appInformation.Features.TipScreen = false;
			appInformation.Features.Expires = false;

			return appInformation;
		}
	}
}
