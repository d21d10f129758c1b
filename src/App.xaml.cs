/*
 * Prepares the application at startup: it creates the app folders, points the activation manager
 * at its file and a base URL decrypted at runtime, sets an empty exam selection, loads settings
 * and joins the command-line arguments. Unhandled exceptions on the UI thread are packed with
 * version, culture, activation id, product code name and those arguments, sent as a report and
 * marked handled. Settings are saved on exit. ReloadSkins rebuilds the application's merged
 * resource dictionaries from a fixed list of XAML files for the current theme, and runs on every
 * ThemeChanged event.
 */
using Simulator.ServiceClasses;
using Simulator.DataClasses;
using System;
using System.Windows;
using System.Reflection;
using System.Globalization;

namespace Simulator
{
    public partial class App : Application
    {
        /// <summary>
        /// Holds the arguments joined by single spaces, or stays empty when none are given; every
        /// error report carries it.
        /// </summary>
        public string CommandLineArgs = "";
        public DataClasses.UserWorker user = null;

		void Application_Startup(object sender, StartupEventArgs e)
		{
			AppPaths.EnsureFolders();

			ActivationManager.ActivationFilePath = AppPaths.AppFilePath;
			// The endpoint is stored encrypted and is decrypted only here, at startup.
			ActivationManager.BaseUrl = StringHelpers.DecryptAes("hxG5Pak6M/ap11Jrq+7jBFKy2dxYoW2/sRbjzHK7TAAPLBfw6dQGd9WLfgcCy4lg");

			ExamViewModel.Instance.SelectedCourse = new Exam();

			// From here on, unhandled UI-thread exceptions go to the report handler below instead
			// of ending the process.
			Application.Current.DispatcherUnhandledException += Current_DispatcherUnhandledException;

			AppSettings.GetInstance();
			// Any theme change rebuilds every skin dictionary; the event arguments are ignored.
			AppSettings.ThemeChanged += (settingsSender, args) => ReloadSkins();

            if (e.Args.Length > 0)
            {
                // Example: arguments "a" and "b c" become "a b c " and then "a b c" after Trim, so
                // the original argument boundaries are lost.
                foreach (string arg in e.Args) CommandLineArgs += arg + " ";
                CommandLineArgs = CommandLineArgs.Trim();
            }
        }

        private void Current_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            // The activation id is fetched when the error happens, not cached at startup.
            ErrorReport report = new ErrorReport(CommandLineArgs, e.Exception)
            {
                Version = Assembly.GetExecutingAssembly().GetName().Version.ToString(),
                Language = CultureInfo.CurrentCulture.Name,
                ActivationId = ActivationManager.GetInstance().GetActivationId(),
                ProductCodeName = Simulator.Properties.Resources.AppCodeName
            };
            ReportSender.SendReport(report);
            // Marking the exception handled keeps the application running after the report is
            // sent.
            e.Handled = true;
        }

		void Application_Exit(object sender, ExitEventArgs e)
		{
			// Settings are written only through this exit event.
			AppSettings.GetInstance().Save();
		}

        public Version GetVersion()
        {
            return Assembly.GetExecutingAssembly().GetName().Version;
        }

		public void ReloadSkins()
		{
			// Relative paths, resolved as relative URIs. The light and dark lists differ only in
			// their colours file.
			const string PalettePath = @"UI Skins/Common/Palette.xaml";
			const string SizesPath = @"UI Skins/Common/Sizes.xaml";

			const string LightColorsPath = @"UI Skins/Light/Colors.xaml";
			const string DarkColorsPath = @"UI Skins/Dark/Colors.xaml";

			const string BottomBarsPath = @"UI Skins/Controls/BottomBars.xaml";
			const string ButtonsPath = @"UI Skins/Controls/Buttons.xaml";
			const string TopBarsPath = @"UI Skins/Controls/TopBars.xaml";
			const string TooltipPath = @"UI Skins/Controls/Tooltip.xaml";
			const string RadioButtonPath = @"UI Skins/Controls/RadioButton.xaml";
			const string CheckBoxPath = @"UI Skins/Controls/CheckBox.xaml";
			const string HyperlinksPath = @"UI Skins/Controls/Hyperlinks.xaml";
			const string LabelsPath = @"UI Skins/Controls/Labels.xaml";
			const string TextBlocksPath = @"UI Skins/Controls/TextBlocks.xaml";
			const string ListBoxPath = @"UI Skins/Controls/ListBox.xaml";
			const string ListViewPath = @"UI Skins/Controls/ListView.xaml";
			const string TextBoxesPath = @"UI Skins/Controls/TextBoxes.xaml";
			const string ProgressBarPath = @"UI Skins/Controls/ProgressBar.xaml";
			const string GridSplittersPath = @"UI Skins/Controls/GridSplitters.xaml";
			const string TabControlPath = @"UI Skins/Controls/TabControl.xaml";
			const string MenusPath = @"UI Skins/Controls/Menus.xaml";
			const string ScrollBarsPath = @"UI Skins/Controls/ScrollBars.xaml";
			const string SliderPath = @"UI Skins/Controls/Slider.xaml";
			const string FlowDocumentScrollViewerPath = @"UI Skins/Controls/FlowDocumentScrollViewer.xaml";

			// Palette, sizes and colours come before the control styles. When two WPF merged
			// dictionaries share a key, the later one wins.
			string[] lightSkins = new string[]
			{
				PalettePath,
				SizesPath,

				LightColorsPath,
				
				BottomBarsPath,
				ButtonsPath,
				TopBarsPath,
				TooltipPath,
				RadioButtonPath,
				CheckBoxPath,
				HyperlinksPath,
				LabelsPath,
				TextBlocksPath,
				ListBoxPath,
				ListViewPath,
				TextBoxesPath,
				ProgressBarPath,
				GridSplittersPath,
				TabControlPath,
				MenusPath,
				ScrollBarsPath,
				SliderPath,
				FlowDocumentScrollViewerPath,
			};

			string[] darkSkins = new string[]
			{
				PalettePath,
				SizesPath,

				DarkColorsPath,
				
				BottomBarsPath,
				ButtonsPath,
				TopBarsPath,
				TooltipPath,
				RadioButtonPath,
				CheckBoxPath,
				HyperlinksPath,
				LabelsPath,
				TextBlocksPath,
				ListBoxPath,
				ListViewPath,
				TextBoxesPath,
				ProgressBarPath,
				GridSplittersPath,
				TabControlPath,
				MenusPath,
				ScrollBarsPath,
				SliderPath,
				FlowDocumentScrollViewerPath,
			};

			// Clearing first keeps the dictionaries of the old theme from staying merged under the
			// new ones.
			try { Current.Resources.MergedDictionaries.Clear(); } catch { }
			// A theme that is neither Light nor Dark leaves the dictionaries cleared.
			if (AppSettings.GetInstance().Theme == AppSettings.ThemeMode.Light)
			{
				foreach (string skin in lightSkins)
				{
					try
					{
						// A dictionary that fails to load is skipped silently, and the rest are
						// still added.
						Current.Resources.MergedDictionaries.Add(new ResourceDictionary { Source = new Uri(skin, UriKind.Relative) });
					}
					catch { }
				}
			}
			else if (AppSettings.GetInstance().Theme == AppSettings.ThemeMode.Dark)
			{
				foreach (string skin in darkSkins)
				{
					try
					{
						Current.Resources.MergedDictionaries.Add(new ResourceDictionary { Source = new Uri(skin, UriKind.Relative) });
					}
					catch { }
				}
			}
		}
    }
}
