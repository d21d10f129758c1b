using System;
using Simulator.ServiceClasses;

namespace Simulator.DataClasses
{
	/// <summary>
	/// Application preferences with a lazily loaded shared instance; change events are static, so
	/// handlers stay attached when the instance is replaced.
	/// </summary>
	public class AppSettings : ObservableBase
	{
		public enum ThemeMode { Light = 0, Dark = 1 }
		public enum LayoutDirection { Horizontal = 0, Vertical = 1 }
		public enum FileSort { LAST_DATE = 0, EXAM_NUMBER = 1 }
		public static event EventHandler ThemeChanged;
		public static event EventHandler LayoutChanged;
		public static event EventHandler FullscreenChanged;
		private double _scale = 100.0;
		private LayoutDirection _layout = LayoutDirection.Vertical;
		private ThemeMode _theme = ThemeMode.Light;
		private FileSort _orderBy = FileSort.EXAM_NUMBER;

		[Newtonsoft.Json.JsonProperty(PropertyName = "window_state")]
		public int WindowState { get; set; } = 0;

		public AppSettings()
		{

		}
		private static AppSettings _instance;
		[Newtonsoft.Json.JsonIgnore]
		public static AppSettings Instance
		{
			get
			{
				// The first access creates the instance and loads it from disk.
				if (_instance == null) { _instance = new AppSettings(); _instance.Load(); }
				return _instance;
			}
		}
		public static AppSettings GetInstance() => Instance;


		private bool _fullscreen = false;

		public FileSort SortPreference { get; set; }

		/// <summary>
		/// scale settings
		/// </summary>
		[Newtonsoft.Json.JsonProperty(PropertyName = "scale")]
		public double Scale { get => this._scale; set => this.SetProperty<double>(ref this._scale, value, "Scale"); }


		/// <summary>
		/// layout settings
		/// </summary>
		[Newtonsoft.Json.JsonProperty(PropertyName = "layout")]
		public LayoutDirection Layout
		{
			get => _layout;
			set
			{
				// Layout and Theme raise their event and save even when the value is unchanged.
				this.SetProperty<LayoutDirection>(ref _layout, value, "Layout");
				LayoutChanged?.Invoke(this, null);
				this.Save();
			}
		}

		/// <summary>
		/// theme settings
		/// </summary>
		[Newtonsoft.Json.JsonProperty(PropertyName = "theme")]
		public ThemeMode Theme
		{
			get => _theme;
			set
			{
				this.SetProperty<ThemeMode>(ref _theme, value, "Theme");
				ThemeChanged?.Invoke(this, null);
				this.Save();
			}
		}

		/// <summary>
		/// fullscreen settings
		/// </summary>
		[Newtonsoft.Json.JsonProperty(PropertyName = "fullscreen")]
		public bool Fullscreen
		{
			get => _fullscreen;
			set
			{
				// Setting Fullscreen to its current value raises no event and does not save.
				if (_fullscreen != value)
				{
					this.SetProperty<bool>(ref _fullscreen, value, "Fullscreen");
					FullscreenChanged?.Invoke(this, null);
					this.Save();
				}
			}
		}

		[Newtonsoft.Json.JsonProperty(PropertyName = "file_sort_by")]
		public FileSort FileSortBy { get => _orderBy; set => this.SetProperty<FileSort>(ref _orderBy, value, "FileSortBy"); }


		/// <summary>
		/// Load userSetting
		/// </summary>
		public void Load()
		{
			try
			{
				if (System.IO.File.Exists(AppPaths.ConfigFilePath))
				{
					var result = System.IO.File.ReadAllText(AppPaths.ConfigFilePath);
					// The deserialized object replaces _instance instead of being copied into this
					// one. Deserializing also runs the Layout and Theme setters, which raise
					// events and save before the later settings are read, so the whole object is
					// saved again once read.
					_instance = Newtonsoft.Json.JsonConvert.DeserializeObject<AppSettings>(result);
					_instance.Save();

				}
				else
				{
					// With no config file, the defaults are written out.
					this.Save();
				}
			}
			catch
			{

			}

		}

		/// <summary>
		/// save configuration
		/// </summary>
		public void Save()
		{
			try
			{
				string results = Newtonsoft.Json.JsonConvert.SerializeObject(this);
				System.IO.File.WriteAllText(AppPaths.ConfigFilePath, results);
			}
			catch
			{
			}
		}
	}
}
