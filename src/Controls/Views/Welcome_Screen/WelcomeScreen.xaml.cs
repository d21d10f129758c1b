/*
 * Code-behind for the welcome screen: it turns clicks, key presses and dropped files into actions
 * on the shared ExamViewModel.Instance and its main Window. Exam entries (ServiceRecord) start a
 * new exam from the data file named by their FileHash. Session entries (ExamSession) become
 * CurrentSession and are restored. Every start path sets CurrentAction, and for sessions also
 * CurrentSession and IsLocked, before calling Window.ExamStart, which presumably reads them.
 * Deletions ask for confirmation, wait for the repository calls to finish, then reopen the welcome
 * options so the lists reload, while the sort toggles reorder Exams and persist the choice through
 * AppSettings.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.IO;
using Simulator.Controls.Common;
using Simulator.DataClasses;
using Simulator.Repos;
using Simulator.ServiceClasses;
using Simulator.Windows;

namespace Simulator.Controls.Views.Welcome_Screen
{
	public partial class WelcomeScreen : UserControl
	{
		/// <summary>
		/// Read once in the constructor from the control's own resources; the `as` cast leaves a
		/// field null if a key holds something other than a SolidColorBrush.
		/// </summary>
		private SolidColorBrush ColorForBackgroundDefault;
		private SolidColorBrush ColorForBackgroundHover;
		private SolidColorBrush ColorForForegroundDefault;
		private SolidColorBrush ColorForForegroundHover;

		/// <summary>
		/// Chooses which branch OpenManualFile runs: Open shows a file dialog, Load starts whatever
		/// currentControlForConnectToServer points at, and None does nothing.
		/// </summary>
		private enum PendingFileAction
		{
			None,
			Open,
			Load
		}
		/// <summary>
		/// Starts as None, so OpenManualFile has no effect until this is set.
		/// </summary>
		private PendingFileAction currentSpecialOperation = PendingFileAction.None;
		/// <summary>
		/// Read by OpenManualFile only as a ListBox (its SelectedItem) or a TextBlock (its Tag);
		/// any other object leaves the Load branch with nothing to start.
		/// </summary>
		private object currentControlForConnectToServer = null;
		
		public WelcomeScreen()
		{
			InitializeComponent();

			this.ColorForBackgroundDefault = (this.Resources["resBackgroundDefault"] as SolidColorBrush);
			this.ColorForBackgroundHover = (this.Resources["resBackgroundHover"] as SolidColorBrush);
			this.ColorForForegroundDefault = (this.Resources["resForegroundDefault"] as SolidColorBrush);
			this.ColorForForegroundHover = (this.Resources["resForegroundHover"] as SolidColorBrush);
		}

		/// <summary>
		/// LayoutChanged is subscribed on load and removed on unload, so the static event does not
		/// keep an unloaded screen reachable.
		/// </summary>
		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			AppSettings.LayoutChanged += this.AppSettings_LayoutChanged;
		}
		private void AppSettings_LayoutChanged(object sender, EventArgs e)
		{
		}
		private void UserControl_Unloaded(object sender, RoutedEventArgs e)
		{
			AppSettings.LayoutChanged -= this.AppSettings_LayoutChanged;
		}

		/// <summary>
		/// Dispatches on the runtime type of hlpObject: a ServiceRecord starts a fresh exam, an
		/// ExamSession restores that session, and anything else, null included, is ignored.
		/// </summary>
		private void Event_ExamStartBy(object sender, object hlpObject)
		{
			// The `as` result is non-null only when hlpObject really is a ServiceRecord, so the
			// check is true exactly for that type.
			if ((hlpObject as ServiceRecord) is ServiceRecord)
			{
				ServiceRecord forControl = hlpObject as ServiceRecord;
				ExamViewModel.Instance.CurrentAction = ExamViewModel.Actions.Exam;
				ExamViewModel.Instance.Window.ExamStart(AppPaths.DataFilePath(forControl.FileHash));
			}
			else if ((hlpObject as ExamSession) is ExamSession)
			{
				ExamSession forControl = hlpObject as ExamSession;
				ExamViewModel.Instance.CurrentSession = forControl;
				// Only sessions in PreparationExam mode are restored locked; every other mode sets
				// IsLocked to false.
				ExamViewModel.Instance.IsLocked = (forControl.Mode == ExamSession.ExamMode.PreparationExam);
				ExamViewModel.Instance.CurrentAction = ExamViewModel.Actions.RestoreSession;
				ExamViewModel.Instance.Window.ExamStart(AppPaths.DataFilePath(forControl.Setup.FileHash));
			}
		}

		/// <summary>
		/// The ListBox path uses SelectedItem, while the button path uses the item's Tag.
		/// </summary>
		private void AddressListbox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			var addressesListbox = sender as ListBox;
			if (addressesListbox?.SelectedItem != null)
				this.Event_ExamStartBy(sender, addressesListbox.SelectedItem);
		}
		private void AddressListboxItem_MouseDoubleClick(object sender, RoutedEventArgs e)
		{
			var addressesListboxItem = sender as Button;
			if (addressesListboxItem?.Tag != null)
				this.Event_ExamStartBy(sender, addressesListboxItem.Tag);
		}

		private void ConnectToServer_Local_Click(object sender, RoutedEventArgs e)
		{
			// Wait blocks until the saved sessions are gone, so the welcome options reopened on
			// the next line no longer list them.
			SessionRepository.DeleteByTypeAsync(ExamSession.SessionState.SavedSession).Wait();
			ExamViewModel.Instance.Window.OpenOptionsInWelcomeScreen();
		}
		private void ConnectToServer_Remote_Click(object sender, RoutedEventArgs e)
		{
			SessionRepository.DeleteByTypeAsync(ExamSession.SessionState.FinishedSession).Wait();
			ExamViewModel.Instance.Window.OpenOptionsInWelcomeScreen();
		}
		private void ConnectToServer_LocalRemote_Click(object sender, RoutedEventArgs e)
		{
			// Both deletions are started before the wait, so they run side by side and the screen
			// reloads only after both have finished.
			Task.WaitAll(new Task[]{
				SessionRepository.DeleteByTypeAsync(ExamSession.SessionState.FinishedSession),
				SessionRepository.DeleteByTypeAsync(ExamSession.SessionState.SavedSession)
			});
			ExamViewModel.Instance.Window.OpenOptionsInWelcomeScreen();
		}

		/// <summary>
		/// Opens the action button's context menu on a normal click instead of needing a right
		/// click.
		/// </summary>
		private void BtSeachForHistory_Click(object sender, RoutedEventArgs e)
		{
			this.actionMenuButton.ContextMenu.IsOpen = true;
		}
		private void btAddHistoryManually_Click(object sender, RoutedEventArgs e) =>
			ExamViewModel.Instance.Window.btAddHistoryManually_Click(sender, e);

		/// <summary>
		/// Handles only the Delete key; it removes the exam selected in examListBox, found by index
		/// in the Exams collection of the DataContext.
		/// </summary>
		private void AppControlArea_KeyUp(object sender, KeyEventArgs e)
		{
		    if (e.Key != Key.Delete) return;
		    int index = examListBox.SelectedIndex;
		    ExamViewModel data = this.DataContext as ExamViewModel;
		    if (data == null) return;
		    // SelectedIndex is -1 when nothing is selected, which fails the lower bound; with 3
		    // exams, indexes 0 to 2 pass and 3 is rejected.
		    if (((data.Exams.Count - 1) >= index) && (0 <= index))
		    {
		        ServiceRecord delElement = data.Exams.ElementAt(index);
		        ChoiceDialog msg = new ChoiceDialog(ExamViewModel.Instance.Window, Properties.Resources.Question_RemoveFile, delElement.Name, new string[] { Properties.Resources.Button_Yes, Properties.Resources.Button_No });
		        msg.ShowDialog();
		        // Index 0 matches the first entry of the button array, the Yes label; any other
		        // result leaves the exam in place.
		        if (msg.SelectedIndex == 0)
		        {
		            ExamDataRemover.DeleteExam(data.Exams[index]);
		            ExamViewModel.Instance.Window.OpenOptionsInWelcomeScreen();
		        }
		    }
		}
		/// <summary>
		/// Dropped files are kept only if their paths end in the exam extensions; several go to the
		/// bulk import window, and a single one is opened directly.
		/// </summary>
		private async void AppControlArea_Drop(object sender, DragEventArgs e)
		{
			string[] files = null;
			if (e.Data.GetDataPresent(DataFormats.FileDrop))
				files = e.Data.GetData(DataFormats.FileDrop, true) as string[];

            if (files == null || !files.Any()) return;
            List<string> examFiles =
                new List<string>(files.Where(x => (x.Length > 5) && (x.Substring(x.Length - 5, 5) == ".exam" || x.Substring(x.Length - 5, 5) == ".vcex")));
            if (examFiles == null || !examFiles.Any()) return;
			if (1 < examFiles.Count)
			{
				ImportProgressWindow bulkInsert = new ImportProgressWindow();
				bulkInsert.Owner = DocumentLoader.Instance.MainWindow as Window;
				bulkInsert.FilePaths = examFiles;
				// ShowDialog blocks until the import window closes, so the sort and session reload
				// below see the newly imported exams.
				bulkInsert.ShowDialog();
				await ExamViewModel.Instance.SortExams(AppSettings.GetInstance().SortPreference);
				await ExamViewModel.Instance.LoadSessions();
				// Clearing DataContext and setting the same instance again makes every binding on
				// the screen read its values once more.
				this.DataContext = null;
				this.DataContext = ExamViewModel.Instance;
			}
			else if (1 == examFiles.Count)
            {
                string filePath = examFiles[0];
				// A single dropped file is started from its own path rather than from a FileHash
				// data path, and only if it still exists on disk.
				if (File.Exists(filePath))
				{
					ExamViewModel.Instance.CurrentAction = ExamViewModel.Actions.Exam;
					ExamViewModel.Instance.Window.ExamStart(filePath);
				}
            }
		}
		private void OpenManualFile(object sender, RoutedEventArgs e)
		{
			ExamViewModel data = ExamViewModel.Instance;
			if (currentSpecialOperation == PendingFileAction.Open)
			{

				Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
				// The default extension comes from a value decrypted at run time; the filter list
				// comes from the resource strings.
				dlg.DefaultExt = StringHelpers.DecryptAes("1RGV8fo5Oy2taOhG2A8ogA==");
				dlg.Filter = Properties.Resources.StringOpenFileFormats;
				bool? result = dlg.ShowDialog();
				// A cancelled dialog returns false, so nothing starts unless a file was picked.
				if (result.Value)
				{
					data.CurrentAction = ExamViewModel.Actions.Exam;
					data.Window.ExamStart(dlg.FileName);
				}
			}
			else if (currentSpecialOperation == PendingFileAction.Load)
			{
				// Both checks run one after the other; because an object cannot be both a ListBox
				// and a TextBlock, at most one of them starts anything.
				var tmpLb = currentControlForConnectToServer as ListBox;
				if (tmpLb != null)
				{
					if (tmpLb.SelectedItem is ServiceRecord)
					{
						data.CurrentAction = ExamViewModel.Actions.Exam;
						data.Window.ExamStart(AppPaths.DataFilePath((tmpLb.SelectedItem as ServiceRecord).FileHash));
					}
					else if (tmpLb.SelectedItem is ExamSession)
					{
						data.CurrentSession = tmpLb.SelectedItem as ExamSession;
						data.IsLocked = (data.CurrentSession.Mode == ExamSession.ExamMode.PreparationExam);
						data.CurrentAction = ExamViewModel.Actions.RestoreSession;
						data.Window.ExamStart(AppPaths.DataFilePath((data.CurrentSession).Setup.FileHash));
					}
				}
                var tmpTb = currentControlForConnectToServer as TextBlock;
                if (tmpTb != null)
				{
					if (tmpTb.Tag is ServiceRecord)
					{
						data.CurrentAction = ExamViewModel.Actions.Exam;
						data.Window.ExamStart(AppPaths.DataFilePath((tmpTb.Tag as ServiceRecord).FileHash));
					}
					else if (tmpTb.Tag is ExamSession)
					{
						data.CurrentSession = tmpTb.Tag as ExamSession;
						data.IsLocked = (data.CurrentSession.Mode == ExamSession.ExamMode.PreparationExam);
						data.CurrentAction = ExamViewModel.Actions.RestoreSession;
						data.Window.ExamStart(AppPaths.DataFilePath((data.CurrentSession).Setup.FileHash));
					}
				}
			}
		}

		/// <summary>
		/// Delete key on the saved-sessions list: confirms, then removes the session and its items,
		/// then reloads the welcome screen.
		/// </summary>
		private void LastSessions_KeyUp(object sender, KeyEventArgs e)
		{
            if (e.Key != Key.Delete) return;
            int index = sessionsListBox.SelectedIndex;
            ExamViewModel data = ExamViewModel.Instance;
            if (data == null) return;
            // Rejects -1 (no selection) and any index past the end of SavedSessions before the
            // element is read.
            if (index < 0 || index >= data.SavedSessions.Count) return;
            ExamSession delElement = data.SavedSessions.ElementAt(index);
            if (delElement == null) return;
            ChoiceDialog msg = new ChoiceDialog(
                ExamViewModel.Instance.Window,
                Properties.Resources.Question_RemoveSession,
                delElement.StartedAt.ToShortDateString() + ": " + delElement.Setup.ExamName,
                new string[] { Properties.Resources.Button_Yes, Properties.Resources.Button_No });
            msg.ShowDialog();
            if (msg.SelectedIndex == 0)
            {
                // A session's items are deleted before the session row itself, one call after the
                // other, both keyed by Id.
                SessionItemRepository.DeleteBySessionAsync(delElement.Id).Wait();
                SessionRepository.DeleteByIdAsync(delElement.Id).Wait();
                ExamViewModel.Instance.Window.OpenOptionsInWelcomeScreen();
            }
		}
        /// <summary>
        /// Same delete sequence as LastSessions_KeyUp, applied to archivedListBox and the
        /// FinishedSessions collection.
        /// </summary>
        private void LastVCEXSessions_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Delete) return;
            int index = archivedListBox.SelectedIndex;
            ExamViewModel data = ExamViewModel.Instance;
            if (data == null) return;
            if (index < 0 || index >= data.FinishedSessions.Count) return;
            ExamSession delElement = data.FinishedSessions.ElementAt(index);
            if (delElement == null) return;
            ChoiceDialog msg = new ChoiceDialog(
                ExamViewModel.Instance.Window,
                Properties.Resources.Question_RemoveSession,
                delElement.StartedAt.ToShortDateString() + ": " + delElement.Setup.ExamName,
                new string[] { Properties.Resources.Button_Yes, Properties.Resources.Button_No });
            msg.ShowDialog();
            if (msg.SelectedIndex == 0)
            {
                // Items go first and the session row second, each finishing before the next call,
                // as in the saved-sessions handler.
                SessionItemRepository.DeleteBySessionAsync(delElement.Id).Wait();
                SessionRepository.DeleteByIdAsync(delElement.Id).Wait();
                ExamViewModel.Instance.Window.OpenOptionsInWelcomeScreen();
            }
        }
		/// <summary>
		/// Double-click on a session text block dispatches on its Tag the same way
		/// Event_ExamStartBy does.
		/// </summary>
		private void ListboxItemTextBlockLastSessions_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			var block = sender as TextBlock;
			if (block == null) return;
			ExamViewModel data = ExamViewModel.Instance;
			if (block.Tag is ServiceRecord)
			{
				data.CurrentAction = ExamViewModel.Actions.Exam;
				data.Window.ExamStart(AppPaths.DataFilePath((block.Tag as ServiceRecord).FileHash));
			}
			else if (block.Tag is ExamSession)
			{
				data.CurrentSession = block.Tag as ExamSession;
				data.IsLocked = (data.CurrentSession.Mode == ExamSession.ExamMode.PreparationExam);
				data.CurrentAction = ExamViewModel.Actions.RestoreSession;
				data.Window.ExamStart(AppPaths.DataFilePath((data.CurrentSession).Setup.FileHash));
			}
		}
		private void ListboxItemTextBlockLastSessions_MouseEnter(object sender, MouseEventArgs e)
		{
			var block = sender as TextBlock;
			if (block == null) return;
			// The hover colour is a fixed brush built on each enter; MouseLeave puts back a
			// different fixed blue rather than restoring any earlier Foreground.
			block.Foreground = new SolidColorBrush(Color.FromArgb(255, 100, 149, 237));
		}
		private void ListboxItemTextBlockLastSessions_MouseLeave(object sender, MouseEventArgs e)
		{
			var block = sender as TextBlock;
			if (block == null) return;
			block.Foreground = new SolidColorBrush(Color.FromArgb(255, 20, 80, 200));
		}

		private void SortByExamNumber_Checked(object sender, RoutedEventArgs e)
		{
			// The guard skips re-sorting and saving when the preference already matches, such as
			// when the check state is first set to agree with the stored setting.
			if (AppSettings.FileSort.EXAM_NUMBER != AppSettings.GetInstance().SortPreference)
			{
				AppSettings.GetInstance().SortPreference = AppSettings.FileSort.EXAM_NUMBER;
				// Builds a new collection ordered by ascending ExamNumber and replaces Exams,
				// rather than moving items inside the old one.
				ExamViewModel.Instance.Exams = new System.Collections.ObjectModel.ObservableCollection<ServiceRecord>(ExamViewModel.Instance.Exams.OrderBy(x => x.ExamNumber).ToList());
				object tmp = this.DataContext;
				// Resetting DataContext forces the lists to rebind to the replaced Exams
				// collection.
				this.DataContext = null; //(used for reinitialization)
				this.DataContext = tmp;
				AppSettings.GetInstance().Save();
			}
		}
		private void SortByExamNumber_Unchecked(object sender, RoutedEventArgs e)
		{
			if (AppSettings.FileSort.LAST_DATE != AppSettings.GetInstance().SortPreference)
			{
				AppSettings.GetInstance().SortPreference = AppSettings.FileSort.LAST_DATE;
				// Descending UpdatedAt puts the most recently updated exam first.
				ExamViewModel.Instance.Exams = new System.Collections.ObjectModel.ObservableCollection<ServiceRecord>(ExamViewModel.Instance.Exams.OrderByDescending(x => x.UpdatedAt).ToList());
				object tmp = this.DataContext;
				this.DataContext = null; //(used for reinitialization)
				this.DataContext = tmp;
				AppSettings.GetInstance().Save();
			}
        }

		/// <summary>
		/// Shows the same file dialog as the Open branch of OpenManualFile and starts the chosen
		/// file by its own path.
		/// </summary>
		private void OpenExamFileDialog(object sender, EventArgs e)
		{
			Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
			dlg.DefaultExt = StringHelpers.DecryptAes("1RGV8fo5Oy2taOhG2A8ogA==");
			dlg.Filter = Properties.Resources.StringOpenFileFormats;
			bool? result = dlg.ShowDialog();
			if (result.Value)
			{
				ExamViewModel.Instance.CurrentAction = ExamViewModel.Actions.Exam;
				ExamViewModel.Instance.Window.ExamStart(dlg.FileName);
			}
		}
		private void IconButton_OpenContextMenu(object sender, RoutedEventArgs e)
		{
			var button = sender as IconButton;
			if (button == null) return;
			button.ContextMenu.IsOpen = true;
		}

		/// <summary>
		/// Same sorting as SortByExamNumber_Checked but without resetting DataContext, so the
		/// screen depends on Exams raising its own change notice.
		/// </summary>
		private void LastSessionsCtxMenuSortExams_Checked(object sender, RoutedEventArgs e)
		{
			if (AppSettings.FileSort.EXAM_NUMBER != AppSettings.GetInstance().SortPreference)
			{
				AppSettings.GetInstance().SortPreference = AppSettings.FileSort.EXAM_NUMBER;
				ExamViewModel.Instance.Exams = new System.Collections.ObjectModel.ObservableCollection<ServiceRecord>(ExamViewModel.Instance.Exams.OrderBy(x => x.ExamNumber).ToList());
				AppSettings.GetInstance().Save();
			}
		}

		private void LastSessionsCtxMenuSortExams_UnChecked(object sender, RoutedEventArgs e)
		{
			if (AppSettings.FileSort.LAST_DATE != AppSettings.GetInstance().SortPreference)
			{
				AppSettings.GetInstance().SortPreference = AppSettings.FileSort.LAST_DATE;
				ExamViewModel.Instance.Exams = new System.Collections.ObjectModel.ObservableCollection<ServiceRecord>(ExamViewModel.Instance.Exams.OrderByDescending(x => x.UpdatedAt).ToList());
				AppSettings.GetInstance().Save();
			}
		}
		
		/// <summary>
		/// Syncs each menu item's check mark with the stored preference by comparing its Tag text:
		/// with EXAM_NUMBER stored, the "EXAM_NUMBER" item is checked and the "LAST_DATE" item
		/// unchecked.
		/// </summary>
		private void LastSessionsCtxMenu_Opened(object sender, RoutedEventArgs e)
		{
			var item = sender as ContextMenu;
			if (item == null) return;
			foreach (var x in item.Items)
			{
				// Each entry is assumed to be a MenuItem with a Tag; the cast and the Tag.ToString
				// call are not guarded.
				var menuItem = (x as MenuItem);
				if ((AppSettings.GetInstance().SortPreference != AppSettings.FileSort.LAST_DATE && (menuItem.Tag.ToString() == "EXAM_NUMBER"))) menuItem.IsChecked = true;
				else if ((AppSettings.GetInstance().SortPreference != AppSettings.FileSort.EXAM_NUMBER && (menuItem.Tag.ToString() == "LAST_DATE"))) menuItem.IsChecked = true;
				else menuItem.IsChecked = false;
			}
		}
		/// <summary>
		/// The remove button carries its ServiceRecord in Tag; once Yes is chosen, the exam is
		/// deleted through ExamDataRemover and the welcome screen reloads.
		/// </summary>
		private void RemoveExamItem_MouseLeftButtonUp(object sender, RoutedEventArgs e)
		{
			var item = sender as IconButton;
			if (item == null) return;
			ServiceRecord file = (item.Tag as ServiceRecord);
			if (file == null) return;
			ChoiceDialog msg = new ChoiceDialog(ExamViewModel.Instance.Window, Properties.Resources.Question_RemoveFile, file.Name, new string[] { Properties.Resources.Button_Yes, Properties.Resources.Button_No });
			msg.ShowDialog();
			if (msg.SelectedIndex == 0)
			{
				ExamDataRemover.DeleteExam(file);
				ExamViewModel.Instance.Window.OpenOptionsInWelcomeScreen();
			}
			return;
		}
		/// <summary>
		/// A single left click on an exam text block starts it the same way the double-click
		/// handlers do, using the Tag's type to choose between a new exam and a restored session.
		/// </summary>
		private void ExamItem_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			var item = sender as TextBlock;
			if (item == null) return;
			if (item.Tag is ServiceRecord)
			{
				ExamViewModel.Instance.CurrentAction = ExamViewModel.Actions.Exam;
				ExamViewModel.Instance.Window.ExamStart(AppPaths.DataFilePath((item.Tag as ServiceRecord).FileHash));
			}
			else if (item.Tag is ExamSession)
			{
				ExamViewModel.Instance.CurrentSession = item.Tag as ExamSession;
				ExamViewModel.Instance.IsLocked = (ExamViewModel.Instance.CurrentSession.Mode == ExamSession.ExamMode.PreparationExam);
				ExamViewModel.Instance.CurrentAction = ExamViewModel.Actions.RestoreSession;
				ExamViewModel.Instance.Window.ExamStart(AppPaths.DataFilePath(ExamViewModel.Instance.CurrentSession.Setup.FileHash));
			}
        }

		public class NameValuePair
		{
			public string Value1 { get; set; }
			public string Value2 { get; set; }
		}
    }
}
