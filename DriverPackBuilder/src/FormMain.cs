/*
 * Runs a three-tab wizard (Setup, Build, Summary) that drives one DpbClass instance through three
 * stages: analyzing an input folder, building a driver pack from the rows the user checks, and
 * compressing the result into a Zip or Cab file. Each stage first copies the form's values into
 * m_dpb and starts one of m_dpb's BackgroundWorkers. It then pumps messages in a DoEvents loop
 * until the worker is no longer busy. The worker's completed event routes to an End*InBackground
 * method, which restores the buttons, reports the outcome and fills the next tab. Setup values
 * persist in a defaults file under the common application data folder: they are read when the form
 * loads and written when a close is confirmed. Every routine traces its entry, exit and exceptions
 * through the shared LogClass, and public methods let other code run analyze and build without
 * using the Setup tab.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;
using System.Reflection;
using System.Diagnostics;
using IXVEVO.Libraries.TextLog;
using IXVEVO.Libraries.DriverPackBuilder;
using IXVEVO.Libraries.Cva;

namespace DriverPackBuilder
{
	/// <summary>
	/// All working state is split between the controls and m_dpb. The controls hold what the user
	/// typed, and m_dpb holds the values handed over at each stage, the result lists, the cancel
	/// flags and the three workers.
	/// </summary>
	public class FormMain : System.Windows.Forms.Form
	{
        /// <summary>
        /// First folder level under CommonApplicationData. constApplicationName is the second
        /// level, and its words joined without spaces also form the log base name.
        /// </summary>
        private const string constHPCaption = "IXVEVO";
        private const string constApplicationName = "IXVEVO Driver Pack Builder";
        /// <summary>
        /// Path of the copy of the session log that View Log opens. It is set in InitializeClasses
        /// to sdm.log in the Logs folder and overwritten each time the log is viewed.
        /// </summary>
        private string m_strLogAttachmentFilename;
		private const string constExplorerFilename = "explorer.exe";
		private const string constNotepadFilename = "notepad.exe";
		private const string constLogViewerFilename = "LogViewer.exe";
        /// <summary>
        /// LogViewer.exe in the executable's folder. When that file is absent, View Log opens the
        /// copy in Notepad instead.
        /// </summary>
        private string m_strLogViewerFilename;
		private const string constDefaultsFilename = "DPBDefaults.ini";
		/// <summary>
		/// Full path of the defaults file. ReadDefaults loads it during Load, and SaveDefaults
		/// writes it on a confirmed close.
		/// </summary>
		private string m_strDefaultsFilename;
		/// <summary>
		/// Command-line switch name compared without case in ReadCommandLineArguments. A match is
		/// accepted but changes nothing.
		/// </summary>
		private const string constArg_Filename = "FILENAME";
		/// <summary>
		/// ProcessCmdKey handles shortcuts only for these two key-down message codes. Every other
		/// message goes straight to the base class.
		/// </summary>
		private const int WM_KEYDOWN = 0x100;
		private const int WM_SYSKEYDOWN = 0x104;
		private string[] m_arrayCategories = { "audio", "chipset", "controller", "display", "graphics", "keyboard", "network", "storage" };
		/// <summary>
		/// Driver pack and OS directories worked out by PerformAnalyze for the headless path.
		/// PerformBuild reads them; the interactive build takes Level1 and Level2 from the text
		/// boxes instead.
		/// </summary>
		private string lvl1path;
		private string lvl2path;

		/// <summary>
		/// Template written line for line by CreateDpbSampleFile. The INFPath values are
		/// placeholders meant to be edited.
		/// </summary>
		private string[] constDpbFile = new string[] {
			"[CVA File Information]",
			"CVA Version=2",
			"",
			"[General]",
			"VendorName=Other",
			"",
			"[Private]",
			"DPB_Compliant=1",
			"",
			"[Devices_INFPath]",
			"; Remove unnecessary paths that are not supported by the SoftPaq",
			"W732_INFPath=relative\\directory\\to\\driver\\pack\\files\\for\\W7\\32\\bit",
			"W732_INFPath=relative\\directory\\to\\driver\\pack\\files\\for\\W7\\32\\bit",
			"W764_INFPath=relative\\directory\\to\\driver\\pack\\files\\for\\W7\\64\\bit",
			"W764_INFPath=relative\\directory\\to\\driver\\pack\\files\\for\\W7\\64\\bit",
			"W832_INFPath=relative\\directory\\to\\driver\\pack\\files\\for\\W8\\32\\bit",
			"W832_INFPath=relative\\directory\\to\\driver\\pack\\files\\for\\W8\\32\\bit",
			"W864_INFPath=relative\\directory\\to\\driver\\pack\\files\\for\\W8\\64\\bit",
			"W864_INFPath=relative\\directory\\to\\driver\\pack\\files\\for\\W8\\64\\bit"
		};

		/// <summary>
		/// One log instance shared by this form, by DpbClass and by every CvaFile created while the
		/// summary is filled.
		/// </summary>
		private LogClass m_Log;
		/// <summary>
		/// Start of the current analyze or build run. StartTimer(true) resets it, and
		/// UpdateElapsedTime measures from it.
		/// </summary>
		private DateTime m_dtStartTime = DateTime.Now;
		/// <summary>
		/// A single sorter shared by both list views, so a column and direction chosen on one list
		/// carry over to the other.
		/// </summary>
		private ListViewColumnSorter lvwColumnSorter;
		/// <summary>
		/// Holds the Setup values, the candidate, rejected and driver-pack result lists, the cancel
		/// flags, and the workers that do the actual work.
		/// </summary>
		private DpbClass m_dpb;

		/// <summary>
		/// Delegate signatures that match UpdateStatus, UpdateProgress and StartTimer.
		/// </summary>
		public delegate void UpdateStatusDelegate(string strText, ProgressBarStyle pbs);
		public delegate void UpdateProgressDelegate(int iValue, int iMax, string strText);
		public delegate void StartTimerDelegate(bool bStart);

		/// <summary>
		/// Container for the components given to it in InitializeComponent (context menus, timer
		/// and image list). Dispose releases it.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.MenuStrip menuStrip_Main;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_File;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_File_Exit;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_Help;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_Help_About;
		private System.Windows.Forms.StatusStrip statusStrip_Main;
		private System.Windows.Forms.ToolStrip toolStrip_Main;
        private FolderBrowserDialog folderBrowserDialog_Directory;
        private TabPage tabPage_Build;
        private TabPage tabPage_Setup;
        private TableLayoutPanel tableLayoutPanel_Setup;
        private Label label_Name;
        private TextBox textBox_Name;
        private Label label_Level1;
        private TextBox textBox_Level1;
        private Label label_Author;
        private TextBox textBox_Author;
        private TabControl tabControl_Main;
        private TableLayoutPanel tableLayoutPanel_Build;
        private Button button_Build;
        private ToolStrip toolStrip_Navigation;
        private ToolStripButton toolStripButton_Back;
        private ToolStripButton toolStripButton_Next;
        private Label label_OS;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel_Status;
        private System.Windows.Forms.ToolStripProgressBar toolStripProgressBar_Progress;
        private Label label_InputDirectory;
        private TextBox textBox_InputDirectory;
        private Button button_InputDirectory;
        private Label label_BaseBuildDirectory;
        private TextBox textBox_BaseBuildDirectory;
        private Button button_BaseBuildDirectory;
        private Label label_Level2;
        private TextBox textBox_Level2;
        private Button button_Analyze;
        private ListView listView_Build;
        private ComboBox comboBox_OS;
        private Button button_AnalyzeCancel;
        private Button button_BuildCancel;
        /// <summary>
        /// InitializeComponent creates fresh workers for these three fields, but InitializeClasses
        /// replaces them with m_dpb's workers, so busy checks on the fields reflect the real jobs.
        /// </summary>
        private System.ComponentModel.BackgroundWorker backgroundWorker_Analyze;
        private System.ComponentModel.BackgroundWorker backgroundWorker_Build;
        private TabPage tabPage_Summary;
        private ToolStripMenuItem toolStripMenuItem_View;
        private ToolStripMenuItem toolStripMenuItem_View_Log;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel_Progress;
        private ToolStrip toolStrip_Build;
        private System.Windows.Forms.ToolStripSplitButton toolStripSplitButton_SelectSoftPaqs;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_SelectAll;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_SelectNone;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_Invert;
        private TableLayoutPanel tableLayoutPanel_Summary;
        private ListView listView_Summary;
        private ToolStrip toolStrip_Summary;
        private System.Windows.Forms.ToolStripLabel toolStripLabel_Summary;
        private System.Windows.Forms.Timer timer_ElapsedTime;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel_ElapsedTime;
        private ImageList imageList_Summary;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_SelectDpbCompliant;
        private ContextMenuStrip contextMenuStrip_Build;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_ViewCvaFile;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_ViewDpbFile;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_CreateDpbFile;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_Explore;
        private ToolStrip toolStrip_Setup;
        private ToolStripLabel toolStripLabel_Setup;
        private ToolStripLabel toolStripLabel_Build;
        private ToolStripSeparator toolStripSeparator1;
        private ContextMenuStrip contextMenuStrip_Summary;
        private ToolStripMenuItem toolStripMenuItem_ViewSummaryCvaFile;
        private ToolStripMenuItem toolStripMenuItem_ViewSummaryDpbFile;
        private ToolStripMenuItem toolStripMenuItem_ExploreSummary;
        private Button button_ReAnalyze;
        private ListBox listBox_Extensions;
        private ContextMenuStrip contextMenuStrip_Extensions;
        private ToolStripMenuItem toolStripMenuItem_DeleteExtension;
        private ToolStripMenuItem toolStripMenuItem_Clear;
        private ToolStrip toolStrip_Ext;
        private ToolStripTextBox toolStripTextBox_Extension;
        private ToolStripButton toolStripButton_AddExt;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripMenuItem toolStripMenuItem_SetDefaultExtensions;
        private Button button_Compress;
        private System.ComponentModel.BackgroundWorker backgroundWorker_Compress;
        private Button button_CompressCancel;
        private ToolStripSplitButton toolStripSplitButton_Explore;
        private ToolStripMenuItem toolStripMenuItem_ExploreInputDirectory;
        private ToolStripMenuItem toolStripMenuItem_ExploreBuildDirectory;
        private ToolStripSplitButton toolStripSplitButton_View;
        private ToolStripMenuItem toolStripMenuItem_ViewSessionLog;
        private ToolStripMenuItem toolStripMenuItem_ViewReadme;
        private Button button_Rebuild;
        private ToolStripMenuItem toolStripMenuItem_View_Readme;
        private Label label_Container;
        private ComboBox comboBox_Container;
        private Label label_OutputDirectory;
        private TextBox textBox_OutputDirectory;
        private Button button_OutputDirectory;
        private ToolStripMenuItem toolStripMenuItem_OutputDirectory;

		/// <summary>
		/// InitializeClasses uses controls that InitializeComponent creates, namely the two list
		/// views and the worker fields, so the two calls must run in this order.
		/// </summary>
		public FormMain()
		{
			InitializeComponent();
			InitializeClasses();
		}

		/// <summary>
		/// Setters for callers that drive the form from code. They write straight to m_dpb.
		/// </summary>
		public void SetProductName(List<string> product)
		{
			m_dpb.ProductSupport = product;
		}

		public void SetOSName(List<string> os)
		{
			m_dpb.OSSupport = os;
		}
		
		public void SetAppendToReadme(string append)
		{
			m_dpb.AppendToReadme = append;
		}

		/// <summary>
		/// Runs from the constructor, before Load, so the log is already open when FormMain_Load
		/// and every later handler write to it.
		/// </summary>
		private void InitializeClasses()
		{
			m_Log = new LogClass();
            m_Log.NumberOfLogsToKeep = 20;
            // Settings and logs live under CommonApplicationData\IXVEVO\IXVEVO Driver Pack
            // Builder, shared by all users of the machine.
            string appDataDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), constHPCaption);
            appDataDir = Path.Combine(appDataDir, constApplicationName);
            // CreateDirectory also creates missing parent folders, so a single call builds both
            // levels when neither exists.
            if (!Directory.Exists(appDataDir))
            {
                Directory.CreateDirectory(appDataDir);
            }

            // The defaults file sits beside the Logs folder in the same application folder.
            m_strDefaultsFilename = Path.Combine(appDataDir, constDefaultsFilename);

            string logFilesDir = Path.Combine(appDataDir, "Logs");
            if (!Directory.Exists(logFilesDir))
            {
                Directory.CreateDirectory(logFilesDir);
            }

            // The log base name drops the spaces: IXVEVODriverPackBuilder.
            string[] appNameSplit = constApplicationName.Split(new char[] { ' ' });
            string appNameNoSpaces = "";
            for (int i = 0; i < appNameSplit.Length; i++)
            {
                appNameNoSpaces += appNameSplit[i];
            }

            // The copy lives in the same Logs folder as the session logs that LogOpen writes.
            m_strLogAttachmentFilename = Path.Combine(logFilesDir, "sdm.log");
            m_Log.LogOpen(logFilesDir, appNameNoSpaces);
            // The viewer is looked up next to the running executable, not on the PATH.
            m_strLogViewerFilename = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), constLogViewerFilename);

            // The handlers below are hooked to m_dpb's own workers. Their progress and completion
            // events come back on the UI thread that started them and drive the End*InBackground
            // methods.
            m_dpb = new DpbClass(m_Log);
            // The form's own worker fields name m_dpb's workers, so their IsBusy checks see the jobs.
            backgroundWorker_Analyze = m_dpb.backgroundWorker_Analyze;
            backgroundWorker_Build = m_dpb.backgroundWorker_Build;
            backgroundWorker_Compress = m_dpb.backgroundWorker_Compress;

            // ReportProgress throws unless WorkerReportsProgress is true, so progress reporting
            // must be switched on before the worker is started.
            m_dpb.backgroundWorker_Analyze.WorkerReportsProgress = true;
            m_dpb.backgroundWorker_Analyze.WorkerSupportsCancellation = true;
            m_dpb.backgroundWorker_Analyze.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(backgroundWorker_Analyze_ProgressChanged);
            m_dpb.backgroundWorker_Analyze.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(backgroundWorker_Analyze_RunWorkerCompleted);

			m_dpb.backgroundWorker_Build.WorkerReportsProgress = true;
			m_dpb.backgroundWorker_Build.WorkerSupportsCancellation = true;
			m_dpb.backgroundWorker_Build.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(backgroundWorker_Build_ProgressChanged);
			m_dpb.backgroundWorker_Build.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(backgroundWorker_Build_RunWorkerCompleted);

			m_dpb.backgroundWorker_Compress.WorkerReportsProgress = true;
			m_dpb.backgroundWorker_Compress.WorkerSupportsCancellation = true;
			m_dpb.backgroundWorker_Compress.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(backgroundWorker_Compress_ProgressChanged);
			m_dpb.backgroundWorker_Compress.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(backgroundWorker_Compress_RunWorkerCompleted);
            
            // One sorter instance serves both list views.
            lvwColumnSorter = new ListViewColumnSorter();
            listView_Build.ListViewItemSorter = lvwColumnSorter;
            // Because the sorter is shared, a Sort on either list uses whatever SortColumn and
            // Order the last column click set.
            listView_Summary.ListViewItemSorter = lvwColumnSorter;
        }

		/// <summary>
		/// If any step throws, the remaining steps are skipped and the exception is only logged.
		/// The form still opens, possibly partly filled.
		/// </summary>
		private void FormMain_Load(object sender, EventArgs e)
		{
			string strRoutine = "FormMain_Load()";
			m_Log.LogRoutineIn(strRoutine);

			try
			{
				// Order matters. List columns are created before anything fills them, and
				// ClearForm runs before FillForm so saved defaults replace the cleared values.
				InitializeForm();
				// Arguments are only logged. None of them changes the form state that ClearForm
				// and FillForm set up next.
				ReadCommandLineArguments();
				ClearForm();
				FillForm();
			}
			catch (Exception ex)
			{
				m_Log.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
			}

			m_Log.LogRoutineOut(strRoutine);
		}

		/// <summary>
		/// Routine entry and exit are both logged before the close decision, so the exit line does
		/// not mean the form actually closed.
		/// </summary>
		private void FormMain_FormClosing(object sender, FormClosingEventArgs e)
		{
			string strRoutine = "FormMain_Closing()";
			m_Log.LogRoutineIn(strRoutine);
			m_Log.LogRoutineOut(strRoutine);
			try
			{
				// Closing is vetoed by default. It is allowed only when none of the form's three
				// workers is busy and the user confirms. Defaults are saved and the log is closed
				// only on that path.
				e.Cancel = true;

                if (!backgroundWorker_Analyze.IsBusy && !backgroundWorker_Build.IsBusy && !backgroundWorker_Compress.IsBusy)
                {
                    if (MessageBox.Show("Are you sure you want to close?", "Confirm", MessageBoxButtons.YesNo) == DialogResult.Yes)
                    {
                        // Defaults are written before LogClose because SaveDefaults logs its own
                        // entry and exit.
                        SaveDefaults(m_strDefaultsFilename);
                        m_Log.LogClose();
                        e.Cancel = false;
                    }
                }
                else
                {
                    // MessageWarning only logs and writes to the console, so no dialog explains
                    // why the close was refused.
                    MessageWarning(string.Format("{0:s} is busy, please wait or cancel before exiting...", constApplicationName));
                }

			}
			catch (Exception ex)
			{
				MessageException(string.Format("Exception message: [{0:s}]", ex.Message));
			}
		}

		/// <summary>
		/// Fires every 1000 ms, as set in InitializeForm, while StartTimer(true) has the timer
		/// enabled.
		/// </summary>
		private void timer_ElapsedTime_Tick(object sender, EventArgs e)
		{
			string strRoutine = "FormMain_Closing()";
			m_Log.LogRoutineIn(strRoutine);

			try
			{	
				// Shows the elapsed time only while the analyze or build worker is busy; otherwise
				// it blanks the label.
				UpdateElapsedTime();
			}
			catch (Exception ex)
			{
				m_Log.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
			}

			m_Log.LogRoutineOut(strRoutine);
		}

		private void toolStripMenuItem_File_Exit_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		private void toolStripMenuItem_View_Log_Click(object sender, EventArgs e)
		{
            string strRoutine = "toolStripMenuItem_View_Log_Click()";

            bool bFileOpen = false;
			// The log is closed first so its file can be copied. The viewer gets the copy, and the
			// live log file is left free to be reopened.
			m_Log.LogClose();

			try
			{
                // Overwrites any earlier copy. If the live log cannot be copied, the catch reopens
                // the log and records the failure.
                File.Copy(m_Log.LogFilename, m_strLogAttachmentFilename, true);
                
				if (File.Exists(m_strLogViewerFilename))
                {
                    ProcessStartInfo pi = new ProcessStartInfo();
                    pi.FileName = m_strLogViewerFilename;
                    // The path is quoted so that a path containing spaces arrives at the viewer as
                    // a single argument.
                    pi.Arguments = "\"" + m_strLogAttachmentFilename + "\"";
                    Process.Start(pi);
				}
				else
				{
					Process.Start(constNotepadFilename, m_strLogAttachmentFilename);
				}
			}
			catch (Exception ex)
			{
                // The log is reopened here, and bFileOpen is set so the finally block does not
                // open it a second time.
                m_Log.LogOpen(m_Log.LogFilename, true);
                m_Log.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
                bFileOpen = true;
            }
            finally
            {
                // On the success path the log is reopened here, after the viewer has been started
                // on the copy.
                if (!bFileOpen)
                {
                    m_Log.LogOpen(m_Log.LogFilename, true);
                }
            }
		}

		private void toolStripMenuItem_View_Readme_Click(object sender, EventArgs e)
		{
			string strRoutine = "toolStripMenuItem_View_Readme_Click()";
			m_Log.LogRoutineIn(strRoutine);

			try
			{
				// A count of 1 makes ViewFile report a missing or blank readme path through
				// MessageError rather than only through the log.
				ViewFile(m_dpb.ReadMeFilename, 1);
			}
			catch (Exception ex)
			{
				m_Log.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
			}

			m_Log.LogRoutineOut(strRoutine);
		}

		private void toolStripMenuItem_Help_About_Click(object sender, EventArgs e)
		{
			string strRoutine = "toolStripButton_Connect_Click()";
			m_Log.LogRoutineIn(strRoutine);

			try
			{
				// The version comes from the executing assembly and the product name from
				// Application.ProductName. MessageStatus only logs the text and writes it to the
				// console.
				string strVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
				string strMessage = string.Format("{0:s} Version {1:s}\n", Application.ProductName, strVersion);
				MessageStatus(strMessage);
			}
			catch (Exception ex)
			{
				m_Log.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
			}

			m_Log.LogRoutineOut(strRoutine);
		}

		private void toolStripMenuItem_ViewSessionLog_Click(object sender, EventArgs e)
		{
			// The toolbar's Session Log item reuses the menu handler, including its close, copy
			// and reopen sequence.
			toolStripMenuItem_View_Log_Click(sender, e);
		}

		private void toolStripMenuItem_ViewReadme_Click(object sender, EventArgs e)
		{
			string strRoutine = "toolStripMenuItem_ViewReadme_Click()";
			m_Log.LogRoutineIn(strRoutine);

			try
			{
				// Null sender and arguments are fine, because the target handler does not read
				// them.
				toolStripMenuItem_View_Readme_Click(null, null);
			}
			catch (Exception ex)
			{
				m_Log.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
			}

			m_Log.LogRoutineOut(strRoutine);
		}

		private void toolStripMenuItem_ExploreInputDirectory_Click(object sender, EventArgs e)
		{
			string strRoutine = "toolStripMenuItem_ExploreInputDirectory_Click()";
			m_Log.LogRoutineIn(strRoutine);

			try
			{
				// Errors here go only to the log. The build and output directory items use
				// MessageError, which also writes to the console.
				string strInputDirectory = textBox_InputDirectory.Text.Trim();
				if (!string.IsNullOrEmpty(strInputDirectory))
				{
					if (Directory.Exists(strInputDirectory))
					{
						Process.Start(constExplorerFilename, strInputDirectory);
					}
					else
					{
						m_Log.LogError(string.Format("Directory [{0:s}] does not exist.", strInputDirectory));
					}
				}
				else
				{
					m_Log.LogError(string.Format("Invalid directory calculated.", strInputDirectory));
				}
			}
			catch (Exception ex)
			{
				m_Log.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
			}

			m_Log.LogRoutineOut(strRoutine);
		}

		private void toolStripMenuItem_ExploreBuildDirectory_Click(object sender, EventArgs e)
		{
			string strRoutine = "toolStripMenuItem_ExploreBuildDirectory_Click()";
			m_Log.LogRoutineIn(strRoutine);

			try
			{
				// Opens the Level1 driver pack directory shown on the Setup tab, not the base
				// build directory.
				string strLevel1 = textBox_Level1.Text.Trim();
				if (!string.IsNullOrEmpty(strLevel1))
				{
					if (Directory.Exists(strLevel1))
					{
						Process.Start("explorer.exe", strLevel1);
					}
					else
					{
						MessageError(string.Format("Build directory [{0:s}] does not exists", strLevel1));
					}
				}
				else
				{
					MessageError(string.Format("No build directory specified"));
				}
			}
			catch (Exception ex)
			{
				m_Log.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
			}

			m_Log.LogRoutineOut(strRoutine);
		}

        private void toolStripMenuItem_OutputDirectory_Click(object sender, EventArgs e)
        {
            string strRoutine = "toolStripMenuItem_ExploreOutputDirectory_Click()";
            m_Log.LogRoutineIn(strRoutine);

            try
            {
                // The folder must already exist. This menu item never creates it.
                string strOutputDirectory = textBox_OutputDirectory.Text.Trim();
                if (!string.IsNullOrEmpty(strOutputDirectory))
                {
                    if (Directory.Exists(strOutputDirectory))
                    {
                        Process.Start("explorer.exe", strOutputDirectory);
                    }
                    else
                    {
                        MessageError(string.Format("Output directory [{0:s}] does not exists", strOutputDirectory));
                    }
                }
                else
                {
                    MessageError(string.Format("No output directory specified"));
                }
            }
            catch (Exception ex)
            {
                m_Log.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
            }

            m_Log.LogRoutineOut(strRoutine);
        }

		/// <summary>
		/// Shortcuts work as follows. Ctrl+Shift+C creates a sample DPB file. Ctrl+Shift+E and
		/// Ctrl+Shift+F explore the folder of the selected Build or Summary row. Ctrl+Shift+X or
		/// Ctrl+Alt+X export the current tab's list to CSV. F1 is matched but does nothing.
		/// </summary>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			string strRoutine = "ProcessCmdKey()";
			m_Log.LogRoutineIn(strRoutine);

			try
			{
				// keyData carries the key code together with its modifier flags, so each case
				// matches one exact combination; Ctrl+Shift+Alt+X matches neither X case.
				if (msg.Msg == WM_KEYDOWN || msg.Msg == WM_SYSKEYDOWN)
				{
					switch (keyData)
					{
						case Keys.F1: break;
						// CreateDpbSampleFile acts only when listView_Build has focus, so on other
						// tabs this shortcut does nothing.
						case Keys.C | Keys.Shift | Keys.Control: CreateDpbSampleFile(); break;
						// Column 6 holds the CVA file path in both the Build and the Summary list.
						case Keys.E | Keys.Shift | Keys.Control: LaunchExplorer(listView_Build, 6); break;
						case Keys.F | Keys.Shift | Keys.Control: LaunchExplorer(listView_Summary, 6); break;
						case Keys.X | Keys.Shift | Keys.Control: 
						case Keys.X | Keys.Control | Keys.Alt:
							{
													
							// On the Setup tab neither export branch runs, so nothing is written.
							if (tabControl_Main.SelectedTab == tabPage_Build)
							{
								ExportListView(listView_Build, "Build");
							}
							else if (tabControl_Main.SelectedTab == tabPage_Summary)
							{
								ExportListView(listView_Summary, "Summary");
							}
						}
						break;
					}
				}
			}
			catch (Exception ex)
			{
				m_Log.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
			}

			m_Log.LogRoutineOut(strRoutine);

			// The key is always passed on to the base class, so none of these shortcuts consumes
			// it.
			return base.ProcessCmdKey(ref msg, keyData);
		}

		private void tabControl_Main_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Back is hidden on the first tab and Next on the last. Both are shown on the middle
			// Build tab.
			if (tabControl_Main.SelectedTab == tabPage_Setup)
			{
				toolStripButton_Back.Visible = false;
				toolStripButton_Next.Visible = true;
			}
			else if (tabControl_Main.SelectedTab == tabPage_Build)
			{
				toolStripButton_Back.Visible = true;
				toolStripButton_Next.Visible = true;
			}
			else if (tabControl_Main.SelectedTab == tabPage_Summary)
			{
				toolStripButton_Back.Visible = true;
				toolStripButton_Next.Visible = false;
			}
		}

		/// <summary>
		/// Tab changes are refused while the form's analyze or build worker is busy. This includes
		/// Back and Next and the programmatic switches made by Re-analyze and Rebuild.
		/// </summary>
		private void tabControl_Main_Selecting(object sender, TabControlCancelEventArgs e)
		{
			// The compress worker is not checked here, so the tab headers stay usable while a Zip
			// is being written.
			if (backgroundWorker_Analyze.IsBusy || backgroundWorker_Build.IsBusy)
			{
				e.Cancel = true;
			}
		}

		private void toolStripButton_Back_Click(object sender, EventArgs e)
		{
			// On the Setup tab neither branch matches, so Back does nothing.
			if (tabControl_Main.SelectedTab == tabPage_Summary)
			{
				tabControl_Main.SelectedTab = tabPage_Build;
			}
			else if (tabControl_Main.SelectedTab == tabPage_Build)
			{
				tabControl_Main.SelectedTab = tabPage_Setup;
			}
		}

		private void toolStripButton_Next_Click(object sender, EventArgs e)
		{
			if (tabControl_Main.SelectedTab == tabPage_Setup)
			{
				tabControl_Main.SelectedTab = tabPage_Build;
			}
			else if (tabControl_Main.SelectedTab == tabPage_Build)
			{
				tabControl_Main.SelectedTab = tabPage_Summary;
			}
		}

		/// <summary>
		/// FillLevel1 must run before FillLevel2, because FillLevel2 reads the Level1 text box.
		/// </summary>
		private void textBox_Name_TextChanged(object sender, EventArgs e)
		{
			FillLevel1();
			FillLevel2();
			// Runs after both fills so it sees the new Level1 and Level2 text. Those boxes' own
			// TextChanged handlers have also re-evaluated the Analyze button.
			tabPage_Setup_AllowForward();
		}

		private void textBox_Author_TextChanged(object sender, EventArgs e)
		{
			tabPage_Setup_AllowForward();
		}

		/// <summary>
		/// Same effect as the OS handler. Only Level2 includes the OS part, so Level1 is left
		/// alone.
		/// </summary>
		private void comboBox_Bitness_SelectedIndexChanged(object sender, EventArgs e)
		{
			FillLevel2();
		}
        
		private void comboBox_OS_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Setting Level2 raises its TextChanged, which re-evaluates the Analyze and Re-analyze
			// buttons for the new OS choice.
			FillLevel2();
		}

		/// <summary>
		/// Any change to the input directory discards earlier Build and Summary results, since they
		/// no longer match the folder.
		/// </summary>
		private void textBox_InputDirectory_TextChanged(object sender, EventArgs e)
		{
			tabPage_Build_Clear();
            tabPage_Summary_Clear();
            tabPage_Setup_AllowForward();
            // Re-evaluated on every keystroke, so the Explore Input Directory item is enabled only
            // while the typed path exists.
            toolStripMenuItem_ExploreInputDirectory.Enabled = DoesInputDirectoryExist();
		}

		private void button_InputDirectory_Click(object sender, EventArgs e)
		{
			string strRoutine = "button_InputDirectory_Click()";
			m_Log.LogRoutineIn(strRoutine);

			try
			{
				// Cancelling the dialog leaves the box unchanged. Choosing a folder sets the text,
				// which clears both result tabs through TextChanged.
				BrowseDirectory(textBox_InputDirectory, "Select Input Directory");
			}
			catch (Exception ex)
			{
				m_Log.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
			}

			m_Log.LogRoutineOut(strRoutine);
		}

		private void textBox_BaseBuildDirectory_TextChanged(object sender, EventArgs e)
		{
			// The base directory feeds Level1 directly and Level2 through Level1, so both are
			// recomputed in that order.
			FillLevel1();
			FillLevel2();
			tabPage_Setup_AllowForward();
		}

		private void button_BaseBuildDirectory_Click(object sender, EventArgs e)
		{
			string strRoutine = "button_BaseBuildDirectory_Click()";
			m_Log.LogRoutineIn(strRoutine);

			try
			{
				// The chosen folder becomes the parent that FillLevel1 and FillLevel2 combine with
				// the pack name and the OS.
				BrowseDirectory(textBox_BaseBuildDirectory, "Select Base Output Directory");
			}
			catch (Exception ex)
			{
				m_Log.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
			}

			m_Log.LogRoutineOut(strRoutine);
		}

		private void textBox_Level1_TextChanged(object sender, EventArgs e)
		{
			tabPage_Setup_AllowForward();
		}

		private void textBox_Level2_TextChanged(object sender, EventArgs e)
		{
			tabPage_Setup_AllowForward();
		}

        private void button_OutputDirectory_Click(object sender, EventArgs e)
        {
            string strRoutine = "button_OutputDirectory_Click()";
            m_Log.LogRoutineIn(strRoutine);

            try
            {
                // The output directory is only typed or browsed here. It is used at compress time
                // as the archive's folder.
                BrowseDirectory(textBox_OutputDirectory, "Select Output Directory");
            }
            catch (Exception ex)
            {
                m_Log.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
            }

            m_Log.LogRoutineOut(strRoutine);
        }
        

        private void textBox_OutputDirectory_TextChanged(object sender, EventArgs e)
        {
            tabPage_Setup_AllowForward();
        }

        private void button_Analyze_Click(object sender, EventArgs e)
		{
			string strRoutine = "button_Analyze_Click()";
			m_Log.LogRoutineIn(strRoutine);

			try
			{
				// The busy check guards against re-entry, because the DoEvents loop inside
				// PerformAnalyzeInBackground keeps handling input while the job runs.
				if (!backgroundWorker_Analyze.IsBusy)
				{
                    PerformAnalyzeInBackground();
				}
			}
			catch (Exception ex)
			{
				m_Log.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
			}

			m_Log.LogRoutineOut(strRoutine);
		}

		private void button_AnalyzeCancel_Click(object sender, EventArgs e)
		{
			string strRoutine = "button_AnalyzeCancel_Click()";
			m_Log.LogRoutineIn(strRoutine);

			try
			{
				// Cancellation goes through m_dpb's flag instead of CancelAsync.
				// EndAnalyzeInBackground reads the same flag to choose the cancelled message.
				m_dpb.AnalyzeCancel = true;
			}
			catch (Exception ex)
			{
				m_Log.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
			}

			m_Log.LogRoutineOut(strRoutine);
		}

		private void toolStripMenuItem_SelectDpbCompliant_Click(object sender, EventArgs e)
		{
			// Also runs with null arguments from listView_Build_Fill to pre-check rows after each
			// analysis. Each change of Checked raises ItemChecked.
			foreach (ListViewItem lvi in listView_Build.Items)
			{
				// Column 4 is the DPB-compliant column. Any value other than "no" (trimmed, any
				// case) counts as compliant, including an empty cell.
				if (lvi.SubItems[4].Text.Trim().ToLower() != "no")
					lvi.Checked = true;
				else
					lvi.Checked = false;
			}
		}

		private void toolStripMenuItem_SelectAll_Click(object sender, EventArgs e)
		{
			// Each row's check change raises ItemChecked, so the Build button is re-evaluated once
			// per row.
			foreach (ListViewItem lvi in listView_Build.Items)
			{
				lvi.Checked = true;
			}
		}

		private void toolStripMenuItem_SelectNone_Click(object sender, EventArgs e)
		{
			foreach (ListViewItem lvi in listView_Build.Items)
			{
				lvi.Checked = false;
			}
		}

		private void toolStripMenuItem_Invert_Click(object sender, EventArgs e)
		{
			// Inverting with no rows checked checks them all, which enables Build through
			// ItemChecked.
			foreach (ListViewItem lvi in listView_Build.Items)
			{
				lvi.Checked = !lvi.Checked;
			}
		}

		private void contextMenuStrip_Build_Opening(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// The Build context menu is cancelled unless the list has focus and at least one row
			// is selected.
			e.Cancel = true;
			
			// Focus is required so that a right click elsewhere on the tab does not open a menu
			// that acts on a stale selection.
			if (listView_Build.Focused == true && listView_Build.SelectedItems.Count > 0)
			{
				e.Cancel = false;
			}
		}
		
		private void toolStripMenuItem_ViewCvaFile_Click(object sender, EventArgs e)
		{
			string strRoutine = "toolStripMenuItem_ViewCVAFile_Click()";
			m_Log.LogRoutineIn(strRoutine);

			try
			{
				// The selection count is taken once, before the loop, and decides in ViewFile
				// whether errors are shown or only logged.
				ListView.SelectedListViewItemCollection lvic = listView_Build.SelectedItems;
				foreach (ListViewItem lvi in lvic)
				{
					// DoEvents before each file keeps the window repainting while several files
					// are opened in turn.
					Application.DoEvents();
					Update();
					string strCvaFilename = lvi.SubItems[6].Text;
					// Passing the selection count means a missing file is reported through
					// MessageError only when one row is selected. With several rows it is just
					// logged.
					ViewFile(strCvaFilename, lvic.Count);
				}
			}
			catch (Exception ex)
			{
				m_Log.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
			}

			m_Log.LogRoutineOut(strRoutine);
		}

		private void toolStripMenuItem_ViewDpbFile_Click(object sender, EventArgs e)
		{
			string strRoutine = "toolStripMenuItem_ViewDPBFile_Click()";
			m_Log.LogRoutineIn(strRoutine);

			try
			{
				ListView.SelectedListViewItemCollection lvic = listView_Build.SelectedItems;
				foreach (ListViewItem lvi in listView_Build.SelectedItems)
				{
					Application.DoEvents();
					Update();
					string strCvaFilename = lvi.SubItems[6].Text;
					// Only the extension changes, so D:\In\pack1.cva becomes D:\In\pack1.dpb in
					// the same folder.
					string strDpbFilename = Path.ChangeExtension(strCvaFilename, ".dpb");
					ViewFile(strDpbFilename, lvic.Count);
				}
			}
			catch (Exception ex)
			{
				m_Log.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
			}

			m_Log.LogRoutineOut(strRoutine);
		}

		private void toolStripMenuItem_CreateDpbFile_Click(object sender, EventArgs e)
		{
			CreateDpbSampleFile();
		}

		private void toolStripMenuItem_Explore_Click(object sender, EventArgs e)
		{
			LaunchExplorer(listView_Build, 6);
		}

		private void listView_Build_ColumnClick(object sender, ColumnClickEventArgs e)
		{
			string strRoutine = "listView_DriverPacks_ColumnClick()";
			m_Log.LogRoutineIn(strRoutine);

			try
			{
                // lvwColumnSorter is shared with listView_Summary, so its SortColumn and Order
                // carry over between the two lists.
                if (e.Column == lvwColumnSorter.SortColumn)
                {
                    // Reverse the current sort direction for this column.
                    if (lvwColumnSorter.Order == SortOrder.Ascending)
                    {
                        lvwColumnSorter.Order = SortOrder.Descending;
                    }
                    else
                    {
                        lvwColumnSorter.Order = SortOrder.Ascending;
                    }
                }
                else
                {
                    // Set the column number that is to be sorted; default to ascending.
                    lvwColumnSorter.SortColumn = e.Column;
                    lvwColumnSorter.Order = SortOrder.Ascending;
                }

                // Perform the sort with these new sort options.
                listView_Build.Sort();
                // Stripes are reapplied after sorting because ColorListViewRows colours rows by
                // position.
                ColorListViewRows(listView_Build);
            }
			catch (Exception ex)
			{
				m_Log.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
			}

			m_Log.LogRoutineOut(strRoutine);
		}

		/// <summary>
		/// Build is enabled only while at least one row is checked.
		/// </summary>
		private void listView_Build_ItemChecked(object sender, ItemCheckedEventArgs e)
		{
            button_Build.Enabled = tabpage_Build_Complete();
		}

		private void toolStripTextBox_Extension_TextChanged(object sender, EventArgs e)
		{
			// Leading and trailing spaces are ignored, so a box holding only spaces keeps Add
			// Extension disabled.
			toolStripButton_AddExt.Enabled = !string.IsNullOrEmpty(toolStripTextBox_Extension.Text.Trim());
		}

		private void toolStripButton_AddExtension_Click(object sender, EventArgs e)
		{
			// Only the text after the last dot is kept. "File.INF" becomes "inf" and ".sys"
			// becomes "sys", while "inf." leaves an empty string and the box is cleared.
			string[] parts = toolStripTextBox_Extension.Text.Trim().ToLower().Split(new char[] { '.' });
            // With no dot in the text, this whole trimmed, lowercased value is the extension, so
            // "INF" becomes "inf".
            string strExtension = toolStripTextBox_Extension.Text.Trim().ToLower();
			
			// "*.inf" splits into "*" and "inf", and only "inf" is kept.
			if(parts.Length > 1)
			{
				strExtension = parts[parts.Length - 1];
			}

			if (!string.IsNullOrEmpty(strExtension))
            {
                while(strExtension.IndexOf('.') >= 0)
			    {
                    strExtension = strExtension.Remove(strExtension.IndexOf('.'), 1);
                }
                // Writing the normalised text back raises TextChanged, which sets the Add button
                // from the new value.
                toolStripTextBox_Extension.Text = strExtension;

                // Matched exactly against the list box. Input was lowercased above, so entries
                // that differ only in case are not added twice.
                if (listBox_Extensions.Items.IndexOf(strExtension) < 0)
                {
                    listBox_Extensions.Items.Add(strExtension);
					toolStripTextBox_Extension.Text = "";
                }
                else
                {
                    // On a duplicate the normalised text stays in the box so the user can see what
                    // was rejected.
                    MessageWarning(string.Format("Extension [{0:s}] is already in the extension list", strExtension));
                }
            }
			else
			{
				toolStripTextBox_Extension.Text = "";
			}
		}

		private void toolStripMenuItem_DeleteExtension_Click(object sender, EventArgs e)
		{
			// Removes the first selected item until none remain, because the selection collection
			// changes with every removal.
			while (listBox_Extensions.SelectedItems.Count > 0)
			{
				listBox_Extensions.Items.Remove(listBox_Extensions.SelectedItems[0]);
			}
		}

		private void toolStripMenuItem_Clear_Click(object sender, EventArgs e)
		{
			// Clearing needs confirmation. The menu text describes an empty list as including all
			// files.
			if (MessageBox.Show("Are you sure you want to clear all extensions?", "Confirm", MessageBoxButtons.YesNo) == DialogResult.Yes)
			{
				listBox_Extensions.Items.Clear();
			}
		}

        private void toolStripMenuItem_SetDefaultExtensions_Click(object sender, EventArgs e)
        {
            // The defaults are stored as the plain strings shown, exactly like user entries. The
            // sorted list box orders them alphabetically.
            string[] arrayDefaults = { "cab", "cat", "dll", "exe", "inf", "msi", "sys", "??_" };

            if (MessageBox.Show("Are you sure you want to set extensions to the defaults?", "Confirm", MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                // The earlier entries are discarded only after the user confirms.
                listBox_Extensions.Items.Clear();
                foreach (string str in arrayDefaults)
                {
                    listBox_Extensions.Items.Add(str);
                }
            }
        }

        /// <summary>
        /// Switches to Setup first, then reuses the Analyze handler and its busy check.
        /// </summary>
        private void button_ReAnalyze_Click(object sender, EventArgs e)
        {
            string strRoutine = "button_ReAnalyze_Click()";
            m_Log.LogRoutineIn(strRoutine);

            try
            {
                // The tab switch can be refused by the Selecting handler while analyze or build is
                // busy. The Analyze handler still runs after that.
                tabControl_Main.SelectedTab = tabPage_Setup;
                button_Analyze_Click(sender, e);
            }
            catch (Exception ex)
            {
                m_Log.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
            }

            m_Log.LogRoutineOut(strRoutine);
        }

        private void button_Build_Click(object sender, EventArgs e)
		{
			string strRoutine = "button_Build_Click()";
			m_Log.LogRoutineIn(strRoutine);

			try
			{
				// The Build button is hidden during a build, so this check matters mainly for
				// Rebuild and BuildDriverPack, which call into the same path.
				if (!backgroundWorker_Build.IsBusy)
				{
                    PerformBuildInBackground();
				}
			}
			catch (Exception ex)
			{
				m_Log.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
			}

			m_Log.LogRoutineOut(strRoutine);
		}

		private void button_BuildCancel_Click(object sender, EventArgs e)
		{
			string strRoutine = "button_BuildCancel_Click()";
			m_Log.LogRoutineIn(strRoutine);

			try
			{
				// The flag is reset at the start of every PerformBuildInBackground, so a cancel
				// only affects the run in progress.
				m_dpb.BuildCancel = true;
			}
			catch (Exception ex)
			{
				m_Log.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
			}

			m_Log.LogRoutineOut(strRoutine);
		}

		private void toolStripMenuItem_ViewSummaryCvaFile_Click(object sender, EventArgs e)
		{
			string strRoutine = "toolStripMenuItem_ViewSummaryCvaFile_Click()";
			m_Log.LogRoutineIn(strRoutine);

			try
			{
				ListView.SelectedListViewItemCollection lvic = listView_Summary.SelectedItems;
				foreach (ListViewItem lvi in listView_Summary.SelectedItems)
				{
					Application.DoEvents();
					Update();
					string strCvaFilename = lvi.SubItems[6].Text;
					ViewFile(strCvaFilename, lvic.Count);
				}
			}
			catch (Exception ex)
			{
				m_Log.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
			}

			m_Log.LogRoutineOut(strRoutine);
		}

		private void toolStripMenuItem_ViewSummaryDpbFile_Click(object sender, EventArgs e)
		{
			string strRoutine = "toolStripMenuItem_ViewSummaryDpbFile_Click()";
			m_Log.LogRoutineIn(strRoutine);

			try
			{
				ListView.SelectedListViewItemCollection lvic = listView_Summary.SelectedItems;
				foreach (ListViewItem lvi in listView_Summary.SelectedItems)
				{
					Application.DoEvents();
					Update();
					string strCvaFilename = lvi.SubItems[6].Text;
					string strDpbFilename = Path.ChangeExtension(strCvaFilename, ".dpb");
					ViewFile(strDpbFilename, lvic.Count);
				}
			}
			catch (Exception ex)
			{
				m_Log.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
			}

			m_Log.LogRoutineOut(strRoutine);
		}

		private void toolStripMenuItem_ExploreSummary_Click(object sender, EventArgs e)
		{
			LaunchExplorer(listView_Summary, 6);
		}

		private void listView_Summary_ColumnClick(object sender, ColumnClickEventArgs e)
		{
			string strRoutine = "listView_Summary_ColumnClick()";
			m_Log.LogRoutineIn(strRoutine);

			try
			{
				if (e.Column == lvwColumnSorter.SortColumn)
				{
					// Reverse the current sort direction for this column.
					if (lvwColumnSorter.Order == SortOrder.Ascending)
					{
						lvwColumnSorter.Order = SortOrder.Descending;
					}
					else
					{
						lvwColumnSorter.Order = SortOrder.Ascending;
					}
				}
				else
				{
					// Set the column number that is to be sorted; default to ascending.
					lvwColumnSorter.SortColumn = e.Column;
					lvwColumnSorter.Order = SortOrder.Ascending;
				}

				// Perform the sort with these new sort options.
				((ListView)sender).Sort();
				ColorListViewRows((ListView)sender);
			}
			catch (Exception ex)
			{
				m_Log.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
			}

			m_Log.LogRoutineOut(strRoutine);
		}

		/// <summary>
		/// Returns to the Build tab and reruns the build with the rows still checked there.
		/// </summary>
		private void button_Rebuild_Click(object sender, EventArgs e)
		{
			string strRoutine = "button_Rebuild_Click()";
			m_Log.LogRoutineIn(strRoutine);

			try
			{
				tabControl_Main.SelectedTab = tabPage_Build;
				button_Build_Click(sender, e);
			}
			catch (Exception ex)
			{
				m_Log.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
			}

			m_Log.LogRoutineOut(strRoutine);
		}

		private void button_Compress_Click(object sender, EventArgs e)
		{
			string strRoutine = "button_Compress_Click()";
			m_Log.LogRoutineIn(strRoutine);

			try
			{
                // There is no busy check here. The Compress button is hidden and Cancel shown
                // while a Zip is being written.
                PerformCompressInBackground();
				}
			catch (Exception ex)
			{
				m_Log.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
			}

			m_Log.LogRoutineOut(strRoutine);
		}

        private void button_CompressCancel_Click(object sender, EventArgs e)
		{
			string strRoutine = "button_CompressCancel_Click()";
			m_Log.LogRoutineIn(strRoutine);

			try
			{
				// The flag is set only while the zip worker runs. The Cab container is packed
				// without a worker, so this button has no effect on it.
				if (backgroundWorker_Compress.IsBusy)
				{
					m_dpb.CompressCancel = true;
				}
			}
			catch (Exception ex)
			{
				m_Log.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
			}

			m_Log.LogRoutineOut(strRoutine);
		}

		private void PerformAnalyzeInBackground()
		{
			string strRoutine = "PerformAnalyzeInBackground()";
			m_Log.LogRoutineIn(strRoutine);

			try
			{
				// Analyze and Cancel share one cell of the layout; only one is visible at a time.
				button_Analyze.Visible = false;
				button_AnalyzeCancel.Visible = true;
				// The cancel flag is cleared before each run; otherwise a cancel from the previous
				// run would still be set.
				m_dpb.AnalyzeCancel = false;
				// Menus, the main toolbar and Back and Next are disabled so the user cannot start
				// another action during the run.
				EnableMenu(false);
				// Marquee because the analysis reports no total. UpdateProgress leaves the bar's
				// value untouched in this style.
				UpdateStatus("Analyzing input directory...", ProgressBarStyle.Marquee);
				// Output directory and container are not among the disabled fields.
				tabPage_Setup_EnableFields(false);
				// Clearing the Build list also removes any checks from the previous run, so the
				// Build button cannot act on old rows.
				tabPage_Build_Clear();
                tabPage_Summary_Clear();
                // Both result lists are emptied so the counts shown afterwards cover only this
                // run.
                m_dpb.ListCandidateSoftPaqs.Clear();
                m_dpb.ListRejectedSoftPaqs.Clear();
				// Resets m_dtStartTime and starts the one-second ticks that show the elapsed time.
				StartTimer(true);

                // The Setup values are handed to m_dpb before the worker starts, because
                // RunWorkerAsync is called without an argument.
                SaveSetup();

				m_dpb.backgroundWorker_Analyze.RunWorkerAsync();
				// This blocks until the analyze worker finishes while DoEvents keeps the form
				// responsive. The worker's completed event, and with it EndAnalyzeInBackground,
				// runs inside this loop.
				while (m_dpb.backgroundWorker_Analyze.IsBusy)
				{
					Application.DoEvents();
					Update();
				}
			}
			catch (Exception ex)
			{
				m_Log.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
			}

			m_Log.LogRoutineOut(strRoutine);
		}

		/// <summary>
		/// Runs from the analyze worker's completed event. strErrorMessage is the worker's Result
		/// and is empty on success.
		/// </summary>
		private void EndAnalyzeInBackground(string strErrorMessage)
		{
			string strRoutine = "EndAnalyzeInBackground()";

			m_Log.LogRoutineIn(strRoutine);

			try
			{
				// This mirrors the setup in PerformAnalyzeInBackground, restoring each control
				// whatever the outcome.
				button_AnalyzeCancel.Visible = false;
				button_Analyze.Visible = true;
				EnableMenu(true);
				// Empty text hides the status label, bar, progress label and elapsed label, and
				// sets the bar to Blocks.
				UpdateStatus("", ProgressBarStyle.Blocks);
				// Because the style is now Blocks, this sets Maximum and Value to 0, resetting the
				// bar, and hides the progress label.
				UpdateProgress(0, 0, "");
				tabPage_Setup_EnableFields(true);

                // Results are shown only for an uncancelled run with no error. The Build tab opens
                // only when the analysis produced at least one row.
                if (!m_dpb.AnalyzeCancel && string.IsNullOrEmpty(strErrorMessage))
                {
                    string strMessage = "SoftPaq directory Analyze completed\n" +
                                        string.Format("DPB-compliant SoftPaqs found: [{0:d}]\n", m_dpb.ListCandidateSoftPaqs.Count) +
                                        string.Format("Non-DPB compliant found: [{0:d}]\n", m_dpb.ListRejectedSoftPaqs.Count);

                    m_Log.LogStatus(strMessage);

                    // Fills the Build list from m_dpb's candidate and rejected lists, then
                    // pre-checks the compliant rows.
                    listView_Build_Fill();
                    // Logged after the list is filled, so the per-row log lines written by
                    // listView_Build_Fill come first.
                    m_dpb.LogAnalyzeSummary();
                    // With no rows the user stays on Setup, and the status message above is the
                    // only result.
                    if (listView_Build.Items.Count > 0)
                    {
                        tabControl_Main.SelectedTab = tabPage_Build;
                    }
                }
                else if (!string.IsNullOrEmpty(strErrorMessage))
                {
                    MessageError(string.Format("Driver Pack Build encountered this error: [{0:s}]", strErrorMessage));
                }
                else if (m_dpb.AnalyzeCancel)
                {
                    MessageWarning("Driver Pack Build cancelled by user");
                }
                else
                {
                    MessageError("Driver Pack Build encountered a critical unexpected error. Please review log file.");
                }

				// Only reached when nothing above threw. On an exception the timer keeps running,
				// but UpdateElapsedTime blanks the label once the worker is idle.
				StartTimer(false);
			}
			catch (Exception ex)
			{
				m_Log.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
				// An exception here is recorded as a cancel, so later checks of the flag treat the
				// run as not completed.
				m_dpb.AnalyzeCancel = true;
			}

			m_Log.LogRoutineOut(strRoutine);
		}

		private void PerformBuildInBackground()
		{
			string strRoutine = "PerformBuildInBackground()";
			m_Log.LogRoutineIn(strRoutine);

			try
			{
				// Re-analyze is hidden too, because starting an analysis would clear the list that
				// the build is reading.
				button_ReAnalyze.Visible= false;
				button_Build.Visible = false;
				button_BuildCancel.Visible = true;
				m_dpb.BuildCancel = false;
				EnableMenu(false);
				// Blocks style lets backgroundWorker_Build_ProgressChanged move the bar by SoftPaq
				// count.
				UpdateStatus("Building Driver Pack...", ProgressBarStyle.Blocks);
				tabPage_Build_EnableFields(false);
				tabPage_Summary_Clear();
				// The two result lists are emptied so that listView_Summary_Fill shows only this
				// run's directories.
				m_dpb.ListDirectoriesInDriverPack.Clear();
				m_dpb.ListDirectoriesNotInDriverPack.Clear();

				// Only checked rows go into the build. Column 6 holds the CVA file path, as laid
				// out by listView_Build_Fill.
				List<string> cvaFilenames = new List<string>();
				// Rows are read in their current sorted order, so the array handed to the worker
				// follows the list's display order.
				foreach (ListViewItem lvi in listView_Build.Items)
				{
					if (lvi.Checked)
					{
						string cvaFilename = lvi.SubItems[6].Text.Trim();
						cvaFilenames.Add(cvaFilename);
					}
				}

				StartTimer(true);
				// The Setup values, Level1 and Level2 included, are handed over as they are now.
				SaveSetup();
				m_dpb.Level1 = textBox_Level1.Text.Trim();
				m_dpb.Level2 = textBox_Level2.Text.Trim();
            
				// The extension list is pushed to m_dpb before the worker starts, so the build
				// uses the current list box contents.
				SaveExtensions();
				// The string array becomes the worker's DoWork argument. An empty array is passed
				// on as is when no row is checked.
				m_dpb.backgroundWorker_Build.RunWorkerAsync(cvaFilenames.ToArray());
				// This waits here, pumping messages, until the build worker completes.
				// EndBuildInBackground runs from the completed event during one of these DoEvents
				// calls.
				while (m_dpb.backgroundWorker_Build.IsBusy)
				{
					Application.DoEvents();
					Update();
				}
			}
			catch (Exception ex)
			{
				m_Log.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
			}

			m_Log.LogRoutineOut(strRoutine);
		}

		private void EndBuildInBackground(string strErrorMessage)
		{
			string strRoutine = "EndBuildInBackground()";
			m_Log.LogRoutineIn(strRoutine);

			try
			{
				button_BuildCancel.Visible = false;
				button_ReAnalyze.Visible = true;
				button_Build.Visible = true;
				EnableMenu(true);
				UpdateStatus("", ProgressBarStyle.Blocks);
				tabPage_Build_EnableFields(true);

                if (string.IsNullOrEmpty(strErrorMessage))
                {
                    try
                    {
                        // Both counts are read inside their own try, so a throwing getter is
                        // absorbed and the summary steps below still run.
                        int i1 = m_dpb.SoftPaqsInDriverPack;
                        int i2 = m_dpb.SoftPaqsNotInDriverPack;
                    }
                    catch (Exception ex)
                    {
                        string s = ex.Message;
                    }
                    // Rebuilds m_dpb's success and failed summary lists from the driver-pack
                    // records before the summary is logged and the readme, CSV, manifest and log
                    // files are generated.
                    listView_Summary_Fill();
                    m_dpb.LogBuildSummary();
                    // These output steps run in the same order in both branches; with an error
                    // they follow the error message.
                    m_dpb.GenerateReadMeFile();
                    m_dpb.GenerateCommaSeparatedValuesFile();
                    m_dpb.GenerateManifestXmlFile();
                    m_dpb.GenerateManifestXsdFile();
                    m_dpb.SaveLogFile();
                    if (listView_Summary.Items.Count > 0)
                    {
                        tabControl_Main.SelectedTab = tabPage_Summary;
                    }
                }
                else if (!string.IsNullOrEmpty(strErrorMessage))
                {
                    // An error still produces the summary and every output file from whatever the
                    // build recorded before it stopped.
                    MessageError(string.Format("Driver Pack Build encountered this error: [{0:s}]", strErrorMessage));
                    listView_Summary_Fill();
                    m_dpb.LogBuildSummary();
                    m_dpb.GenerateReadMeFile();
                    m_dpb.GenerateCommaSeparatedValuesFile();
                    m_dpb.GenerateManifestXmlFile();
                    m_dpb.GenerateManifestXsdFile();
                    m_dpb.SaveLogFile();
                    if (listView_Summary.Items.Count > 0)
                    {
                        tabControl_Main.SelectedTab = tabPage_Summary;
                    }
                }
                else if (m_dpb.BuildCancel)
                {
                    MessageWarning("Driver Pack Build cancelled by user");
                }
                else
                {
                    MessageError("Driver Pack Build encountered a critical unexpected error. Please review log file.");
                }

				// Stops the elapsed-time ticks. The label itself is blanked by UpdateStatus above.
				StartTimer(false);
			}
			catch (Exception ex)
			{
				m_Log.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
			}

			m_Log.LogRoutineOut(strRoutine);
		}

		private void PerformCompressInBackground()
		{
			string strRoutine = "PerformCompressInBackground()";
			m_Log.LogRoutineIn(strRoutine);

			try
			{
				// Rebuild and Compress are hidden while compression runs, leaving only Cancel in
				// that area.
				button_Rebuild.Visible = false;
				button_Compress.Visible = false;
				button_CompressCancel.Visible = true;
				// Reset before each run so a cancel from an earlier compression is not carried
				// over.
				m_dpb.CompressCancel = false;
				EnableMenu(false);
				UpdateStatus("Compressing driver pack directory...", ProgressBarStyle.Blocks);

				// The archive goes in the output directory typed on the Setup tab, with the file
				// name chosen by m_dpb.
				string strDestinationZipFile = Path.Combine(textBox_OutputDirectory.Text.Trim(), m_dpb.GetNewZipFilename());
				// Index 1 is Cab, following the Zip, Cab order set in ComboBox_Container_Fill. The
				// file name from GetNewZipFilename keeps its base name, and only its extension is
				// swapped.
				if (comboBox_Container.SelectedIndex == 1)
				{
					strDestinationZipFile = Path.ChangeExtension(strDestinationZipFile, "cab");
				}

				// An archive with the same name from an earlier run is deleted first. The new pack
				// replaces it and never adds to it.
				if (File.Exists(strDestinationZipFile))
				{
					File.Delete(strDestinationZipFile);
				}

				if (!File.Exists(strDestinationZipFile))
				{
					// The pack source is the Level2 text box, the OS-specific directory under the
					// driver pack directory.
					string strSourceDir = textBox_Level2.Text;
					if (Directory.Exists(strSourceDir))
					{
                        // The zip worker's argument is {destination archive, source directory}.
                        // Its Result is read back later as {destination, source, error}.
                        string[] items = { strDestinationZipFile, strSourceDir };

						// Container index 0 packs through the zip worker; index 1 packs
						// synchronously as a Cab. Any other index writes nothing.
						switch(comboBox_Container.SelectedIndex)
						{
							// Zip
							case 0: m_dpb.backgroundWorker_Compress.RunWorkerAsync(items);
									// This blocks while still pumping messages until the zip
									// worker finishes. EndCompressInBackground then runs from the
									// worker's completed event, inside one of these DoEvents
									// calls.
									while (m_dpb.backgroundWorker_Compress.IsBusy)
									{
										Application.DoEvents();
										Update();
									}
									break;

							// CAB
                            case 1: Directory.CreateDirectory(Path.GetDirectoryName(strDestinationZipFile));
                                    // The Cab container is packed synchronously on the UI thread.
                                    // The window keeps repainting only because the progress
                                    // callback reaches UpdateProgress, which pumps messages.
                                    Microsoft.Deployment.Compression.Cab.CabInfo cab = 
                                     new Microsoft.Deployment.Compression.Cab.CabInfo(strDestinationZipFile);
                                     // The true argument includes subdirectories, so the whole
                                     // tree under the Level2 directory goes into the Cab, packed
                                     // at maximum compression.
                                     cab.Pack(strSourceDir, true, Microsoft.Deployment.Compression.CompressionLevel.Max, 
                                     new EventHandler<Microsoft.Deployment.Compression.ArchiveProgressEventArgs>(CabProgressEventHandler));
                                     // Simulate BackgroundWorker Complete Event Args for Consistency	
                                     System.ComponentModel.RunWorkerCompletedEventArgs completedArgs = 
                                     new System.ComponentModel.RunWorkerCompletedEventArgs(
                                     new string[]{strDestinationZipFile, strSourceDir, ""},null,false);
									 // The Cab path has no worker, so it builds a completed-event
									 // argument itself. Its Result uses the same three-slot layout
									 // that EndCompressInBackground reads: {destination, source,
									 // error}. The empty error slot marks success.
									 EndCompressInBackground(completedArgs);									
									break;
						}
					}
					else
					{
						// Reached when the Level2 text names a folder that does not exist, for
						// example before any build has created it.
						string strMessage = string.Format("Driver pack directory [{0:s}] does not exist", strSourceDir);
						MessageError(strMessage);
					}
				}
				else
				{
					string strMessage = string.Format("Zip file [{0:s}] exists", strDestinationZipFile);
					MessageError(strMessage);
				}
			}
			catch (Exception ex)
			{
				m_Log.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
			}

			m_Log.LogRoutineOut(strRoutine);
		}

        /// <summary>
        /// Maps the Cab library's packing events onto the status bar label and progress bar.
        /// </summary>
        public void CabProgressEventHandler(object sender, Microsoft.Deployment.Compression.ArchiveProgressEventArgs e)
        {
            // Each progress type maps to one UpdateProgress call. UpdateProgress also pumps
            // messages, which keeps the window alive during the synchronous Cab pack.
            string strFilename = "";
            // The per-file cases cast byte counts to int for the progress bar. Any pair whose
            // value falls outside 0..max is silently ignored by UpdateProgress.
            switch (e.ProgressType)
            {
                // For a single file the bar runs from 0 to that file's total bytes, and the label
                // shows the shortened path.
                case Microsoft.Deployment.Compression.ArchiveProgressType.StartFile:
                    strFilename = GetModifiedFilename(e.CurrentFileName);
                    UpdateProgress((int)e.CurrentFileBytesProcessed, (int)e.CurrentFileTotalBytes,
                     string.Format("Adding file [{0:s}]", strFilename));
                    break;

                case Microsoft.Deployment.Compression.ArchiveProgressType.PartialFile:
                    strFilename = GetModifiedFilename(e.CurrentFileName);
                    UpdateProgress((int)e.CurrentFileBytesProcessed, (int)e.CurrentFileTotalBytes,
                     string.Format("Adding file [{0:s}]", strFilename));
                    break;

                case Microsoft.Deployment.Compression.ArchiveProgressType.FinishFile:
                    strFilename = GetModifiedFilename(e.CurrentFileName);
                    UpdateProgress((int)e.CurrentFileBytesProcessed, (int)e.CurrentFileTotalBytes,
                     string.Format("Added file [{0:s}]", strFilename));
                    break;

                case Microsoft.Deployment.Compression.ArchiveProgressType.StartArchive:
                    // At the start of the archive the bar's range becomes the archive's total
                    // bytes, with the value at 0.
                    UpdateProgress(0, (int)e.CurrentArchiveTotalBytes,
                     String.Format("{0:d} of {1:d} files compressed", 0, e.CurrentArchiveTotalBytes));
                    break;

                case Microsoft.Deployment.Compression.ArchiveProgressType.PartialArchive:
                    UpdateProgress(e.CurrentFileNumber, (int)e.CurrentArchiveBytesProcessed,
                     String.Format("{0:d} of {1:d} files compressed", e.CurrentArchiveBytesProcessed, e.CurrentArchiveTotalBytes));
                    break;

                case Microsoft.Deployment.Compression.ArchiveProgressType.FinishArchive:
                    UpdateProgress(e.CurrentFileNumber, (int)e.CurrentArchiveBytesProcessed,
                     String.Format("{0:d} of {1:d} files compressed", e.CurrentArchiveBytesProcessed, e.CurrentArchiveTotalBytes));
                    break;
            }
            return;
        }

		/// <summary>
		/// Shortens a path for the status bar to drive, ellipsis and file name. Example:
		/// C:\a\b\c\file.inf has four directory segments, so it shows as C:...\file.inf, because
		/// Path.Combine adds no separator after a bare drive. A path with fewer than three
		/// segments, such as C:\a\file.inf, is shown unchanged.
		/// </summary>
		private string GetModifiedFilename(string strOriginalFilename)
		{
			// Splits only on backslashes. A path with forward slashes counts as one segment and is
			// returned unchanged.
			string[] splitString = Path.GetDirectoryName(strOriginalFilename).Split(new char[] { '\\' });
            string strModifiedPathFilename = "";
			// C:\a\b\file.inf gives the three segments "C:", "a" and "b", so it is already
			// shortened to C:...\file.inf.
			if (splitString.Length >= 3)
			{
				string strDrive = splitString[0];
				string strFilename = Path.GetFileName(strOriginalFilename);
				strModifiedPathFilename = Path.Combine(strDrive, "...");
				strModifiedPathFilename = Path.Combine(strModifiedPathFilename, strFilename);
            }
            else
            {
                strModifiedPathFilename = strOriginalFilename;
            }
			return strModifiedPathFilename;
		}

		/// <summary>
		/// Expects e.Result to be a string array {destination, source, error}. On success the
		/// archive is shown in Explorer and readme.txt from Level2 opens in Notepad.
		/// </summary>
		private void EndCompressInBackground(System.ComponentModel.RunWorkerCompletedEventArgs e)
		{
			string strRoutine = "EndCompressInBackground()";
			m_Log.LogRoutineIn(strRoutine);

			try
			{
				// The controls are restored first, so the UI recovers even if reading the result
				// below throws.
				button_CompressCancel.Visible = false;
                button_Rebuild.Visible = true;
                button_Compress.Visible = true;
				EnableMenu(true);
				UpdateStatus("", ProgressBarStyle.Blocks);
				UpdateProgress(0, 0, "");

				// Result throws when the worker ended with an exception. That lands in the catch,
				// is logged, and skips the messages below.
				string[] processResult = (string[])e.Result;
				string strDestinationZipFile = processResult[0];
				string strSourceDir = processResult[1];
				string strErrorMessage = processResult[2];

				// Success needs both no cancel and an empty error slot. The Cab path always
				// supplies an empty slot.
				if (!m_dpb.CompressCancel && string.IsNullOrEmpty(strErrorMessage))
				{
					string strMessage = string.Format("Driver Pack Directory [{0:s}] saved successfully to [{1:s}]",
													  strSourceDir, strDestinationZipFile);
					MessageStatus(strMessage);
					// Explorer is given the archive's path, and Notepad then opens the readme in
					// the driver pack's OS directory.
					Process.Start(constExplorerFilename, strDestinationZipFile);
					// m_dpb.Level2 was set from the Level2 text box when the build started, or
					// from lvl2path on the headless path.
					string strReadmeFile = Path.Combine(m_dpb.Level2, "readme.txt");
					Process.Start(constNotepadFilename, strReadmeFile);
				}
				else if (m_dpb.CompressCancel)
				{
					// On cancel, the worker's error slot is the text of the warning.
					MessageWarning(strErrorMessage);
				}
				else if (!string.IsNullOrEmpty(strErrorMessage))
				{
					MessageError(string.Format("Driver Pack Build encountered this error: [{0:s}]", strErrorMessage));
				}
				else
				{
					MessageError("Driver Pack Compress encountered a critical unexpected error. Please review log file.");
				}

				StartTimer(false);
			}
			catch (Exception ex)
			{
				m_Log.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
			}

			m_Log.LogRoutineOut(strRoutine);
		}

		/// <summary>
		/// The status text is built from the two list counts. The reported percentage is not used.
		/// </summary>
		private void backgroundWorker_Analyze_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
		{
			string strRoutine = "backgroundWorker_Analyze_ProgressChanged()";

			try
			{
				// Pumps messages before updating the label, so the form keeps repainting as the
				// counts change.
				Application.DoEvents();
				Update();
				// Value and maximum are both 0. The bar is in Marquee style during analysis, so
				// only the text changes.
				UpdateProgress(0, 0, string.Format("DPB compliant: [{0:d}] / Non-DPB compliant: [{1:d}]",
						 m_dpb.ListCandidateSoftPaqs.Count, m_dpb.ListRejectedSoftPaqs.Count));
			}
			catch (Exception ex)
			{
				m_Log.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
				// A failure while reporting progress stops the analysis through the same flag that
				// the Cancel button sets.
				m_dpb.AnalyzeCancel = true;
			}
		}

		private void backgroundWorker_Analyze_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
		{
			string strRoutine = "backgroundWorker_Analyze_RunWorkerCompleted()";
			m_Log.LogRoutineIn(strRoutine);

			try
			{
                while (backgroundWorker_Analyze.IsBusy)
                {
                    Application.DoEvents();
                    Update();
                }
				// The worker's Result is its error text. A null Result counts as success, because
				// EndAnalyzeInBackground tests it with IsNullOrEmpty.
				EndAnalyzeInBackground((string)e.Result);
			}
			catch (Exception ex)
			{
				m_Log.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
				m_dpb.AnalyzeCancel = true;
			}

			m_Log.LogRoutineOut(strRoutine);
		}

		private void backgroundWorker_Build_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
		{
			string strRoutine = "backgroundWorker_Analyze_ProgressChanged()";

			try
			{
				Application.DoEvents();
				Update();
				// UserState is an object array of {SoftPaqs processed, SoftPaq total, directory
				// count}.
				object[] userState = (object[])e.UserState;
				// Convert.ToInt32 accepts any boxed numeric type. For example {3, 10, 42} moves
				// the bar to 3 of 10 and shows "3 of 10 SoftPaqs processed (42 directories)".
				int iSoftPaq = Convert.ToInt32(userState[0]);
				int iSoftPaqCount = Convert.ToInt32(userState[1]);
				int iDirectories = Convert.ToInt32(userState[2]);
				UpdateProgress(iSoftPaq, iSoftPaqCount, string.Format("{0:d} of {1:d} SoftPaqs processed ({2:d} directories)",
						 iSoftPaq, iSoftPaqCount, iDirectories));
			}
			catch (Exception ex)
			{
				m_Log.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
			}
		}

		private void backgroundWorker_Build_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
		{
			string strRoutine = "backgroundWorker_Build_RunWorkerCompleted()";
			m_Log.LogRoutineIn(strRoutine);

			try
			{
                while (backgroundWorker_Build.IsBusy)
                {
                    Application.DoEvents();
                    Update();
                }
				// A null Result is treated as success by EndBuildInBackground, which then fills
				// the summary and writes the output files.
				EndBuildInBackground((string)e.Result);
			}
			catch (Exception ex)
			{
				m_Log.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
			}

			m_Log.LogRoutineOut(strRoutine);
		}

		private void backgroundWorker_Compress_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
		{
			string strRoutine = "backgroundWorker_Compress_ProgressChanged()";

			try
			{
				Application.DoEvents();
				Update();

				// UserState is an object array of {files compressed, total files}.
				object[] userState = (object[])e.UserState;
				// For example {120, 400} moves the bar to 120 of 400 and shows "120 of 400 files
				// compressed".
				int iFiles = Convert.ToInt32(userState[0]);
				int iFileCount = Convert.ToInt32(userState[1]);
				UpdateProgress(iFiles, iFileCount, string.Format("{0:d} of {1:d} files compressed",
						 iFiles, iFileCount));
			}
			catch (Exception ex)
			{
				m_Log.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
			}
		}

		private void backgroundWorker_Compress_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
		{
			string strRoutine = "backgroundWorker_Compress_RunWorkerCompleted()";
			m_Log.LogRoutineIn(strRoutine);

			try
			{
                while (backgroundWorker_Compress.IsBusy)
                {
                    Application.DoEvents();
                    Update();
                }
				EndCompressInBackground(e);
			}
			catch (Exception ex)
			{
				m_Log.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
			}

			m_Log.LogRoutineOut(strRoutine);
		}

		/// <summary>
		/// Entry point for callers that drive the form without the Setup tab. A missing outputdir
		/// throws before the try block, so the caller receives the DirectoryNotFoundException. A
		/// missing prismMLdir is thrown inside the try and is only logged.
		/// </summary>
		public void PerformAnalyze(string prismMLdir, string spName, string osBitNess, string rootFolder, string outputdir = "")
		{
            // Directory.Exists returns false for the default empty outputdir, so a call without an
            // output directory always throws.
            if (Directory.Exists(outputdir)) { 
                lvl1path = Path.Combine(outputdir, spName);
                // Example: outputdir D:\Out, spName SP1, rootFolder Drivers and osBitNess wt64
                // give lvl1path D:\Out\SP1 and lvl2path D:\Out\SP1/Drivers/wt64. The mixed
                // separators come from plain string concatenation.
                lvl2path = lvl1path + "/" + rootFolder + "/" + osBitNess;
            }else
            {
                throw new DirectoryNotFoundException("Directory does not exist or could not be found: " + outputdir);
            }

			string strRoutine = "PerformAnalyze()";
			m_Log.LogRoutineIn(strRoutine);

			try
			{
				// The pack name stored in m_dpb is the OS code, not spName. spName only forms the
				// lvl1path folder.
				m_dpb.Name = osBitNess;
				m_dpb.Author = "Mad Build System";
				// Parsed by the string overload of GetOsBitness. An unrecognised code becomes
				// eOB_Unknown.
				m_dpb.OsBitness = GetOsBitness(osBitNess);
				// Unlike outputdir, a missing input directory is thrown inside the try, so it is
				// logged and the analysis never starts.
				if (Directory.Exists(prismMLdir))
				{
					m_dpb.InputDirectory = prismMLdir;
				}
				else
				{
					throw new DirectoryNotFoundException("Directory does not exist or could not be found: " + prismMLdir);
				}
				// The build directory is the application's base directory, not a value supplied by
				// the caller.
				m_dpb.BuildDirectory = AppDomain.CurrentDomain.BaseDirectory;

				// Unlike PerformAnalyzeInBackground, this path neither clears the result lists nor
				// resets AnalyzeCancel before starting.
				m_dpb.backgroundWorker_Analyze.RunWorkerAsync();
				// The completed event runs inside this loop and calls EndAnalyzeInBackground,
				// which fills listView_Build and pre-checks compliant rows for BuildDriverPack.
				while (m_dpb.backgroundWorker_Analyze.IsBusy)
				{
					Application.DoEvents();
					Update();
				}
			}
			catch (Exception ex)
			{
				m_Log.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
			}

			m_Log.LogRoutineOut(strRoutine);
		}

		/// <summary>
		/// Headless counterpart of the Build button. It builds from the rows checked in
		/// listView_Build, which the analyze completion fills and pre-checks through Select
		/// DPB-Compliant.
		/// </summary>
		public void BuildDriverPack()
		{
			string strRoutine = "BuildDriverPack()";
			m_Log.LogRoutineIn(strRoutine);

			try
			{
				// Returns silently if a build is already running. The caller gets no sign that
				// nothing was started.
				if (!backgroundWorker_Build.IsBusy)
				{
					PerformBuild();
				}
			}
			catch (Exception ex)
			{
				m_Log.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
			}

			m_Log.LogRoutineOut(strRoutine);
		}

		/// <summary>
		/// Same steps as PerformBuildInBackground, without swapping buttons, clearing the Summary
		/// tab or resetting the build cancel flag.
		/// </summary>
		private void PerformBuild()
		{
			string strRoutine = "PerformBuild()";
			m_Log.LogRoutineIn(strRoutine);

			try
			{
				// Only the status text and bar are set. Buttons, tabs and menus keep their current
				// state during a headless build.
				UpdateStatus("Building Driver Pack...", ProgressBarStyle.Blocks);

				// Uses the same column 6 CVA path as the interactive build, so the rows checked by
				// the analysis completion decide what is built.
				List<string> cvaFilenames = new List<string>();
				foreach (ListViewItem lvi in listView_Build.Items)
				{
					if (lvi.Checked)
					{
						string cvaFilename = lvi.SubItems[6].Text.Trim();
						cvaFilenames.Add(cvaFilename);
					}
				}

				StartTimer(true);
				// These fields stay null unless PerformAnalyze has run in this form instance.
				m_dpb.Level1 = lvl1path;
				m_dpb.Level2 = lvl2path;
            
				SaveExtensions();
				// The completed event calls EndBuildInBackground during this loop, producing the
				// summary and output files as in the interactive path.
				m_dpb.backgroundWorker_Build.RunWorkerAsync(cvaFilenames.ToArray());
				while (m_dpb.backgroundWorker_Build.IsBusy)
				{
					Application.DoEvents();
					Update();
				}
			}
			catch (Exception ex)
			{
				m_Log.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
			}

			m_Log.LogRoutineOut(strRoutine);
		}

        private void InitializeForm()
		{
			string strRoutine = "InitializeForm()";
			m_Log.LogRoutineIn(strRoutine);

			try
			{
				// Grips are hidden so the toolbars cannot be dragged out of place.
				toolStrip_Main.GripStyle = ToolStripGripStyle.Hidden;
				toolStrip_Navigation.GripStyle = ToolStripGripStyle.Hidden;
				
				tabControl_Main.Dock = DockStyle.Fill;
				// Starting on Setup matches the Back button being hidden on the next line.
				tabControl_Main.SelectedTab = tabPage_Setup;
				toolStripButton_Back.Visible = false;
				UpdateStatus("", ProgressBarStyle.Blocks);

				// These create the list view columns, so they must run before anything fills rows.
				tabPage_Setup_Initialize();
				tabPage_Build_Initialize();
				tabPage_Summary_Initialize();

				// The window covers the primary screen's working area, which leaves the taskbar
				// visible.
				Left = 0;
				// The position is the screen origin and the size is the working area, so the
				// window does not cover the taskbar.
				Top = 0;
				Width = Screen.PrimaryScreen.WorkingArea.Width;
				Height = Screen.PrimaryScreen.WorkingArea.Height;
				Text = constApplicationName;
				// A 1000 ms interval refreshes the elapsed time once per second.
				timer_ElapsedTime.Interval = 1000;
			}
			catch (Exception ex)
			{
				m_Log.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
			}

			m_Log.LogRoutineOut(strRoutine);
		}

		private void ClearForm()
		{
			string strRoutine = "ClearForm()";
			m_Log.LogRoutineIn(strRoutine);

			try
			{
				// Clearing the Setup fields fires their TextChanged handlers. Clearing the input
				// directory also empties the Build and Summary lists.
				tabPage_Setup_Clear();
				tabPage_Build_Clear();
			}
			catch (Exception ex)
			{
				m_Log.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
			}

			m_Log.LogRoutineOut(strRoutine);
		}

		private void FillForm()
		{
			string strRoutine = "FillForm()";
			m_Log.LogRoutineIn(strRoutine);

			try
			{
				// The Setup fill loads saved defaults and the combo items; the Build fill only
				// logs its entry and exit.
				tabPage_Setup_Fill();
				tabPage_Build_Fill();
			}
			catch (Exception ex)
			{
				m_Log.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
			}

			m_Log.LogRoutineOut(strRoutine);
		}

		/// <summary>
		/// args[0] is the executable path and is logged as skipped, since it has no slash or dash.
		/// An empty argument makes Substring throw, and the empty catch then ends the loop without
		/// logging.
		/// </summary>
		private void ReadCommandLineArguments()
		{
			string strRoutine = "ReadCommandLineArguments()";
			m_Log.LogRoutineIn(strRoutine);

			try
			{
				// The first element is the executable path, so at least one argument is always
				// logged.
				string[] args = System.Environment.GetCommandLineArgs();
				foreach (string strArgument in args)
				{
					Application.DoEvents();
					Update();
					m_Log.LogStatus(string.Format("Argument found: [{0:s}]", strArgument));

					// Only the first character decides whether the text is treated as a switch.
					if (strArgument.Substring(0, 1) == "/" ||
						strArgument.Substring(0, 1) == "-")
					{
						// /FILENAME or -FILENAME is accepted in any case but has no effect.
						if (string.Compare(strArgument.Substring(1), constArg_Filename, StringComparison.OrdinalIgnoreCase) == 0)
						{
						}
						else
						{
							// Unknown switches are logged and otherwise ignored. Processing goes
							// on with the next argument.
							m_Log.LogStatus(string.Format("Unsupported argument found: [{0:s}]", strArgument));
						}
					}
					else
					{
						m_Log.LogStatus(string.Format("No slash or dash. Argument: [{0:s}] skipped)", strArgument));
					}
				}
			}
			catch (Exception)
			{
			}

			m_Log.LogRoutineOut(strRoutine);
		}

		private void EnableMenu(bool bEnable)
		{
			// The top-level File, View and Help menus are disabled as a whole, which also blocks
			// their drop-down items.
			toolStripMenuItem_File.Enabled = bEnable;
			toolStripMenuItem_View.Enabled = bEnable;
			toolStripMenuItem_Help.Enabled = bEnable;
		
			toolStripButton_Back.Enabled = bEnable;
			toolStripButton_Next.Enabled = bEnable;

			// The main toolbar holds the View and Explore split buttons, so disabling it blocks
			// those shortcuts as well.
			toolStrip_Main.Enabled = bEnable;
		}

		private void tabPage_Setup_Initialize()
		{
			string strRoutine = "tabPage_Setup_Initialize()";
			m_Log.LogRoutineIn(strRoutine);

			try
			{
				// Docking to Fill lets each control stretch to its table cell as the window is
				// resized.
				tableLayoutPanel_Setup.Dock = DockStyle.Fill;
				textBox_Name.Dock = DockStyle.Fill;
				textBox_Author.Dock = DockStyle.Fill;
				comboBox_OS.Dock = DockStyle.Fill;
				textBox_InputDirectory.Dock = DockStyle.Fill;
				button_InputDirectory.Dock = DockStyle.Fill;
				textBox_BaseBuildDirectory.Dock = DockStyle.Fill;
				button_BaseBuildDirectory.Dock = DockStyle.Fill;
				textBox_Level1.Dock = DockStyle.Fill;
                textBox_Level2.Dock = DockStyle.Fill;
                comboBox_Container.Dock = DockStyle.Fill;
                textBox_OutputDirectory.Dock = DockStyle.Fill;
                button_OutputDirectory.Dock = DockStyle.Fill;
				button_Analyze.Dock = DockStyle.Fill;
				button_AnalyzeCancel.Dock = DockStyle.Fill;

				toolStrip_Setup.GripStyle = ToolStripGripStyle.Hidden;

				// DropDownList prevents typed text, so SelectedIndex always refers to one of the
				// filled items.
				comboBox_OS.DropDownStyle = ComboBoxStyle.DropDownList;
                comboBox_Container.DropDownStyle = ComboBoxStyle.DropDownList;
                // Analyze stays disabled until tabPage_Setup_AllowForward finds every required
                // field filled in.
                button_Analyze.Enabled = false;
				button_AnalyzeCancel.Visible = false;
				// Evaluated once here; afterwards each change to the input directory text updates
				// it.
				toolStripMenuItem_ExploreInputDirectory.Enabled = DoesInputDirectoryExist();
			}
			catch (Exception ex)
			{
				m_Log.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
			}

			m_Log.LogRoutineOut(strRoutine);
		}

		private void tabPage_Setup_Clear()
		{
			string strRoutine = "tabPage_Setup_Clear()";
			m_Log.LogRoutineIn(strRoutine);

			try
			{
				// Clearing the name refills Level1 and Level2 through TextChanged, which is why
				// those boxes are cleared last.
				textBox_Name.Text = "";
				textBox_Author.Text = "";
				// At load this runs before ComboBox_OS_Fill, so index 0 is then the first designer
				// item until the fill replaces the list with the prompt first.
				comboBox_OS.SelectedIndex = 0;
				textBox_InputDirectory.Text = "";
				textBox_BaseBuildDirectory.Text = "";
				// Level1 and Level2 are cleared last. The earlier assignments fire TextChanged
				// handlers that would otherwise leave them refilled.
				textBox_Level1.Text = "";
				textBox_Level2.Text = "";
				// Focus goes to the first field the user normally fills in.
				textBox_Name.Focus();
			}
			catch (Exception ex)
			{
				m_Log.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
			}

			m_Log.LogRoutineOut(strRoutine);
		}

		private void tabPage_Setup_Fill()
		{
			string strRoutine = "tabPage_Setup_Fill()";
			// ReadDefaults runs before the combo fills, so ComboBox_OS_Fill then resets the OS to
			// the prompt and ComboBox_Container_Fill selects Cab, whatever the file held.
			m_Log.LogRoutineIn(strRoutine);

			try
			{
				// Defaults
				ReadDefaults(m_strDefaultsFilename);

				// Combo Boxes
				ComboBox_OS_Fill();
                // Selects Cab, so a new session compresses to Cab until the user picks Zip.
                ComboBox_Container_Fill();
                
				// Level 1
				FillLevel1();

				// Level 2
				FillLevel2();
			}
			catch (Exception ex)
			{
				m_Log.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
			}

			m_Log.LogRoutineOut(strRoutine);
		}

		private void tabPage_Setup_EnableFields(bool bEnable)
		{
			// The output directory box, its browse button and the container combo are left enabled
			// during analysis.
			textBox_Name.Enabled = bEnable;
			textBox_Author.Enabled = bEnable;
			comboBox_OS.Enabled = bEnable;
			textBox_InputDirectory.Enabled = bEnable;
			textBox_BaseBuildDirectory.Enabled = bEnable;
			button_InputDirectory.Enabled = bEnable;
			button_BaseBuildDirectory.Enabled = bEnable;
			textBox_Level1.Enabled = bEnable;
			textBox_Level2.Enabled = bEnable;
		}

		/// <summary>
		/// The dialog starts at the box's current folder when that folder exists. Cancel leaves the
		/// text unchanged.
		/// </summary>
		private void BrowseDirectory(TextBox tb, string strDescription)
		{
			string strRoutine = "BrowseDirectory()";
			m_Log.LogRoutineIn(strRoutine);

			try
			{
				// Blank or missing text leaves SelectedPath as it was, so the one shared dialog
				// starts at the last folder chosen in any box.
				string tbDirectory = tb.Text.Trim();
				if (!string.IsNullOrEmpty(tbDirectory))
				{
					if (Directory.Exists(tbDirectory))
					{
						folderBrowserDialog_Directory.SelectedPath = tbDirectory;
					}
				}

				// The dialog may create a new folder, so the chosen path can be one that did not
				// exist before browsing.
				folderBrowserDialog_Directory.ShowNewFolderButton = true;
				folderBrowserDialog_Directory.Description = strDescription;
				// Only OK copies the path back. The assignment then fires the box's TextChanged
				// handler.
				if (folderBrowserDialog_Directory.ShowDialog() == DialogResult.OK)
				{
					tb.Text = folderBrowserDialog_Directory.SelectedPath;
				}
			}
			catch (Exception ex)
			{
				m_Log.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
			}

			m_Log.LogRoutineOut(strRoutine);
		}

		/// <summary>
		/// Item positions are the contract with GetOsBitness(). Index 0 is the prompt and maps to
		/// eOB_Unknown, which tabPage_Setup_Complete rejects.
		/// </summary>
		private void ComboBox_OS_Fill()
		{
			// Windows 10 appears only as plain 32-bit and 64-bit entries here. The versioned codes
			// are reachable only through GetOsBitness(string).
			string[] items = new string[] { "Please select an operating system...",
											"Windows 7 32-bit", "Windows 7 64-bit",
											"Windows 8 32-bit", "Windows 8 64-bit",
											"Windows 8.1 32-bit", "Windows 8.1 64-bit",
											"Windows 10 32-bit", "Windows 10 64-bit",
			};

			// Clearing first removes the six items placed by InitializeComponent, so the list
			// always starts with the prompt.
			comboBox_OS.Items.Clear();
			foreach (string str in items)
			{
				comboBox_OS.Items.Add(str);
			}
			// Selecting the prompt raises SelectedIndexChanged, so Level2 ends in eOB_Unknown
			// until an OS is chosen.
			comboBox_OS.SelectedIndex = 0;
		}

		private void ComboBox_Container_Fill()
		{
			string[] items = new string[] { "Zip",
											"Cab"
			};

			// Clearing first keeps the Zip, Cab order exact even if the fill runs more than once.
			comboBox_Container.Items.Clear();
			foreach (string str in items)
			{
				comboBox_Container.Items.Add(str);
			}
			// Cab is the default container. PerformCompressInBackground treats index 0 as Zip and
			// index 1 as Cab.
			comboBox_Container.SelectedIndex = 1;
		}

		private void FillLevel1()
		{
			string strRoutine = "FillLevel1()";
			m_Log.LogRoutineIn(strRoutine);

			try
			{
				// With a blank base directory, Path.Combine returns the pack name alone, so Level1
				// becomes a relative name.
				string strParentDirectory = textBox_BaseBuildDirectory.Text.Trim();
				// The folder name is sanitised and spaces become underscores. Anything over 8
				// characters is cut to 7 plus "~": My_Driver_Pack (14 characters) becomes
				// My_Driv~, while an 8-character name is kept whole.
				string strDriverPackName = DpbClass.ReplaceInvalidCharacters(textBox_Name.Text.Trim()).Replace(' ', '_');
				if (strDriverPackName.Length > 8)
				{
					strDriverPackName = strDriverPackName.Substring(0, 7) + "~";
				}
				// Example: base D:\Build and name "Pack 1" become Pack_1, giving D:\Build\Pack_1.
				textBox_Level1.Text = Path.Combine(strParentDirectory, strDriverPackName);
			}
			catch (Exception ex)
			{
				m_Log.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
			}

			m_Log.LogRoutineOut(strRoutine);
		}

		private void FillLevel2()
		{
			string strRoutine = "FillLevel2()";
			m_Log.LogRoutineIn(strRoutine);

			try
			{
				// The base directory is combined again so that a relative Level1, such as a bare
				// pack name, is placed under it.
				string strParentDirectory = textBox_BaseBuildDirectory.Text.Trim();
				string strOsBitness = GetOsBitness().ToString();
				// When Level1 is rooted, Path.Combine returns it unchanged, so the base directory
				// is not added twice. Example: Level1 D:\Build\My_Driv~ with Windows 7 64-bit
				// selected gives D:\Build\My_Driv~\eOB_W764, using the enum member name as the
				// last folder.
				textBox_Level2.Text = Path.Combine(strParentDirectory, textBox_Level1.Text);
				// The OS folder is the enum member's name, taken from ToString, not the combo
				// text.
				textBox_Level2.Text = Path.Combine(textBox_Level2.Text, strOsBitness);
			}
			catch (Exception ex)
			{
				m_Log.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
			}

			m_Log.LogRoutineOut(strRoutine);
		}

		/// <summary>
		/// Every Setup text field, including the output directory, must be non-blank, and a real OS
		/// rather than the prompt must be selected. Directories are not checked for existence here.
		/// </summary>
		private bool tabPage_Setup_Complete()
		{
			// Starts false, and only the complete set of conditions below turns it true.
			bool bComplete = false;
			if (!string.IsNullOrEmpty(textBox_Name.Text.Trim()) &&
				!string.IsNullOrEmpty(textBox_Author.Text.Trim()) &&
				!string.IsNullOrEmpty(textBox_InputDirectory.Text.Trim()) &&
				!string.IsNullOrEmpty(textBox_BaseBuildDirectory.Text.Trim()) &&
                !string.IsNullOrEmpty(textBox_Level1.Text.Trim()) &&
                !string.IsNullOrEmpty(textBox_Level2.Text.Trim()) &&
                comboBox_OS.SelectedIndex > 0 &&
                !string.IsNullOrEmpty(textBox_OutputDirectory.Text.Trim())
                )
			{
				bComplete = true;
			}

			return bComplete;
		}

		private void tabPage_Setup_AllowForward()
		{
			// Runs on every relevant keystroke, so the buttons follow the fields' state
			// immediately.
			button_Analyze.Enabled = tabPage_Setup_Complete();
            // Re-analyze on the Build tab follows the same rule as Analyze.
            button_ReAnalyze.Enabled = button_Analyze.Enabled;
        }

		/// <summary>
		/// Blank text counts as a directory that does not exist.
		/// </summary>
		private bool DoesInputDirectoryExist()
		{
			string strRoutine = "toolStripButton_ExploreInputDirectory_Click()";
			bool bExists = false;
			try
			{
				// Trimmed first, so a path with surrounding spaces is still recognised.
				string strInputDirectory = textBox_InputDirectory.Text.Trim();
				if (!string.IsNullOrEmpty(strInputDirectory))
				{
					if (Directory.Exists(strInputDirectory))
					{
						bExists = true;
					}
				}
			}
			catch (Exception ex)
			{
				m_Log.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
			}

			return bExists;
		}

		/// <summary>
		/// Case indexes follow the item order in ComboBox_OS_Fill. Any other index, including -1
		/// with no selection, returns eOB_Unknown.
		/// </summary>
		private DpbClass.eOsBitness GetOsBitness()
		{
			string strRoutine = "GetOsBitness()";
			m_Log.LogRoutineIn(strRoutine);
			DpbClass.eOsBitness eOB = DpbClass.eOsBitness.eOB_Unknown;
			try
			{
                // With no selection, SelectedIndex is -1, which matches no case and leaves
                // eOB_Unknown.
                switch (comboBox_OS.SelectedIndex)
                {
                    case 0: eOB = DpbClass.eOsBitness.eOB_Unknown; break;
                    case 1: eOB = DpbClass.eOsBitness.eOB_W732; break;
                    case 2: eOB = DpbClass.eOsBitness.eOB_W764; break;
                    case 3: eOB = DpbClass.eOsBitness.eOB_W832; break;
                    case 4: eOB = DpbClass.eOsBitness.eOB_W864; break;
                    case 5: eOB = DpbClass.eOsBitness.eOB_W8132; break;
                    case 6: eOB = DpbClass.eOsBitness.eOB_W8164; break;
                    case 7: eOB = DpbClass.eOsBitness.eOB_WT32; break;
                    case 8: eOB = DpbClass.eOsBitness.eOB_WT64; break;
                }
			}
			catch (Exception ex)
			{
				m_Log.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
			}

			m_Log.LogRoutineOut(strRoutine);

			return eOB;
		}

		/// <summary>
		/// Matching is case-insensitive, and an unknown code returns eOB_Unknown. A null code
		/// throws inside the try, is logged, and also yields eOB_Unknown.
		/// </summary>
		private DpbClass.eOsBitness GetOsBitness(string strOsBitness)
		{
			string strRoutine = "GetOsBitness()";
			m_Log.LogRoutineIn(strRoutine);
			DpbClass.eOsBitness eOB = DpbClass.eOsBitness.eOB_Unknown;
			try
			{
				// Example: "WT64_1809" is lowercased to "wt64_1809" and maps to eOB_WT64_1809.
				switch (strOsBitness.ToLower())
				{
					case "none": eOB = DpbClass.eOsBitness.eOB_Unknown; break;
					case "w732": eOB = DpbClass.eOsBitness.eOB_W732; break;
					case "w764": eOB = DpbClass.eOsBitness.eOB_W764; break;
					case "w832": eOB = DpbClass.eOsBitness.eOB_W832; break;
					case "w864": eOB = DpbClass.eOsBitness.eOB_W864; break;
					case "w8132": eOB = DpbClass.eOsBitness.eOB_W8132; break;
					case "w8164": eOB = DpbClass.eOsBitness.eOB_W8164; break;
					case "wt32": eOB = DpbClass.eOsBitness.eOB_WT32; break;
					case "wt64": eOB = DpbClass.eOsBitness.eOB_WT64; break;
					case "wt32_1507" : eOB = DpbClass.eOsBitness.eOB_WT32_1507; break;
					case "wt64_1507" : eOB = DpbClass.eOsBitness.eOB_WT64_1507; break;
					case "wt32_1511" : eOB = DpbClass.eOsBitness.eOB_WT32_1511; break;
					case "wt64_1511" : eOB = DpbClass.eOsBitness.eOB_WT64_1511; break;
					case "wt32_1607" : eOB = DpbClass.eOsBitness.eOB_WT32_1607; break;
					case "wt64_1607" : eOB = DpbClass.eOsBitness.eOB_WT64_1607; break;
					case "wt32_1703" : eOB = DpbClass.eOsBitness.eOB_WT32_1703; break;
					case "wt64_1703" : eOB = DpbClass.eOsBitness.eOB_WT64_1703; break;
					case "wt64_1709" : eOB = DpbClass.eOsBitness.eOB_WT64_1709; break;
					case "wt64_1803" : eOB = DpbClass.eOsBitness.eOB_WT64_1803; break;
					case "wt64_1809" : eOB = DpbClass.eOsBitness.eOB_WT64_1809; break;
					case "wt64_1903" : eOB = DpbClass.eOsBitness.eOB_WT64_1903; break;
					case "wt64_1909" : eOB = DpbClass.eOsBitness.eOB_WT64_1909; break;
					case "wt64_2004" : eOB = DpbClass.eOsBitness.eOB_WT64_2004; break;
					case "wtiot32": eOB = DpbClass.eOsBitness.eOB_WTIOT32; break;
                    case "wtiot64": eOB = DpbClass.eOsBitness.eOB_WTIOT64; break;
                    case "wtiot64_1507": eOB = DpbClass.eOsBitness.eOB_WTIOT64_1507; break;
                    case "wtiot64_1607": eOB = DpbClass.eOsBitness.eOB_WTIOT64_1607; break;
                    case "wtiot64_1809": eOB = DpbClass.eOsBitness.eOB_WTIOT64_1809; break;
                    case "we8.1i32": eOB = DpbClass.eOsBitness.eOB_WE8_1I32; break;
                    case "we8.1i64": eOB = DpbClass.eOsBitness.eOB_WE8_1I64; break;
					case "posready732": eOB = DpbClass.eOsBitness.eOB_POSREADY732; break;
					case "posready764": eOB = DpbClass.eOsBitness.eOB_POSREADY764; break;
				}
			}
			catch (Exception ex)
			{
				m_Log.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
			}

			m_Log.LogRoutineOut(strRoutine);

			return eOB;
		}

		private void tabPage_Build_Initialize()
		{
			string strRoutine = "tabPage_Build_Initialize()";
			m_Log.LogRoutineIn(strRoutine);

			try
			{
				// Fill docking lets the list and the extensions box grow with the tab.
				tableLayoutPanel_Build.Dock = DockStyle.Fill;
				listView_Build.Dock = DockStyle.Fill;
				toolStripTextBox_Extension.Dock = DockStyle.Fill;
				listBox_Extensions.Dock = DockStyle.Fill;
				button_ReAnalyze.Dock = DockStyle.Fill;
				button_Build.Dock = DockStyle.Fill;
				button_BuildCancel.Dock = DockStyle.Fill;

				toolStrip_Build.Visible = true;
				toolStrip_Build.GripStyle = ToolStripGripStyle.Hidden;

				toolStrip_Ext.Visible = true;
				toolStrip_Ext.GripStyle = ToolStripGripStyle.Hidden;
			   toolStripTextBox_Extension.Text = "";
				// Checkboxes are what makes rows selectable for the build. Only checked rows are
				// passed to the worker.
				listView_Build.CheckBoxes = true;
				listView_Build.FullRowSelect = true;
				// Keeps the column position in step with the parallel right-justify array.
				int iColumn = 0;
				// ArrayBuildColumnRightJustify is read in step with the column names, so it needs
				// at least as many entries.
				foreach (string s in m_dpb.ArrayBuildColumnNames)
				{
					Application.DoEvents();
					Update();
					ColumnHeader ch = listView_Build.Columns.Add(s);
					if (m_dpb.ArrayBuildColumnRightJustify[iColumn++])
					{
						ch.TextAlign = HorizontalAlignment.Right;
					}
				}
				// Details view is needed for the columns to show at all.
				listView_Build.View = View.Details;
				// Sorted keeps extensions alphabetical whatever order they are added in.
				listBox_Extensions.Sorted = true;

                // Re-analyze and Build both start disabled. The Setup field handlers and
                // ItemChecked enable them later.
                button_ReAnalyze.Enabled = false;
				button_Build.Enabled = false;
				button_BuildCancel.Visible = false;
			}
			catch (Exception ex)
			{
				m_Log.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
			}

			m_Log.LogRoutineOut(strRoutine);
		}

		private void tabPage_Build_Clear()
		{
			string strRoutine = "tabPage_Build_Clear()";
			m_Log.LogRoutineIn(strRoutine);

			try
			{
				// Only rows are removed. The columns created by tabPage_Build_Initialize stay in
				// place.
				listView_Build.Items.Clear();
			}
			catch (Exception ex)
			{
				m_Log.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
			}
			m_Log.LogRoutineOut(strRoutine);
		}

		private void tabPage_Build_Fill()
		{
			string strRoutine = "tabPage_Build_Fill()";
			// Logs only its entry and exit; rows are added later by listView_Build_Fill after an
			// analysis.
			m_Log.LogRoutineIn(strRoutine);

			m_Log.LogRoutineOut(strRoutine);
		}

		private void tabPage_Build_EnableFields(bool bEnable)
		{
			toolStrip_Build.Enabled = bEnable;
			listView_Build.Enabled = bEnable;
		}

		/// <summary>
		/// A build needs at least one checked row.
		/// </summary>
		private bool tabpage_Build_Complete()
		{
			bool bComplete = false;
			
			if (listView_Build.CheckedItems.Count > 0)
            {
                bComplete = true;
            }

			return bComplete;
		}

		private void tabPage_Build_AllowForward()
		{
			// Build needs both a complete Setup tab and at least one checked row.
			button_Build.Enabled = tabPage_Setup_Complete() && tabpage_Build_Complete();
		}

		private void listView_Build_Fill()
		{
			string strRoutine = "listView_Build_Fill()";
			m_Log.LogRoutineIn(strRoutine);

			try
			{
                // Each row's first cell, the name, is logged under these headings as it is added.
                m_Log.LogStatus("Analyze Summary- Accepted Softpaq List");
                // Accepted SoftPaqs come first in blue and rejected ones follow in black. This
                // subitem order fixes the column indexes used elsewhere: 4 is DPB compliant and 6
                // is the CVA file.
                foreach (DpbClass.BuildRecord br in m_dpb.ListCandidateSoftPaqs)
				{
					// Seven cells, in the order of m_dpb's build column names: name, version,
					// category, type, DPB compliant, SoftPaq ID and CVA file.
					ListViewItem lvi = new ListViewItem(new string[] {br.Name, br.Version, br.Category, br.Type, br.DpbCompliant, br.SoftPaqID, br.CvaFilename});
					lvi.ForeColor = Color.Blue;
					// The Tag keeps the SoftPaq ID on the item itself.
					lvi.Tag = br.SoftPaqID;
					listView_Build.Items.Add(lvi);
					// lvi.Text is the first cell, so only the name is logged for each row.
					m_Log.LogIpSummary(lvi.Text);
				}

                m_Log.LogStatus("Analyze Summary- Rejected Softpaq List");
				foreach (DpbClass.BuildRecord br in m_dpb.ListRejectedSoftPaqs)
				{
					ListViewItem lvi = new ListViewItem(new string[] {br.Name, br.Version, br.Category, br.Type, br.DpbCompliant, br.SoftPaqID, br.CvaFilename});
					lvi.ForeColor = Color.Black;
					lvi.Tag = br.SoftPaqID;
					listView_Build.Items.Add(lvi);
					m_Log.LogIpSummary(lvi.Text);
				}

				// Sizes the columns to their contents and stripes the rows before the compliant
				// rows are checked.
				AdjustListViewColumns(listView_Build);
				tabPage_Build_AllowForward();
				// Pre-checks the compliant rows. Each change fires ItemChecked, which recomputes
				// the Build button after the AllowForward call above.
				toolStripMenuItem_SelectDpbCompliant_Click(null, null);
			}
			catch(Exception ex)
			{
				m_Log.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
			}
			m_Log.LogRoutineOut(strRoutine);
		}

		private void AdjustListViewColumns(ListView lv)
		{
			string strRoutine = "AdjustListViewColumns()";
			try
			{
				// An empty list would shrink every column to nothing, so header sizing is used
				// instead.
				if (lv.Items.Count > 0)
				{
					lv.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);
					ColorListViewRows(lv);
				}
				else
				{
					// Header sizing keeps the column titles readable when there are no rows.
					lv.AutoResizeColumns(ColumnHeaderAutoResizeStyle.HeaderSize);
				}
				
				if (lv == listView_Build)
				{
					// The DPB-compliant column is sized to its header instead of its contents.
					lv.AutoResizeColumn(4, ColumnHeaderAutoResizeStyle.HeaderSize);
				}
			}
			catch (Exception ex)
			{
				m_Log.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
			}
		}

		private void ColorListViewRows(ListView lv)
		{
			string strRoutine = "ColorListViewRows()";
			try
			{
				// Colour follows display position, so sorting changes which rows are grey.
				for (int i = 0; i < lv.Items.Count; i++)
				{
					// Even rows are light grey and odd rows white.
					if ((i % 2) == 0)
						lv.Items[i].BackColor = Color.LightGray;
					else
						lv.Items[i].BackColor = Color.White;
				}
			}
			catch (Exception ex)
			{
				m_Log.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
			}
		}

		/// <summary>
		/// Writes constDpbFile next to each selected CVA file as a .dpb file and opens it. It runs
		/// only when the Build list has focus and never overwrites an existing .dpb.
		/// </summary>
		void CreateDpbSampleFile()
		{
			string strRoutine = "CreateDpbSampleFile()";
			// Kept outside the inner try so that the code after the catch can close a writer left
			// open by a failed write.
			StreamWriter sw = null;
			m_Log.LogRoutineIn(strRoutine);

			try
			{
				// The file is created only when the Build list itself has focus.
				if (listView_Build.Focused == true)
				{
					foreach (ListViewItem lvi in listView_Build.SelectedItems)
					{
						string strCVAFilename = lvi.SubItems[6].Text;
  						if (!string.IsNullOrEmpty(strCVAFilename))
						{
							if (File.Exists(strCVAFilename))
							{
								// The .dpb file goes beside its CVA file with the same base name.
								string strDPBFilename = Path.ChangeExtension(strCVAFilename, ".dpb");
  								if (!string.IsNullOrEmpty(strDPBFilename))
								{
									if (!File.Exists(strDPBFilename))
									{
										try
										{
											// CreateText writes UTF-8. The existence check just
											// above means it never replaces an earlier file.
											sw = File.CreateText(strDPBFilename);
											foreach (string str in constDpbFile)
											{
												Application.DoEvents();
												Update();
												sw.WriteLine(str);
											}
											sw.Flush();
											sw.Close();
											sw = null;
											// Opens the new file with whatever program is
											// associated with the .dpb extension.
											Process.Start(strDPBFilename);
										}
										catch (Exception ex)
										{
											m_Log.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
										}
										// The writer is still set only when the write failed
										// before the close above, and it is closed here.
										if (sw != null)
										{
											sw.Flush();
											sw.Close();
										}
									}
									else
									{
										// MessageError only logs and writes to the console, so an
										// existing file is noted without a dialog.
										MessageError(string.Format("DPB file [{0:s}] already exists", strDPBFilename));
									}
								}
								else
								{
									MessageError(string.Format("Invalid DPB filename calculated"));
								}
							}
							else
							{
								MessageError(string.Format("CVA file [{0:s}] does not exist", strCVAFilename));
							}
						}
						else
						{
							MessageError(string.Format("Invalid CVA filename retrieved"));
						}
					}
				}
			}
			catch (Exception ex)
			{
				m_Log.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
			}

			m_Log.LogRoutineOut(strRoutine);
		}

		/// <summary>
		/// Opens the file through explorer.exe and returns whether it existed. Only a single
		/// selection reports problems through MessageError; with several, each problem is logged.
		/// </summary>
		private bool ViewFile(string strFilename, int iSelectedCount)
		{
			string strRoutine = "ViewFile()";
			m_Log.LogRoutineIn(strRoutine);
			bool bExists = false;

			try
			{
				if (!string.IsNullOrEmpty(strFilename))
				{
					if (File.Exists(strFilename))
					{
						// The path is handed to explorer.exe, which opens the file as a double
						// click would.
						Process.Start(constExplorerFilename, strFilename);
						bExists = true;
					}
					else
					{
						string strMessage = string.Format("File [{0:s}] does not exist.", strFilename);
						// A single selection raises the problem through MessageError; with several
						// selections each one is logged.
						if (iSelectedCount == 1)
						{
							MessageError(strMessage);
						}
						else
						{
							m_Log.LogError(strMessage);
						}
					}
				}
				else
				{
					string strMessage = string.Format("Invalid filename calculated.");
					if (iSelectedCount == 1)
					{
						MessageError(strMessage);
					}
					else
					{
						m_Log.LogError(strMessage);
					}
				}
			}
			catch (Exception ex)
			{
				m_Log.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
			}

			m_Log.LogRoutineOut(strRoutine);
			return bExists;
		}

		/// <summary>
		/// For each selected row, opens the folder that contains the CVA file in column iColumn. It
		/// does nothing unless the list has focus, and problems are only logged.
		/// </summary>
		private void LaunchExplorer(ListView lv, int iColumn)
		{
			string strRoutine = "LaunchExplorer()";
			m_Log.LogRoutineIn(strRoutine);

			try
			{
				// Without focus, as when the shortcut is pressed while another list is active,
				// nothing opens.
				if (lv.Focused == true)
				{
					foreach (ListViewItem lvi in lv.SelectedItems)
					{
						string strCVAFilename = lvi.SubItems[iColumn].Text;
  						if (!string.IsNullOrEmpty(strCVAFilename))
						{
							if (File.Exists(strCVAFilename))
							{
								// The folder of the CVA file is opened, not the file itself.
								string strDirectory = Path.GetDirectoryName(strCVAFilename);
  								if (!string.IsNullOrEmpty(strDirectory))
								{
									if (Directory.Exists(strDirectory))
									{
										// One Explorer window opens for each selected row, even
										// when several rows share a folder.
										Process.Start(constExplorerFilename, strDirectory);
									}
									else
									{
										m_Log.LogError(string.Format("Directory [{0:s}] does not exist.", strDirectory));
									}
								}
								else
								{
									m_Log.LogError(string.Format("Invalid directory calculated.", strDirectory));
								}
							}
							else
							{
								m_Log.LogError(string.Format("CVA file [{0:s}] does not exist.", strCVAFilename));
							}
						}
						else
						{
							m_Log.LogError(string.Format("Invalid CVA filename calculated.", strCVAFilename));
						}
					}
				}
			}
			catch (Exception ex)
			{
				m_Log.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
			}

			m_Log.LogRoutineOut(strRoutine);
		}

		private void tabPage_Summary_Initialize()
		{
			string strRoutine = "tabPage_Summary_Initialize()";
			m_Log.LogRoutineIn(strRoutine);

			try
			{
				tableLayoutPanel_Summary.Dock = DockStyle.Fill;
				listView_Summary.Dock = DockStyle.Fill;
				button_Rebuild.Dock = DockStyle.Fill;
				button_Compress.Dock = DockStyle.Fill;
				button_CompressCancel.Dock = DockStyle.Fill;

				toolStrip_Summary.GripStyle = ToolStripGripStyle.Hidden;

				listView_Summary.FullRowSelect = true;
				// State images drive the success and failed icons set by listView_Summary_Fill.
				listView_Summary.StateImageList = imageList_Summary;
				// Keeps the column position in step with the parallel right-justify array.
				int iColumn = 0;
				foreach (string s in m_dpb.ArraySummaryColumnNames)
				{
					Application.DoEvents();
					Update();
					ColumnHeader ch = listView_Summary.Columns.Add(s);
					if (m_dpb.ArraySummaryColumnRightJustify[iColumn++])
					{
						ch.TextAlign = HorizontalAlignment.Right;
					}
				}
				listView_Summary.View = View.Details;
				// Rebuild and Compress stay disabled until listView_Summary_Fill adds at least one
				// row.
				button_Rebuild.Enabled = false;
				button_Compress.Enabled = false;
				button_CompressCancel.Visible = false;
			}
			catch (Exception ex)
			{
				m_Log.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
			}

			m_Log.LogRoutineOut(strRoutine);
		}

		/// <summary>
		/// Clearing the summary also disables Rebuild and Compress until a new summary is filled.
		/// </summary>
		private void tabPage_Summary_Clear()
		{
			string strRoutine = "tabPage_Summary_Clear()";
			m_Log.LogRoutineIn(strRoutine);

			try
			{
				// Only rows are removed; the columns stay.
				listView_Summary.Items.Clear();
				button_Rebuild.Enabled = false;
				button_Compress.Enabled = false;
				button_CompressCancel.Visible = false;
			}
			catch (Exception ex)
			{
				m_Log.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
			}
			m_Log.LogRoutineOut(strRoutine);
		}

		private void tabPage_Summary_Fill()
		{
			string strRoutine = "tabPage_Summary_Fill()";
			// Logs only its entry and exit. The rows come from listView_Summary_Fill after a
			// build.
			m_Log.LogRoutineIn(strRoutine);

			m_Log.LogRoutineOut(strRoutine);
		}

		/// <summary>
		/// Rebuilds the success and failed summary lists from m_dpb's driver-pack records,
		/// rereading each CVA file for the display fields.
		/// </summary>
		private void listView_Summary_Fill()
		{
			string strRoutine = "listView_Summary_Fill()";
			m_Log.LogRoutineIn(strRoutine);

			try
			{
				// Cleared so that repeated builds do not pile up summary records.
				m_dpb.ListSuccessfulDirectories.Clear();
				foreach (DpbClass.DriverPackRecord dpr in m_dpb.ListDirectoriesInDriverPack)
				{
					// Each record's CVA file is read again for the display fields, so a file
					// removed since the build may leave those cells empty or throw.
					CvaFile cva = new CvaFile(m_Log, dpr.CvaFilename);
					DpbClass.SummaryRecord sr = new DpbClass.SummaryRecord();
					sr.Status = "Success";
					sr.Name = cva.Key_SoftwareTitle_US;
					sr.Version = cva.Key_General_Version;
					sr.Category = cva.Key_General_Category;
					sr.Type = cva.Key_General_Type;
					// Example: D:\In\pack1.cva gives the ID pack1.
					sr.SoftPaqID = Path.GetFileNameWithoutExtension(dpr.CvaFilename);
					sr.CvaFilename = dpr.CvaFilename;
					sr.DpbDirectory = dpr.DpbDirectory;
					sr.Message = dpr.Message;
					// Nine cells, with the CVA path in column 6, as in the Build list, so the
					// shared column 6 handlers work on both lists.
					ListViewItem lvi = new ListViewItem(new string[] {sr.Status, sr.Name, sr.Version, sr.Category, sr.Type, sr.SoftPaqID, sr.CvaFilename, sr.DpbDirectory, sr.Message});
					lvi.Tag = sr.SoftPaqID;
					// State images 0 and 1 are the first two imageList_Summary entries, used for
					// success and failed rows.
					lvi.StateImageIndex = 0;
					listView_Summary.Items.Add(lvi);
					m_dpb.ListSuccessfulDirectories.Add(sr);
				}

				// The failed list is rebuilt the same way, with status "Failed" and state image 1.
				m_dpb.ListFailedDirectories.Clear();
				foreach (DpbClass.DriverPackRecord dpr in m_dpb.ListDirectoriesNotInDriverPack)
				{
					CvaFile cva = new CvaFile(m_Log, dpr.CvaFilename);
					DpbClass.SummaryRecord sr = new DpbClass.SummaryRecord();
					sr.Status = "Failed";
					sr.Name = cva.Key_SoftwareTitle_US;
					sr.Version = cva.Key_General_Version;
					sr.Category = cva.Key_General_Category;
					sr.Type = cva.Key_General_Type;
					sr.SoftPaqID = Path.GetFileNameWithoutExtension(dpr.CvaFilename);
					sr.CvaFilename = dpr.CvaFilename;
					sr.DpbDirectory = dpr.DpbDirectory;
					sr.Message = dpr.Message;
					ListViewItem lvi = new ListViewItem(new string[] {sr.Status, sr.Name, sr.Version, sr.Category, sr.Type, sr.SoftPaqID, sr.CvaFilename, sr.DpbDirectory, sr.Message});
					lvi.Tag = sr.SoftPaqID;
					lvi.StateImageIndex = 1;
					listView_Summary.Items.Add(lvi);
					m_dpb.ListFailedDirectories.Add(sr);
				}

				// Columns are sized and rows striped once both groups have been added.
				AdjustListViewColumns(listView_Summary);
				// Rebuild and Compress are enabled only when the summary has rows.
				if (listView_Summary.Items.Count > 0)
				{
					button_Rebuild.Enabled = true;
					button_Compress.Enabled = true;
				}
			}

			catch (Exception ex)
			{
				m_Log.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
			}
			m_Log.LogRoutineOut(strRoutine);
		}

 		/// <summary>
 		/// Empty text hides the status label, progress bar, progress label and elapsed label. Any
 		/// other text shows them and resets the progress and elapsed text.
 		/// </summary>
 		private void UpdateStatus(string strText, ProgressBarStyle pbs)
		{
			// Any non-empty text shows the status controls; empty text hides them.
			if (!string.IsNullOrEmpty(strText))
			{
				toolStripStatusLabel_Status.Visible = true;
				toolStripStatusLabel_Status.Text = strText;
				toolStripProgressBar_Progress.Visible = true;
				// The style is set in both branches so a later UpdateProgress checks the right
				// style.
				toolStripProgressBar_Progress.Style = pbs;
				toolStripStatusLabel_Progress.Visible = true;
				toolStripStatusLabel_Progress.Text = "";
				toolStripStatusLabel_Progress.Visible = true;
				toolStripStatusLabel_ElapsedTime.Visible = true;
				toolStripStatusLabel_ElapsedTime.Text = "";
			}
			else
			{
				toolStripStatusLabel_Status.Visible = false;
				toolStripStatusLabel_Status.Text = "";
				toolStripProgressBar_Progress.Visible = false;
				// Set even while hidden, so the next call that shows the bar starts in the
				// requested style.
				toolStripProgressBar_Progress.Style = pbs;
				toolStripStatusLabel_Progress.Visible = false;
				toolStripStatusLabel_Progress.Text = "";
				toolStripStatusLabel_Progress.Visible = false;
				toolStripStatusLabel_ElapsedTime.Visible = false;
				toolStripStatusLabel_ElapsedTime.Text = "";
			}
		}

		private void UpdateProgress(int iValue, int iMax, string strText)
		{
			// Empty text hides the progress label without touching the bar.
			if (!string.IsNullOrEmpty(strText))
			{
				toolStripStatusLabel_Progress.Visible = true;
				toolStripStatusLabel_Progress.Text = strText;
			}
			else
			{
				toolStripStatusLabel_Progress.Visible = false;
			}
			
			// The value is applied only when the bar is not in Marquee style and Minimum <= iValue
			// <= iMax. An out-of-range pair such as (5, 3) leaves the bar untouched instead of
			// making ProgressBar.Value throw.
			if ((toolStripProgressBar_Progress.Style != ProgressBarStyle.Marquee) &&
				(toolStripProgressBar_Progress.Minimum <= iValue) && (iValue <= iMax))
			{
				// Maximum is set before Value so the new value is checked against the new range.
				toolStripProgressBar_Progress.Maximum = iMax;
				toolStripProgressBar_Progress.Value = iValue;
			}

			// Pumps messages because some callers, such as the Cab progress handler, run on the UI
			// thread for the whole operation.
			Application.DoEvents();
			Update();
		}

		private void StartTimer(bool bStart)
		{
			if (bStart)
			{
				// A new start time for each run, so the elapsed time counts from this stage only.
				m_dtStartTime = DateTime.Now;
				timer_ElapsedTime.Enabled = true;
			}
			else
			{
				// Only stops the ticks. The label keeps its last text until UpdateStatus or the
				// next tick changes it.
				timer_ElapsedTime.Enabled = false;
			}
		}

		/// <summary>
		/// The format is days.hh:mm:ss, so 1 day 2 h 3 min 4 s shows as 1.02:03:04. The label is
		/// blanked when neither the form's analyze nor build worker is busy.
		/// </summary>
		private void UpdateElapsedTime()
		{
			DateTime dtNow = DateTime.Now;
			DateTime dtBegin = DateTime.MinValue;

			string strText = "";
			// Analyze is checked before build. Both use the same start time and format.
			if (backgroundWorker_Analyze.IsBusy)
			{
				dtBegin = m_dtStartTime;
				TimeSpan ts = DateTime.Now - dtBegin;
				// Example: a run started 65 seconds ago shows "Elapsed Time: 0.00:01:05".
				strText = "Elapsed Time: " + string.Format("{0}.{1}:{2}:{3}", 
				                    ts.Days, ts.Hours.ToString("D2"), ts.Minutes.ToString("D2"), ts.Seconds.ToString("D2"));
			}
			else if (backgroundWorker_Build.IsBusy)
			{
				dtBegin = m_dtStartTime;
				TimeSpan ts = DateTime.Now - dtBegin;
				strText = "Elapsed Time: " + string.Format("{0}.{1}:{2}:{3}", 
				                    ts.Days, ts.Hours.ToString("D2"), ts.Minutes.ToString("D2"), ts.Seconds.ToString("D2"));
			}
			// Empty unless a worker is busy, which blanks the label once a run ends.
			toolStripStatusLabel_ElapsedTime.Text = strText;
		}

		private void MessageStatus(string strMessage)
		{
			// Nothing is shown in a dialog. The text goes to the log and the console only.
			m_Log.LogStatus(strMessage);
			Console.WriteLine("Status: " + strMessage);
		}

		private void MessageError(string strMessage)
		{
			try
			{
	            // The try keeps a closed log from turning an error report into an exception.
	            m_Log.LogError(strMessage);
				Console.WriteLine("Error: " + strMessage);
			}
			catch
			{
				// Trap errors just in case log file has been closed.
			}
		}

		private void MessageWarning(string strMessage)
		{
			// Unlike MessageError, this has no try, so a closed log lets the exception reach the
			// caller.
			m_Log.LogWarning(strMessage);
			Console.WriteLine("Warning: " + strMessage);
		}

		private void MessageException(string strMessage)
		{
			// The format call passes the text through unchanged.
			m_Log.LogException(string.Format("{0:s}", strMessage));
			Console.WriteLine("Exception: " + strMessage);
		}

		private void SaveSetup()
		{
			// These are the only Setup values handed over here. Level1, Level2, the output
			// directory and the extensions are passed separately.
			m_dpb.Name = textBox_Name.Text.Trim();
			m_dpb.Author = textBox_Author.Text.Trim();
			m_dpb.OsBitness = GetOsBitness();
			m_dpb.InputDirectory = textBox_InputDirectory.Text.Trim();
			// The build directory is the base folder, not the Level1 pack folder.
			m_dpb.BuildDirectory = textBox_BaseBuildDirectory.Text.Trim();
		}

		/// <summary>
		/// Copies the list box into m_dpb.Extensions. An empty list box yields an empty array, and
		/// exceptions are swallowed without logging.
		/// </summary>
		private void SaveExtensions()
		{
			string strRoutine = "SaveExtensions()";
			m_Log.LogRoutineIn(strRoutine);

			try
			{
				// Built fresh each time, so m_dpb.Extensions gets a new array that no longer
				// tracks the list box.
				List<string> list = new List<string>();
				foreach (string str in listBox_Extensions.Items)
				{
					list.Add(str);
				}
				// An empty list box yields an empty array.
				m_dpb.Extensions = list.ToArray();
			}
			catch (Exception)
			{
			}

			m_Log.LogRoutineOut(strRoutine);
		}

		/// <summary>
		/// Writes the list to Dpb_&lt;stage&gt;.csv in the temp folder, replacing any earlier
		/// export, and opens it with the associated program. Values are not quoted, so commas
		/// inside cells become spaces.
		/// </summary>
		private void ExportListView(ListView lv, string strStage)
		{
			string strRoutine = "ExportListView()";
			StreamWriter sw = null;
			char chComma = ',';
			char chSpace = ' ';
			m_Log.LogRoutineIn(strRoutine);

			try
			{
				// The temp folder is per user, so each user has their own export files.
				string strTempDirectory = Path.GetTempPath();
				// Stage "Build" gives Dpb_Build.csv and stage "Summary" gives Dpb_Summary.csv.
				string strFilename = string.Format("Dpb_{0:s}.csv", strStage);

				string strCommaSeparatedListFilename = Path.Combine(strTempDirectory, strFilename);
				if (File.Exists(strCommaSeparatedListFilename))
				{
					File.Delete(strCommaSeparatedListFilename);
				}

				// Deleting any earlier file first means the export always starts empty.
				sw = File.CreateText(strCommaSeparatedListFilename);

				string strLine = "";
				foreach (ColumnHeader ch in lv.Columns)
				{
					Application.DoEvents();
					Update();
					string str = ch.Text.Trim().Replace(chComma, chSpace);
					// Example: columns Name and Version give the header line "Name,Version,".
					strLine += str + chComma;
				}
				sw.WriteLine(strLine);

				foreach (ListViewItem lvi in lv.Items)
				{
					Application.DoEvents();
					Update();
					strLine = "";
					foreach (ListViewItem.ListViewSubItem lvsi in lvi.SubItems)
					{
						Application.DoEvents();
						Update();
						// A cell such as "1,2" is written as "1 2" so it stays in one column.
						string str = lvsi.Text.Trim().Replace(chComma, chSpace);
						strLine += str + chComma;
					}
					// Drops the trailing comma from data rows. The header line keeps its trailing
					// comma.
					strLine = strLine.Substring(0, strLine.Length - 1);
					sw.WriteLine(strLine);
				}

				sw.Flush();
				sw.Close();
				sw = null;
				// Opens the file with the program associated with .csv.
				Process.Start(strCommaSeparatedListFilename);
			}
			catch (Exception ex)
			{
				m_Log.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
			}
			// The writer is still set only when the export failed part way, and it is closed here.
			if (sw != null)
			{
				sw.Flush();
				sw.Close();
			}

			m_Log.LogRoutineOut(strRoutine);
		}

		private void SaveDefaults(string strDefaultsFilename)
		{
			string strRoutine = "SaveDefaults()";
			m_Log.LogRoutineIn(strRoutine);

			try
			{
				// An empty path skips saving entirely. Nothing is written and nothing is logged as
				// an error.
				if (!string.IsNullOrEmpty(strDefaultsFilename))
				{
					// All values are assigned through the DefaultsFile properties; this method
					// calls no separate save.
					DefaultsFile df = new DefaultsFile(strDefaultsFilename);

					df.Name = textBox_Name.Text.Trim();
					df.Author = textBox_Author.Text.Trim();
					// Index 1, "Windows 7 32-bit", becomes case 0 and "w732". The prompt, index 0,
					// becomes -1, matches no case, and leaves OsBitness unassigned.
					switch (comboBox_OS.SelectedIndex - 1)
					{
						case 0: df.OsBitness = "w732"; break;
						case 1: df.OsBitness = "w764"; break;
						case 2: df.OsBitness = "w832"; break;
						case 3: df.OsBitness = "w864"; break;
						case 4: df.OsBitness = "w8132"; break;
						case 5: df.OsBitness = "w8164"; break;
						case 6: df.OsBitness = "wt32"; break;
                        case 7: df.OsBitness = "wt64"; break;
                    }
					// Level1 and Level2 are not saved; on load they are worked out again from the
					// name and base directory.
					df.InputDirectory = textBox_InputDirectory.Text.Trim();
					df.BaseBuildDirectory = textBox_BaseBuildDirectory.Text.Trim();
                    df.OutputDirectory = textBox_OutputDirectory.Text.Trim();

                    // Copied from the list box in its sorted order.
                    List<string> list = new List<string>();
					foreach (string str in listBox_Extensions.Items)
					{
						list.Add(str);
					}
					// An empty list is stored through ClearExtensions rather than as an empty
					// array.
					if (list.Count > 0)
					{
						df.Extensions = list.ToArray();
					}
					else
					{
						df.ClearExtensions();
					}
				}
			}
			catch (Exception ex)
			{
				m_Log.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
			}

			m_Log.LogRoutineOut(strRoutine);
		}

		private void ReadDefaults(string strDefaultsFilename)
		{
			string strRoutine = "ReadDefaults()";
			m_Log.LogRoutineIn(strRoutine);

			try
			{
				// Without the file, every Setup field keeps the value ClearForm gave it.
				if (!string.IsNullOrEmpty(strDefaultsFilename))
				{
					if (File.Exists(strDefaultsFilename))
					{
						// The file path is handed to DefaultsFile, whose properties supply the
						// values read below.
						DefaultsFile df = new DefaultsFile(strDefaultsFilename);

						textBox_Name.Text = df.Name;
						textBox_Author.Text = df.Author;
						// Only a default case exists, so index 0 is selected for any stored code.
						// ComboBox_OS_Fill selects index 0 again right after.
						switch (df.OsBitness)
						{
							default: comboBox_OS.SelectedIndex = 0; break;
						}
						// Setting these boxes fires their TextChanged handlers, which clear the
						// result lists and recompute Level1 and Level2.
						textBox_InputDirectory.Text = df.InputDirectory;
						textBox_BaseBuildDirectory.Text = df.BaseBuildDirectory;
                        textBox_OutputDirectory.Text = df.OutputDirectory;
                        // Extensions that are present but empty in the file load as a single "*".
                        // A null list adds nothing.
                        if (df.Extensions != null)
						{
							if (df.Extensions.Length > 0)
							{
								foreach (string str in df.Extensions)
								{
									if (!string.IsNullOrEmpty(str))
									{
										// Loaded extensions are trimmed and lowercased to match
										// what the Add Extension box produces.
										listBox_Extensions.Items.Add(str.Trim().ToLower());
									}
								}
							}
							else
							{
								// An extensions entry that is present but holds no items loads as
								// a single "*" entry.
								listBox_Extensions.Items.Add("*");
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				m_Log.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
			}

			m_Log.LogRoutineOut(strRoutine);
		}

		protected override void Dispose( bool disposing )
		{
			// Managed components are released only on an explicit Dispose, not from the finalizer
			// path.
			if( disposing )
			{
				if (components != null) 
				{
					// Disposing the container releases the context menus, the timer and the image
					// list added to it.
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Creates, lays out and wires every control. The worker fields it creates are replaced in
		/// InitializeClasses, and ComboBox_OS_Fill replaces the OS combo's six items with a list
		/// that starts with a prompt.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormMain));
            this.menuStrip_Main = new System.Windows.Forms.MenuStrip();
            this.toolStripMenuItem_File = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_File_Exit = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_View = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_View_Log = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_View_Readme = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_Help = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_Help_About = new System.Windows.Forms.ToolStripMenuItem();
            this.statusStrip_Main = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabel_Status = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripProgressBar_Progress = new System.Windows.Forms.ToolStripProgressBar();
            this.toolStripStatusLabel_Progress = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabel_ElapsedTime = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStrip_Main = new System.Windows.Forms.ToolStrip();
            this.toolStripSplitButton_View = new System.Windows.Forms.ToolStripSplitButton();
            this.toolStripMenuItem_ViewSessionLog = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_ViewReadme = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSplitButton_Explore = new System.Windows.Forms.ToolStripSplitButton();
            this.toolStripMenuItem_ExploreInputDirectory = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_ExploreBuildDirectory = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_OutputDirectory = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStrip_Navigation = new System.Windows.Forms.ToolStrip();
            this.toolStripButton_Back = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton_Next = new System.Windows.Forms.ToolStripButton();
            this.folderBrowserDialog_Directory = new System.Windows.Forms.FolderBrowserDialog();
            this.tabPage_Build = new System.Windows.Forms.TabPage();
            this.tableLayoutPanel_Build = new System.Windows.Forms.TableLayoutPanel();
            this.toolStrip_Build = new System.Windows.Forms.ToolStrip();
            this.listView_Build = new System.Windows.Forms.ListView();
            this.contextMenuStrip_Build = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuItem_ViewCvaFile = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_ViewDpbFile = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_CreateDpbFile = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_Explore = new System.Windows.Forms.ToolStripMenuItem();
            this.button_Build = new System.Windows.Forms.Button();
            this.button_ReAnalyze = new System.Windows.Forms.Button();
            this.button_BuildCancel = new System.Windows.Forms.Button();
            this.listBox_Extensions = new System.Windows.Forms.ListBox();
            this.contextMenuStrip_Extensions = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuItem_DeleteExtension = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_Clear = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripMenuItem_SetDefaultExtensions = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStrip_Ext = new System.Windows.Forms.ToolStrip();
            this.toolStripTextBox_Extension = new System.Windows.Forms.ToolStripTextBox();
            this.toolStripButton_AddExt = new System.Windows.Forms.ToolStripButton();
            this.toolStripLabel_Build = new System.Windows.Forms.ToolStripLabel();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripSplitButton_SelectSoftPaqs = new System.Windows.Forms.ToolStripSplitButton();
            this.toolStripMenuItem_SelectDpbCompliant = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_SelectAll = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_SelectNone = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_Invert = new System.Windows.Forms.ToolStripMenuItem();
            this.tabPage_Setup = new System.Windows.Forms.TabPage();
            this.tableLayoutPanel_Setup = new System.Windows.Forms.TableLayoutPanel();
            this.label_Name = new System.Windows.Forms.Label();
            this.textBox_Name = new System.Windows.Forms.TextBox();
            this.label_Author = new System.Windows.Forms.Label();
            this.textBox_Author = new System.Windows.Forms.TextBox();
            this.label_OS = new System.Windows.Forms.Label();
            this.label_Level1 = new System.Windows.Forms.Label();
            this.label_InputDirectory = new System.Windows.Forms.Label();
            this.textBox_Level1 = new System.Windows.Forms.TextBox();
            this.textBox_InputDirectory = new System.Windows.Forms.TextBox();
            this.button_InputDirectory = new System.Windows.Forms.Button();
            this.label_BaseBuildDirectory = new System.Windows.Forms.Label();
            this.textBox_BaseBuildDirectory = new System.Windows.Forms.TextBox();
            this.label_Level2 = new System.Windows.Forms.Label();
            this.button_BaseBuildDirectory = new System.Windows.Forms.Button();
            this.textBox_Level2 = new System.Windows.Forms.TextBox();
            this.comboBox_OS = new System.Windows.Forms.ComboBox();
            this.toolStrip_Setup = new System.Windows.Forms.ToolStrip();
            this.toolStripLabel_Setup = new System.Windows.Forms.ToolStripLabel();
            this.label_Container = new System.Windows.Forms.Label();
            this.comboBox_Container = new System.Windows.Forms.ComboBox();
            this.button_AnalyzeCancel = new System.Windows.Forms.Button();
            this.button_Analyze = new System.Windows.Forms.Button();
            this.label_OutputDirectory = new System.Windows.Forms.Label();
            this.textBox_OutputDirectory = new System.Windows.Forms.TextBox();
            this.button_OutputDirectory = new System.Windows.Forms.Button();
            this.tabControl_Main = new System.Windows.Forms.TabControl();
            this.tabPage_Summary = new System.Windows.Forms.TabPage();
            this.tableLayoutPanel_Summary = new System.Windows.Forms.TableLayoutPanel();
            this.listView_Summary = new System.Windows.Forms.ListView();
            this.contextMenuStrip_Summary = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuItem_ViewSummaryCvaFile = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_ViewSummaryDpbFile = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_ExploreSummary = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStrip_Summary = new System.Windows.Forms.ToolStrip();
            this.toolStripLabel_Summary = new System.Windows.Forms.ToolStripLabel();
            this.button_CompressCancel = new System.Windows.Forms.Button();
            this.button_Compress = new System.Windows.Forms.Button();
            this.button_Rebuild = new System.Windows.Forms.Button();
            this.backgroundWorker_Analyze = new System.ComponentModel.BackgroundWorker();
            this.backgroundWorker_Build = new System.ComponentModel.BackgroundWorker();
            this.timer_ElapsedTime = new System.Windows.Forms.Timer(this.components);
            this.imageList_Summary = new System.Windows.Forms.ImageList(this.components);
            this.backgroundWorker_Compress = new System.ComponentModel.BackgroundWorker();
            this.menuStrip_Main.SuspendLayout();
            this.statusStrip_Main.SuspendLayout();
            this.toolStrip_Main.SuspendLayout();
            this.toolStrip_Navigation.SuspendLayout();
            this.tabPage_Build.SuspendLayout();
            this.tableLayoutPanel_Build.SuspendLayout();
            this.contextMenuStrip_Build.SuspendLayout();
            this.contextMenuStrip_Extensions.SuspendLayout();
            this.toolStrip_Ext.SuspendLayout();
            this.tabPage_Setup.SuspendLayout();
            this.tableLayoutPanel_Setup.SuspendLayout();
            this.toolStrip_Setup.SuspendLayout();
            this.tabControl_Main.SuspendLayout();
            this.tabPage_Summary.SuspendLayout();
            this.tableLayoutPanel_Summary.SuspendLayout();
            this.contextMenuStrip_Summary.SuspendLayout();
            this.toolStrip_Summary.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip_Main
            // 
            this.menuStrip_Main.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem_File,
            this.toolStripMenuItem_View,
            this.toolStripMenuItem_Help});
            this.menuStrip_Main.Location = new System.Drawing.Point(0, 0);
            this.menuStrip_Main.Name = "menuStrip_Main";
            this.menuStrip_Main.Size = new System.Drawing.Size(624, 24);
            this.menuStrip_Main.TabIndex = 0;
            this.menuStrip_Main.Text = "menuStrip1";
            // 
            // toolStripMenuItem_File
            // 
            this.toolStripMenuItem_File.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem_File_Exit});
            this.toolStripMenuItem_File.Name = "toolStripMenuItem_File";
            this.toolStripMenuItem_File.Size = new System.Drawing.Size(37, 20);
            this.toolStripMenuItem_File.Text = "&File";
            // 
            // toolStripMenuItem_File_Exit
            // 
            this.toolStripMenuItem_File_Exit.Name = "toolStripMenuItem_File_Exit";
            this.toolStripMenuItem_File_Exit.Size = new System.Drawing.Size(92, 22);
            this.toolStripMenuItem_File_Exit.Text = "E&xit";
            this.toolStripMenuItem_File_Exit.Click += new System.EventHandler(this.toolStripMenuItem_File_Exit_Click);
            // 
            // toolStripMenuItem_View
            // 
            this.toolStripMenuItem_View.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem_View_Log,
            this.toolStripMenuItem_View_Readme});
            this.toolStripMenuItem_View.Name = "toolStripMenuItem_View";
            this.toolStripMenuItem_View.Size = new System.Drawing.Size(44, 20);
            this.toolStripMenuItem_View.Text = "&View";
            // 
            // toolStripMenuItem_View_Log
            // 
            this.toolStripMenuItem_View_Log.Name = "toolStripMenuItem_View_Log";
            this.toolStripMenuItem_View_Log.Size = new System.Drawing.Size(136, 22);
            this.toolStripMenuItem_View_Log.Text = "Session &Log";
            this.toolStripMenuItem_View_Log.Click += new System.EventHandler(this.toolStripMenuItem_View_Log_Click);
            // 
            // toolStripMenuItem_View_Readme
            // 
            this.toolStripMenuItem_View_Readme.Name = "toolStripMenuItem_View_Readme";
            this.toolStripMenuItem_View_Readme.Size = new System.Drawing.Size(136, 22);
            this.toolStripMenuItem_View_Readme.Text = "ReadMe.txt";
            this.toolStripMenuItem_View_Readme.Click += new System.EventHandler(this.toolStripMenuItem_View_Readme_Click);
            // 
            // toolStripMenuItem_Help
            // 
            this.toolStripMenuItem_Help.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem_Help_About});
            this.toolStripMenuItem_Help.Name = "toolStripMenuItem_Help";
            this.toolStripMenuItem_Help.Size = new System.Drawing.Size(44, 20);
            this.toolStripMenuItem_Help.Text = "&Help";
            // 
            // toolStripMenuItem_Help_About
            // 
            this.toolStripMenuItem_Help_About.Name = "toolStripMenuItem_Help_About";
            this.toolStripMenuItem_Help_About.Size = new System.Drawing.Size(107, 22);
            this.toolStripMenuItem_Help_About.Text = "&About";
            this.toolStripMenuItem_Help_About.Click += new System.EventHandler(this.toolStripMenuItem_Help_About_Click);
            // 
            // statusStrip_Main
            // 
            this.statusStrip_Main.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel_Status,
            this.toolStripProgressBar_Progress,
            this.toolStripStatusLabel_Progress,
            this.toolStripStatusLabel_ElapsedTime});
            this.statusStrip_Main.Location = new System.Drawing.Point(0, 542);
            this.statusStrip_Main.Name = "statusStrip_Main";
            this.statusStrip_Main.Size = new System.Drawing.Size(624, 22);
            this.statusStrip_Main.TabIndex = 1;
            this.statusStrip_Main.Text = "statusStrip1";
            // 
            // toolStripStatusLabel_Status
            // 
            this.toolStripStatusLabel_Status.Name = "toolStripStatusLabel_Status";
            this.toolStripStatusLabel_Status.Size = new System.Drawing.Size(39, 17);
            this.toolStripStatusLabel_Status.Text = "Status";
            // 
            // toolStripProgressBar_Progress
            // 
            this.toolStripProgressBar_Progress.Name = "toolStripProgressBar_Progress";
            this.toolStripProgressBar_Progress.Size = new System.Drawing.Size(100, 16);
            // 
            // toolStripStatusLabel_Progress
            // 
            this.toolStripStatusLabel_Progress.Name = "toolStripStatusLabel_Progress";
            this.toolStripStatusLabel_Progress.Size = new System.Drawing.Size(52, 17);
            this.toolStripStatusLabel_Progress.Text = "Progress";
            // 
            // toolStripStatusLabel_ElapsedTime
            // 
            this.toolStripStatusLabel_ElapsedTime.Name = "toolStripStatusLabel_ElapsedTime";
            this.toolStripStatusLabel_ElapsedTime.Size = new System.Drawing.Size(416, 17);
            this.toolStripStatusLabel_ElapsedTime.Spring = true;
            this.toolStripStatusLabel_ElapsedTime.Text = "Elapsed Time";
            // 
            // toolStrip_Main
            // 
            this.toolStrip_Main.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripSplitButton_View,
            this.toolStripSplitButton_Explore});
            this.toolStrip_Main.Location = new System.Drawing.Point(0, 24);
            this.toolStrip_Main.Name = "toolStrip_Main";
            this.toolStrip_Main.Size = new System.Drawing.Size(624, 25);
            this.toolStrip_Main.TabIndex = 2;
            this.toolStrip_Main.Text = "toolStrip1";
            // 
            // toolStripSplitButton_View
            // 
            this.toolStripSplitButton_View.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem_ViewSessionLog,
            this.toolStripMenuItem_ViewReadme});
            this.toolStripSplitButton_View.Image = ((System.Drawing.Image)(resources.GetObject("toolStripSplitButton_View.Image")));
            this.toolStripSplitButton_View.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripSplitButton_View.Name = "toolStripSplitButton_View";
            this.toolStripSplitButton_View.Size = new System.Drawing.Size(64, 22);
            this.toolStripSplitButton_View.Text = "View";
            // 
            // toolStripMenuItem_ViewSessionLog
            // 
            this.toolStripMenuItem_ViewSessionLog.Image = ((System.Drawing.Image)(resources.GetObject("toolStripMenuItem_ViewSessionLog.Image")));
            this.toolStripMenuItem_ViewSessionLog.Name = "toolStripMenuItem_ViewSessionLog";
            this.toolStripMenuItem_ViewSessionLog.Size = new System.Drawing.Size(136, 22);
            this.toolStripMenuItem_ViewSessionLog.Text = "Session Log";
            this.toolStripMenuItem_ViewSessionLog.Click += new System.EventHandler(this.toolStripMenuItem_ViewSessionLog_Click);
            // 
            // toolStripMenuItem_ViewReadme
            // 
            this.toolStripMenuItem_ViewReadme.Image = ((System.Drawing.Image)(resources.GetObject("toolStripMenuItem_ViewReadme.Image")));
            this.toolStripMenuItem_ViewReadme.Name = "toolStripMenuItem_ViewReadme";
            this.toolStripMenuItem_ViewReadme.Size = new System.Drawing.Size(136, 22);
            this.toolStripMenuItem_ViewReadme.Text = "ReadMe.txt";
            this.toolStripMenuItem_ViewReadme.Click += new System.EventHandler(this.toolStripMenuItem_ViewReadme_Click);
            // 
            // toolStripSplitButton_Explore
            // 
            this.toolStripSplitButton_Explore.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem_ExploreInputDirectory,
            this.toolStripMenuItem_ExploreBuildDirectory,
            this.toolStripMenuItem_OutputDirectory});
            this.toolStripSplitButton_Explore.Image = ((System.Drawing.Image)(resources.GetObject("toolStripSplitButton_Explore.Image")));
            this.toolStripSplitButton_Explore.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripSplitButton_Explore.Name = "toolStripSplitButton_Explore";
            this.toolStripSplitButton_Explore.Size = new System.Drawing.Size(77, 22);
            this.toolStripSplitButton_Explore.Text = "Explore";
            // 
            // toolStripMenuItem_ExploreInputDirectory
            // 
            this.toolStripMenuItem_ExploreInputDirectory.Image = ((System.Drawing.Image)(resources.GetObject("toolStripMenuItem_ExploreInputDirectory.Image")));
            this.toolStripMenuItem_ExploreInputDirectory.Name = "toolStripMenuItem_ExploreInputDirectory";
            this.toolStripMenuItem_ExploreInputDirectory.Size = new System.Drawing.Size(163, 22);
            this.toolStripMenuItem_ExploreInputDirectory.Text = "Input Directory";
            this.toolStripMenuItem_ExploreInputDirectory.Click += new System.EventHandler(this.toolStripMenuItem_ExploreInputDirectory_Click);
            // 
            // toolStripMenuItem_ExploreBuildDirectory
            // 
            this.toolStripMenuItem_ExploreBuildDirectory.Image = ((System.Drawing.Image)(resources.GetObject("toolStripMenuItem_ExploreBuildDirectory.Image")));
            this.toolStripMenuItem_ExploreBuildDirectory.Name = "toolStripMenuItem_ExploreBuildDirectory";
            this.toolStripMenuItem_ExploreBuildDirectory.Size = new System.Drawing.Size(163, 22);
            this.toolStripMenuItem_ExploreBuildDirectory.Text = "Build Directory";
            this.toolStripMenuItem_ExploreBuildDirectory.Click += new System.EventHandler(this.toolStripMenuItem_ExploreBuildDirectory_Click);
            // 
            // toolStripMenuItem_OutputDirectory
            // 
            this.toolStripMenuItem_OutputDirectory.Image = ((System.Drawing.Image)(resources.GetObject("toolStripMenuItem_OutputDirectory.Image")));
            this.toolStripMenuItem_OutputDirectory.Name = "toolStripMenuItem_OutputDirectory";
            this.toolStripMenuItem_OutputDirectory.Size = new System.Drawing.Size(163, 22);
            this.toolStripMenuItem_OutputDirectory.Text = "Output Directory";
            this.toolStripMenuItem_OutputDirectory.Click += new System.EventHandler(this.toolStripMenuItem_OutputDirectory_Click);
            // 
            // toolStrip_Navigation
            // 
            this.toolStrip_Navigation.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.toolStrip_Navigation.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButton_Back,
            this.toolStripButton_Next});
            this.toolStrip_Navigation.Location = new System.Drawing.Point(0, 517);
            this.toolStrip_Navigation.Name = "toolStrip_Navigation";
            this.toolStrip_Navigation.Size = new System.Drawing.Size(624, 25);
            this.toolStrip_Navigation.TabIndex = 3;
            this.toolStrip_Navigation.Text = "toolStrip1";
            // 
            // toolStripButton_Back
            // 
            this.toolStripButton_Back.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton_Back.Image")));
            this.toolStripButton_Back.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton_Back.Name = "toolStripButton_Back";
            this.toolStripButton_Back.Size = new System.Drawing.Size(52, 22);
            this.toolStripButton_Back.Text = "Back";
            this.toolStripButton_Back.Click += new System.EventHandler(this.toolStripButton_Back_Click);
            // 
            // toolStripButton_Next
            // 
            this.toolStripButton_Next.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripButton_Next.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton_Next.Image")));
            this.toolStripButton_Next.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton_Next.Name = "toolStripButton_Next";
            this.toolStripButton_Next.Size = new System.Drawing.Size(51, 22);
            this.toolStripButton_Next.Text = "Next";
            this.toolStripButton_Next.Click += new System.EventHandler(this.toolStripButton_Next_Click);
            // 
            // tabPage_Build
            // 
            this.tabPage_Build.Controls.Add(this.tableLayoutPanel_Build);
            this.tabPage_Build.Location = new System.Drawing.Point(4, 22);
            this.tabPage_Build.Name = "tabPage_Build";
            this.tabPage_Build.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage_Build.Size = new System.Drawing.Size(542, 400);
            this.tabPage_Build.TabIndex = 2;
            this.tabPage_Build.Text = "Build";
            this.tabPage_Build.UseVisualStyleBackColor = true;
            // 
            // tableLayoutPanel_Build
            // 
            this.tableLayoutPanel_Build.ColumnCount = 3;
            this.tableLayoutPanel_Build.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel_Build.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel_Build.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel_Build.Controls.Add(this.toolStrip_Build, 0, 0);
            this.tableLayoutPanel_Build.Controls.Add(this.listView_Build, 0, 1);
            this.tableLayoutPanel_Build.Controls.Add(this.button_Build, 1, 3);
            this.tableLayoutPanel_Build.Controls.Add(this.button_ReAnalyze, 0, 3);
            this.tableLayoutPanel_Build.Controls.Add(this.button_BuildCancel, 0, 4);
            this.tableLayoutPanel_Build.Controls.Add(this.listBox_Extensions, 2, 1);
            this.tableLayoutPanel_Build.Controls.Add(this.toolStrip_Ext, 2, 0);
            this.tableLayoutPanel_Build.Location = new System.Drawing.Point(18, 19);
            this.tableLayoutPanel_Build.Name = "tableLayoutPanel_Build";
            this.tableLayoutPanel_Build.RowCount = 5;
            this.tableLayoutPanel_Build.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel_Build.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel_Build.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel_Build.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel_Build.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel_Build.Size = new System.Drawing.Size(518, 150);
            this.tableLayoutPanel_Build.TabIndex = 0;
            // 
            // toolStrip_Build
            // 
            this.tableLayoutPanel_Build.SetColumnSpan(this.toolStrip_Build, 2);
            this.toolStrip_Build.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripLabel_Build,
            this.toolStripSeparator1,
            this.toolStripSplitButton_SelectSoftPaqs});
            this.toolStrip_Build.Location = new System.Drawing.Point(0, 0);
            this.toolStrip_Build.Name = "toolStrip_Build";
            this.toolStrip_Build.Size = new System.Drawing.Size(338, 25);
            this.toolStrip_Build.TabIndex = 0;
            this.toolStrip_Build.Text = "toolStrip1";
            this.toolStrip_Build.Visible = false;
            // 
            // listView_Build
            // 
            this.tableLayoutPanel_Build.SetColumnSpan(this.listView_Build, 2);
            this.listView_Build.ContextMenuStrip = this.contextMenuStrip_Build;
            this.listView_Build.Location = new System.Drawing.Point(3, 3);
            this.listView_Build.Name = "listView_Build";
            this.listView_Build.Size = new System.Drawing.Size(244, 26);
            this.listView_Build.TabIndex = 4;
            this.listView_Build.UseCompatibleStateImageBehavior = false;
            this.listView_Build.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.listView_Build_ItemChecked);
            this.listView_Build.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.listView_Build_ColumnClick);
            // 
            // contextMenuStrip_Build
            // 
            this.contextMenuStrip_Build.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem_ViewCvaFile,
            this.toolStripMenuItem_ViewDpbFile,
            this.toolStripMenuItem_CreateDpbFile,
            this.toolStripMenuItem_Explore});
            this.contextMenuStrip_Build.Name = "contextMenuStrip_Build";
            this.contextMenuStrip_Build.Size = new System.Drawing.Size(155, 92);
            this.contextMenuStrip_Build.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip_Build_Opening);
            // 
            // toolStripMenuItem_ViewCvaFile
            // 
            this.toolStripMenuItem_ViewCvaFile.Name = "toolStripMenuItem_ViewCvaFile";
            this.toolStripMenuItem_ViewCvaFile.Size = new System.Drawing.Size(154, 22);
            this.toolStripMenuItem_ViewCvaFile.Text = "View CVA File";
            this.toolStripMenuItem_ViewCvaFile.Click += new System.EventHandler(this.toolStripMenuItem_ViewCvaFile_Click);
            // 
            // toolStripMenuItem_ViewDpbFile
            // 
            this.toolStripMenuItem_ViewDpbFile.Name = "toolStripMenuItem_ViewDpbFile";
            this.toolStripMenuItem_ViewDpbFile.Size = new System.Drawing.Size(154, 22);
            this.toolStripMenuItem_ViewDpbFile.Text = "View DPB File";
            this.toolStripMenuItem_ViewDpbFile.Click += new System.EventHandler(this.toolStripMenuItem_ViewDpbFile_Click);
            // 
            // toolStripMenuItem_CreateDpbFile
            // 
            this.toolStripMenuItem_CreateDpbFile.Name = "toolStripMenuItem_CreateDpbFile";
            this.toolStripMenuItem_CreateDpbFile.Size = new System.Drawing.Size(154, 22);
            this.toolStripMenuItem_CreateDpbFile.Text = "Create DPB File";
            this.toolStripMenuItem_CreateDpbFile.Click += new System.EventHandler(this.toolStripMenuItem_CreateDpbFile_Click);
            // 
            // toolStripMenuItem_Explore
            // 
            this.toolStripMenuItem_Explore.Name = "toolStripMenuItem_Explore";
            this.toolStripMenuItem_Explore.Size = new System.Drawing.Size(154, 22);
            this.toolStripMenuItem_Explore.Text = "Explore";
            this.toolStripMenuItem_Explore.Click += new System.EventHandler(this.toolStripMenuItem_Explore_Click);
            // 
            // button_Build
            // 
            this.button_Build.AutoSize = true;
            this.button_Build.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.button_Build.Location = new System.Drawing.Point(172, 95);
            this.button_Build.Name = "button_Build";
            this.button_Build.Size = new System.Drawing.Size(99, 23);
            this.button_Build.TabIndex = 2;
            this.button_Build.Text = "Build Driver Pack";
            this.button_Build.UseVisualStyleBackColor = true;
            this.button_Build.Click += new System.EventHandler(this.button_Build_Click);
            // 
            // button_ReAnalyze
            // 
            this.button_ReAnalyze.AutoSize = true;
            this.button_ReAnalyze.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.button_ReAnalyze.Location = new System.Drawing.Point(3, 95);
            this.button_ReAnalyze.Name = "button_ReAnalyze";
            this.button_ReAnalyze.Size = new System.Drawing.Size(126, 23);
            this.button_ReAnalyze.TabIndex = 1;
            this.button_ReAnalyze.Text = "Analyze Input Directory";
            this.button_ReAnalyze.UseVisualStyleBackColor = true;
            this.button_ReAnalyze.Click += new System.EventHandler(this.button_ReAnalyze_Click);
            // 
            // button_BuildCancel
            // 
            this.button_BuildCancel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel_Build.SetColumnSpan(this.button_BuildCancel, 2);
            this.button_BuildCancel.Location = new System.Drawing.Point(3, 124);
            this.button_BuildCancel.Name = "button_BuildCancel";
            this.button_BuildCancel.Size = new System.Drawing.Size(75, 23);
            this.button_BuildCancel.TabIndex = 3;
            this.button_BuildCancel.Text = "Cancel";
            this.button_BuildCancel.UseVisualStyleBackColor = true;
            this.button_BuildCancel.Click += new System.EventHandler(this.button_BuildCancel_Click);
            // 
            // listBox_Extensions
            // 
            this.listBox_Extensions.ContextMenuStrip = this.contextMenuStrip_Extensions;
            this.listBox_Extensions.FormattingEnabled = true;
            this.listBox_Extensions.Location = new System.Drawing.Point(341, 3);
            this.listBox_Extensions.Name = "listBox_Extensions";
            this.tableLayoutPanel_Build.SetRowSpan(this.listBox_Extensions, 3);
            this.listBox_Extensions.Size = new System.Drawing.Size(173, 30);
            this.listBox_Extensions.TabIndex = 5;
            // 
            // contextMenuStrip_Extensions
            // 
            this.contextMenuStrip_Extensions.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem_DeleteExtension,
            this.toolStripMenuItem_Clear,
            this.toolStripSeparator2,
            this.toolStripMenuItem_SetDefaultExtensions});
            this.contextMenuStrip_Extensions.Name = "contextMenuStrip_Extensions";
            this.contextMenuStrip_Extensions.Size = new System.Drawing.Size(195, 76);
            // 
            // toolStripMenuItem_DeleteExtension
            // 
            this.toolStripMenuItem_DeleteExtension.Name = "toolStripMenuItem_DeleteExtension";
            this.toolStripMenuItem_DeleteExtension.Size = new System.Drawing.Size(194, 22);
            this.toolStripMenuItem_DeleteExtension.Text = "Delete";
            this.toolStripMenuItem_DeleteExtension.Click += new System.EventHandler(this.toolStripMenuItem_DeleteExtension_Click);
            // 
            // toolStripMenuItem_Clear
            // 
            this.toolStripMenuItem_Clear.Name = "toolStripMenuItem_Clear";
            this.toolStripMenuItem_Clear.Size = new System.Drawing.Size(194, 22);
            this.toolStripMenuItem_Clear.Text = "Clear (Include All Files)";
            this.toolStripMenuItem_Clear.Click += new System.EventHandler(this.toolStripMenuItem_Clear_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(191, 6);
            // 
            // toolStripMenuItem_SetDefaultExtensions
            // 
            this.toolStripMenuItem_SetDefaultExtensions.Name = "toolStripMenuItem_SetDefaultExtensions";
            this.toolStripMenuItem_SetDefaultExtensions.Size = new System.Drawing.Size(194, 22);
            this.toolStripMenuItem_SetDefaultExtensions.Text = "Set Default Extensions";
            this.toolStripMenuItem_SetDefaultExtensions.Click += new System.EventHandler(this.toolStripMenuItem_SetDefaultExtensions_Click);
            // 
            // toolStrip_Ext
            // 
            this.toolStrip_Ext.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripTextBox_Extension,
            this.toolStripButton_AddExt});
            this.toolStrip_Ext.Location = new System.Drawing.Point(318, 0);
            this.toolStrip_Ext.Name = "toolStrip_Ext";
            this.toolStrip_Ext.Size = new System.Drawing.Size(200, 25);
            this.toolStrip_Ext.TabIndex = 6;
            this.toolStrip_Ext.Text = "toolStrip1";
            this.toolStrip_Ext.Visible = false;
            // 
            // toolStripTextBox_Extension
            // 
            this.toolStripTextBox_Extension.Name = "toolStripTextBox_Extension";
            this.toolStripTextBox_Extension.Size = new System.Drawing.Size(100, 25);
            this.toolStripTextBox_Extension.TextChanged += new System.EventHandler(this.toolStripTextBox_Extension_TextChanged);
            // 
            // toolStripButton_AddExt
            // 
            this.toolStripButton_AddExt.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripButton_AddExt.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton_AddExt.Image")));
            this.toolStripButton_AddExt.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton_AddExt.Name = "toolStripButton_AddExt";
            this.toolStripButton_AddExt.Size = new System.Drawing.Size(86, 22);
            this.toolStripButton_AddExt.Text = "Add Extension";
            this.toolStripButton_AddExt.Click += new System.EventHandler(this.toolStripButton_AddExtension_Click);
            // 
            // toolStripLabel_Build
            // 
            this.toolStripLabel_Build.Name = "toolStripLabel_Build";
            this.toolStripLabel_Build.Size = new System.Drawing.Size(96, 22);
            this.toolStripLabel_Build.Text = "Driver Pack Build";
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // toolStripSplitButton_SelectSoftPaqs
            // 
            this.toolStripSplitButton_SelectSoftPaqs.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem_SelectDpbCompliant,
            this.toolStripMenuItem_SelectAll,
            this.toolStripMenuItem_SelectNone,
            this.toolStripMenuItem_Invert});
            this.toolStripSplitButton_SelectSoftPaqs.Image = ((System.Drawing.Image)(resources.GetObject("toolStripSplitButton_SelectSoftPaqs.Image")));
            this.toolStripSplitButton_SelectSoftPaqs.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripSplitButton_SelectSoftPaqs.Name = "toolStripSplitButton_SelectSoftPaqs";
            this.toolStripSplitButton_SelectSoftPaqs.Size = new System.Drawing.Size(196, 22);
            this.toolStripSplitButton_SelectSoftPaqs.Text = "Select SoftPaqs for DriverPack";
            // 
            // toolStripMenuItem_SelectDpbCompliant
            // 
            this.toolStripMenuItem_SelectDpbCompliant.Image = ((System.Drawing.Image)(resources.GetObject("toolStripMenuItem_SelectDpbCompliant.Image")));
            this.toolStripMenuItem_SelectDpbCompliant.Name = "toolStripMenuItem_SelectDpbCompliant";
            this.toolStripMenuItem_SelectDpbCompliant.Size = new System.Drawing.Size(191, 22);
            this.toolStripMenuItem_SelectDpbCompliant.Text = "Select DPB-Compliant";
            this.toolStripMenuItem_SelectDpbCompliant.Click += new System.EventHandler(this.toolStripMenuItem_SelectDpbCompliant_Click);
            // 
            // toolStripMenuItem_SelectAll
            // 
            this.toolStripMenuItem_SelectAll.Image = ((System.Drawing.Image)(resources.GetObject("toolStripMenuItem_SelectAll.Image")));
            this.toolStripMenuItem_SelectAll.Name = "toolStripMenuItem_SelectAll";
            this.toolStripMenuItem_SelectAll.Size = new System.Drawing.Size(191, 22);
            this.toolStripMenuItem_SelectAll.Text = "Select All";
            this.toolStripMenuItem_SelectAll.Click += new System.EventHandler(this.toolStripMenuItem_SelectAll_Click);
            // 
            // toolStripMenuItem_SelectNone
            // 
            this.toolStripMenuItem_SelectNone.Image = ((System.Drawing.Image)(resources.GetObject("toolStripMenuItem_SelectNone.Image")));
            this.toolStripMenuItem_SelectNone.Name = "toolStripMenuItem_SelectNone";
            this.toolStripMenuItem_SelectNone.Size = new System.Drawing.Size(191, 22);
            this.toolStripMenuItem_SelectNone.Text = "Select None";
            this.toolStripMenuItem_SelectNone.Click += new System.EventHandler(this.toolStripMenuItem_SelectNone_Click);
            // 
            // toolStripMenuItem_Invert
            // 
            this.toolStripMenuItem_Invert.Image = ((System.Drawing.Image)(resources.GetObject("toolStripMenuItem_Invert.Image")));
            this.toolStripMenuItem_Invert.Name = "toolStripMenuItem_Invert";
            this.toolStripMenuItem_Invert.Size = new System.Drawing.Size(191, 22);
            this.toolStripMenuItem_Invert.Text = "Invert";
            this.toolStripMenuItem_Invert.Click += new System.EventHandler(this.toolStripMenuItem_Invert_Click);
            // 
            // tabPage_Setup
            // 
            this.tabPage_Setup.Controls.Add(this.tableLayoutPanel_Setup);
            this.tabPage_Setup.Location = new System.Drawing.Point(4, 22);
            this.tabPage_Setup.Name = "tabPage_Setup";
            this.tabPage_Setup.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage_Setup.Size = new System.Drawing.Size(542, 400);
            this.tabPage_Setup.TabIndex = 0;
            this.tabPage_Setup.Text = "Setup";
            this.tabPage_Setup.UseVisualStyleBackColor = true;
            // 
            // tableLayoutPanel_Setup
            // 
            this.tableLayoutPanel_Setup.ColumnCount = 3;
            this.tableLayoutPanel_Setup.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel_Setup.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel_Setup.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 40F));
            this.tableLayoutPanel_Setup.Controls.Add(this.label_Name, 0, 1);
            this.tableLayoutPanel_Setup.Controls.Add(this.textBox_Name, 1, 1);
            this.tableLayoutPanel_Setup.Controls.Add(this.label_Author, 0, 2);
            this.tableLayoutPanel_Setup.Controls.Add(this.textBox_Author, 1, 2);
            this.tableLayoutPanel_Setup.Controls.Add(this.label_OS, 0, 3);
            this.tableLayoutPanel_Setup.Controls.Add(this.label_Level1, 0, 6);
            this.tableLayoutPanel_Setup.Controls.Add(this.label_InputDirectory, 0, 4);
            this.tableLayoutPanel_Setup.Controls.Add(this.textBox_Level1, 1, 6);
            this.tableLayoutPanel_Setup.Controls.Add(this.textBox_InputDirectory, 1, 4);
            this.tableLayoutPanel_Setup.Controls.Add(this.button_InputDirectory, 2, 4);
            this.tableLayoutPanel_Setup.Controls.Add(this.label_BaseBuildDirectory, 0, 5);
            this.tableLayoutPanel_Setup.Controls.Add(this.textBox_BaseBuildDirectory, 1, 5);
            this.tableLayoutPanel_Setup.Controls.Add(this.label_Level2, 0, 7);
            this.tableLayoutPanel_Setup.Controls.Add(this.button_BaseBuildDirectory, 2, 5);
            this.tableLayoutPanel_Setup.Controls.Add(this.textBox_Level2, 1, 7);
            this.tableLayoutPanel_Setup.Controls.Add(this.comboBox_OS, 1, 3);
            this.tableLayoutPanel_Setup.Controls.Add(this.toolStrip_Setup, 0, 0);
            this.tableLayoutPanel_Setup.Controls.Add(this.label_Container, 0, 8);
            this.tableLayoutPanel_Setup.Controls.Add(this.comboBox_Container, 1, 8);
            this.tableLayoutPanel_Setup.Controls.Add(this.button_AnalyzeCancel, 0, 12);
            this.tableLayoutPanel_Setup.Controls.Add(this.button_Analyze, 0, 11);
            this.tableLayoutPanel_Setup.Controls.Add(this.label_OutputDirectory, 0, 9);
            this.tableLayoutPanel_Setup.Controls.Add(this.textBox_OutputDirectory, 1, 9);
            this.tableLayoutPanel_Setup.Controls.Add(this.button_OutputDirectory, 2, 9);
            this.tableLayoutPanel_Setup.Location = new System.Drawing.Point(18, 15);
            this.tableLayoutPanel_Setup.Name = "tableLayoutPanel_Setup";
            this.tableLayoutPanel_Setup.RowCount = 13;
            this.tableLayoutPanel_Setup.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel_Setup.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel_Setup.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel_Setup.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel_Setup.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel_Setup.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel_Setup.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel_Setup.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel_Setup.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel_Setup.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel_Setup.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel_Setup.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel_Setup.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel_Setup.Size = new System.Drawing.Size(501, 362);
            this.tableLayoutPanel_Setup.TabIndex = 0;
            // 
            // label_Name
            // 
            this.label_Name.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.label_Name.AutoSize = true;
            this.label_Name.Location = new System.Drawing.Point(17, 31);
            this.label_Name.Name = "label_Name";
            this.label_Name.Size = new System.Drawing.Size(97, 13);
            this.label_Name.TabIndex = 0;
            this.label_Name.Text = "Driver Pack Name:";
            // 
            // textBox_Name
            // 
            this.tableLayoutPanel_Setup.SetColumnSpan(this.textBox_Name, 2);
            this.textBox_Name.Location = new System.Drawing.Point(120, 28);
            this.textBox_Name.Name = "textBox_Name";
            this.textBox_Name.Size = new System.Drawing.Size(185, 20);
            this.textBox_Name.TabIndex = 1;
            this.textBox_Name.TextChanged += new System.EventHandler(this.textBox_Name_TextChanged);
            // 
            // label_Author
            // 
            this.label_Author.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.label_Author.AutoSize = true;
            this.label_Author.Location = new System.Drawing.Point(73, 57);
            this.label_Author.Name = "label_Author";
            this.label_Author.Size = new System.Drawing.Size(41, 13);
            this.label_Author.TabIndex = 2;
            this.label_Author.Text = "Author:";
            // 
            // textBox_Author
            // 
            this.tableLayoutPanel_Setup.SetColumnSpan(this.textBox_Author, 2);
            this.textBox_Author.Location = new System.Drawing.Point(120, 54);
            this.textBox_Author.Name = "textBox_Author";
            this.textBox_Author.Size = new System.Drawing.Size(185, 20);
            this.textBox_Author.TabIndex = 3;
            this.textBox_Author.TextChanged += new System.EventHandler(this.textBox_Author_TextChanged);
            // 
            // label_OS
            // 
            this.label_OS.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.label_OS.AutoSize = true;
            this.label_OS.Location = new System.Drawing.Point(52, 84);
            this.label_OS.Name = "label_OS";
            this.label_OS.Size = new System.Drawing.Size(62, 13);
            this.label_OS.TabIndex = 4;
            this.label_OS.Text = "OS-Bitness:";
            // 
            // label_Level1
            // 
            this.label_Level1.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.label_Level1.AutoSize = true;
            this.label_Level1.Location = new System.Drawing.Point(3, 162);
            this.label_Level1.Name = "label_Level1";
            this.label_Level1.Size = new System.Drawing.Size(111, 13);
            this.label_Level1.TabIndex = 14;
            this.label_Level1.Text = "Driver Pack Directory:";
            // 
            // label_InputDirectory
            // 
            this.label_InputDirectory.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.label_InputDirectory.AutoSize = true;
            this.label_InputDirectory.Location = new System.Drawing.Point(35, 110);
            this.label_InputDirectory.Name = "label_InputDirectory";
            this.label_InputDirectory.Size = new System.Drawing.Size(79, 13);
            this.label_InputDirectory.TabIndex = 8;
            this.label_InputDirectory.Text = "Input Directory:";
            // 
            // textBox_Level1
            // 
            this.tableLayoutPanel_Setup.SetColumnSpan(this.textBox_Level1, 2);
            this.textBox_Level1.Location = new System.Drawing.Point(120, 159);
            this.textBox_Level1.Name = "textBox_Level1";
            this.textBox_Level1.Size = new System.Drawing.Size(185, 20);
            this.textBox_Level1.TabIndex = 15;
            this.textBox_Level1.TextChanged += new System.EventHandler(this.textBox_Level1_TextChanged);
            // 
            // textBox_InputDirectory
            // 
            this.textBox_InputDirectory.Location = new System.Drawing.Point(120, 107);
            this.textBox_InputDirectory.Name = "textBox_InputDirectory";
            this.textBox_InputDirectory.Size = new System.Drawing.Size(185, 20);
            this.textBox_InputDirectory.TabIndex = 9;
            this.textBox_InputDirectory.TextChanged += new System.EventHandler(this.textBox_InputDirectory_TextChanged);
            // 
            // button_InputDirectory
            // 
            this.button_InputDirectory.Location = new System.Drawing.Point(464, 107);
            this.button_InputDirectory.Name = "button_InputDirectory";
            this.button_InputDirectory.Size = new System.Drawing.Size(20, 20);
            this.button_InputDirectory.TabIndex = 10;
            this.button_InputDirectory.Text = "...";
            this.button_InputDirectory.UseVisualStyleBackColor = true;
            this.button_InputDirectory.Click += new System.EventHandler(this.button_InputDirectory_Click);
            // 
            // label_BaseBuildDirectory
            // 
            this.label_BaseBuildDirectory.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.label_BaseBuildDirectory.AutoSize = true;
            this.label_BaseBuildDirectory.Location = new System.Drawing.Point(9, 136);
            this.label_BaseBuildDirectory.Name = "label_BaseBuildDirectory";
            this.label_BaseBuildDirectory.Size = new System.Drawing.Size(105, 13);
            this.label_BaseBuildDirectory.TabIndex = 11;
            this.label_BaseBuildDirectory.Text = "Base Build Directory:";
            // 
            // textBox_BaseBuildDirectory
            // 
            this.textBox_BaseBuildDirectory.Location = new System.Drawing.Point(120, 133);
            this.textBox_BaseBuildDirectory.Name = "textBox_BaseBuildDirectory";
            this.textBox_BaseBuildDirectory.Size = new System.Drawing.Size(185, 20);
            this.textBox_BaseBuildDirectory.TabIndex = 12;
            this.textBox_BaseBuildDirectory.TextChanged += new System.EventHandler(this.textBox_BaseBuildDirectory_TextChanged);
            // 
            // label_Level2
            // 
            this.label_Level2.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.label_Level2.AutoSize = true;
            this.label_Level2.Location = new System.Drawing.Point(5, 188);
            this.label_Level2.Name = "label_Level2";
            this.label_Level2.Size = new System.Drawing.Size(109, 13);
            this.label_Level2.TabIndex = 16;
            this.label_Level2.Text = "Build Directory Name:";
            // 
            // button_BaseBuildDirectory
            // 
            this.button_BaseBuildDirectory.Location = new System.Drawing.Point(464, 133);
            this.button_BaseBuildDirectory.Name = "button_BaseBuildDirectory";
            this.button_BaseBuildDirectory.Size = new System.Drawing.Size(20, 20);
            this.button_BaseBuildDirectory.TabIndex = 13;
            this.button_BaseBuildDirectory.Text = "...";
            this.button_BaseBuildDirectory.UseVisualStyleBackColor = true;
            this.button_BaseBuildDirectory.Click += new System.EventHandler(this.button_BaseBuildDirectory_Click);
            // 
            // textBox_Level2
            // 
            this.tableLayoutPanel_Setup.SetColumnSpan(this.textBox_Level2, 2);
            this.textBox_Level2.Location = new System.Drawing.Point(120, 185);
            this.textBox_Level2.Name = "textBox_Level2";
            this.textBox_Level2.Size = new System.Drawing.Size(185, 20);
            this.textBox_Level2.TabIndex = 17;
            this.textBox_Level2.TextChanged += new System.EventHandler(this.textBox_Level2_TextChanged);
            // 
            // comboBox_OS
            // 
            this.tableLayoutPanel_Setup.SetColumnSpan(this.comboBox_OS, 2);
            this.comboBox_OS.FormattingEnabled = true;
            this.comboBox_OS.Items.AddRange(new object[] {
            "Windows 7 32-bit",
            "Windows 7 64-bit",
            "Windows 8 32-bit",
            "Windows 8 64-bit",
            "Windows 8.1 32-bit",
            "Windows 8.1 64-bit"});
            this.comboBox_OS.Location = new System.Drawing.Point(120, 80);
            this.comboBox_OS.Name = "comboBox_OS";
            this.comboBox_OS.Size = new System.Drawing.Size(121, 21);
            this.comboBox_OS.TabIndex = 5;
            this.comboBox_OS.SelectedIndexChanged += new System.EventHandler(this.comboBox_OS_SelectedIndexChanged);
            // 
            // toolStrip_Setup
            // 
            this.tableLayoutPanel_Setup.SetColumnSpan(this.toolStrip_Setup, 3);
            this.toolStrip_Setup.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripLabel_Setup});
            this.toolStrip_Setup.Location = new System.Drawing.Point(0, 0);
            this.toolStrip_Setup.Name = "toolStrip_Setup";
            this.toolStrip_Setup.Size = new System.Drawing.Size(501, 25);
            this.toolStrip_Setup.TabIndex = 20;
            this.toolStrip_Setup.Text = "toolStrip1";
            // 
            // toolStripLabel_Setup
            // 
            this.toolStripLabel_Setup.Name = "toolStripLabel_Setup";
            this.toolStripLabel_Setup.Size = new System.Drawing.Size(99, 22);
            this.toolStripLabel_Setup.Text = "Driver Pack Setup";
            // 
            // label_Container
            // 
            this.label_Container.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.label_Container.AutoSize = true;
            this.label_Container.Location = new System.Drawing.Point(24, 215);
            this.label_Container.Name = "label_Container";
            this.label_Container.Size = new System.Drawing.Size(90, 13);
            this.label_Container.TabIndex = 21;
            this.label_Container.Text = "Output Container:";
            // 
            // comboBox_Container
            // 
            this.tableLayoutPanel_Setup.SetColumnSpan(this.comboBox_Container, 2);
            this.comboBox_Container.FormattingEnabled = true;
            this.comboBox_Container.Location = new System.Drawing.Point(120, 211);
            this.comboBox_Container.Name = "comboBox_Container";
            this.comboBox_Container.Size = new System.Drawing.Size(121, 21);
            this.comboBox_Container.TabIndex = 22;
            // 
            // button_AnalyzeCancel
            // 
            this.button_AnalyzeCancel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel_Setup.SetColumnSpan(this.button_AnalyzeCancel, 3);
            this.button_AnalyzeCancel.Location = new System.Drawing.Point(3, 336);
            this.button_AnalyzeCancel.Name = "button_AnalyzeCancel";
            this.button_AnalyzeCancel.Size = new System.Drawing.Size(75, 23);
            this.button_AnalyzeCancel.TabIndex = 19;
            this.button_AnalyzeCancel.Text = "Cancel";
            this.button_AnalyzeCancel.UseVisualStyleBackColor = true;
            this.button_AnalyzeCancel.Click += new System.EventHandler(this.button_AnalyzeCancel_Click);
            // 
            // button_Analyze
            // 
            this.button_Analyze.AutoSize = true;
            this.button_Analyze.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel_Setup.SetColumnSpan(this.button_Analyze, 3);
            this.button_Analyze.Location = new System.Drawing.Point(3, 307);
            this.button_Analyze.Name = "button_Analyze";
            this.button_Analyze.Size = new System.Drawing.Size(126, 23);
            this.button_Analyze.TabIndex = 18;
            this.button_Analyze.Text = "Analyze Input Directory";
            this.button_Analyze.UseVisualStyleBackColor = true;
            this.button_Analyze.Click += new System.EventHandler(this.button_Analyze_Click);
            // 
            // label_OutputDirectory
            // 
            this.label_OutputDirectory.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.label_OutputDirectory.AutoSize = true;
            this.label_OutputDirectory.Location = new System.Drawing.Point(27, 243);
            this.label_OutputDirectory.Name = "label_OutputDirectory";
            this.label_OutputDirectory.Size = new System.Drawing.Size(87, 13);
            this.label_OutputDirectory.TabIndex = 23;
            this.label_OutputDirectory.Text = "Output Directory:";
            // 
            // textBox_OutputDirectory
            // 
            this.textBox_OutputDirectory.Location = new System.Drawing.Point(120, 238);
            this.textBox_OutputDirectory.Name = "textBox_OutputDirectory";
            this.textBox_OutputDirectory.Size = new System.Drawing.Size(100, 20);
            this.textBox_OutputDirectory.TabIndex = 24;
            this.textBox_OutputDirectory.TextChanged += new System.EventHandler(this.textBox_OutputDirectory_TextChanged);
            // 
            // button_OutputDirectory
            // 
            this.button_OutputDirectory.Location = new System.Drawing.Point(464, 238);
            this.button_OutputDirectory.Name = "button_OutputDirectory";
            this.button_OutputDirectory.Size = new System.Drawing.Size(34, 23);
            this.button_OutputDirectory.TabIndex = 25;
            this.button_OutputDirectory.Text = "...";
            this.button_OutputDirectory.UseVisualStyleBackColor = true;
            this.button_OutputDirectory.Click += new System.EventHandler(this.button_OutputDirectory_Click);
            // 
            // tabControl_Main
            // 
            this.tabControl_Main.Controls.Add(this.tabPage_Setup);
            this.tabControl_Main.Controls.Add(this.tabPage_Build);
            this.tabControl_Main.Controls.Add(this.tabPage_Summary);
            this.tabControl_Main.Location = new System.Drawing.Point(12, 65);
            this.tabControl_Main.Name = "tabControl_Main";
            this.tabControl_Main.SelectedIndex = 0;
            this.tabControl_Main.Size = new System.Drawing.Size(550, 426);
            this.tabControl_Main.TabIndex = 0;
            this.tabControl_Main.Selecting += new System.Windows.Forms.TabControlCancelEventHandler(this.tabControl_Main_Selecting);
            this.tabControl_Main.SelectedIndexChanged += new System.EventHandler(this.tabControl_Main_SelectedIndexChanged);
            // 
            // tabPage_Summary
            // 
            this.tabPage_Summary.Controls.Add(this.tableLayoutPanel_Summary);
            this.tabPage_Summary.Location = new System.Drawing.Point(4, 22);
            this.tabPage_Summary.Name = "tabPage_Summary";
            this.tabPage_Summary.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage_Summary.Size = new System.Drawing.Size(542, 400);
            this.tabPage_Summary.TabIndex = 3;
            this.tabPage_Summary.Text = "Summary";
            this.tabPage_Summary.UseVisualStyleBackColor = true;
            // 
            // tableLayoutPanel_Summary
            // 
            this.tableLayoutPanel_Summary.ColumnCount = 2;
            this.tableLayoutPanel_Summary.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel_Summary.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel_Summary.Controls.Add(this.listView_Summary, 0, 1);
            this.tableLayoutPanel_Summary.Controls.Add(this.toolStrip_Summary, 0, 0);
            this.tableLayoutPanel_Summary.Controls.Add(this.button_CompressCancel, 0, 4);
            this.tableLayoutPanel_Summary.Controls.Add(this.button_Compress, 1, 3);
            this.tableLayoutPanel_Summary.Controls.Add(this.button_Rebuild, 0, 3);
            this.tableLayoutPanel_Summary.Location = new System.Drawing.Point(28, 22);
            this.tableLayoutPanel_Summary.Name = "tableLayoutPanel_Summary";
            this.tableLayoutPanel_Summary.RowCount = 5;
            this.tableLayoutPanel_Summary.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel_Summary.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel_Summary.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel_Summary.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel_Summary.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel_Summary.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel_Summary.Size = new System.Drawing.Size(338, 200);
            this.tableLayoutPanel_Summary.TabIndex = 0;
            // 
            // listView_Summary
            // 
            this.tableLayoutPanel_Summary.SetColumnSpan(this.listView_Summary, 2);
            this.listView_Summary.ContextMenuStrip = this.contextMenuStrip_Summary;
            this.listView_Summary.Location = new System.Drawing.Point(3, 28);
            this.listView_Summary.Name = "listView_Summary";
            this.listView_Summary.Size = new System.Drawing.Size(239, 62);
            this.listView_Summary.TabIndex = 3;
            this.listView_Summary.UseCompatibleStateImageBehavior = false;
            this.listView_Summary.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.listView_Summary_ColumnClick);
            // 
            // contextMenuStrip_Summary
            // 
            this.contextMenuStrip_Summary.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem_ViewSummaryCvaFile,
            this.toolStripMenuItem_ViewSummaryDpbFile,
            this.toolStripMenuItem_ExploreSummary});
            this.contextMenuStrip_Summary.Name = "contextMenuStrip_Summary";
            this.contextMenuStrip_Summary.Size = new System.Drawing.Size(147, 70);
            // 
            // toolStripMenuItem_ViewSummaryCvaFile
            // 
            this.toolStripMenuItem_ViewSummaryCvaFile.Name = "toolStripMenuItem_ViewSummaryCvaFile";
            this.toolStripMenuItem_ViewSummaryCvaFile.Size = new System.Drawing.Size(146, 22);
            this.toolStripMenuItem_ViewSummaryCvaFile.Text = "View CVA File";
            this.toolStripMenuItem_ViewSummaryCvaFile.Click += new System.EventHandler(this.toolStripMenuItem_ViewSummaryCvaFile_Click);
            // 
            // toolStripMenuItem_ViewSummaryDpbFile
            // 
            this.toolStripMenuItem_ViewSummaryDpbFile.Name = "toolStripMenuItem_ViewSummaryDpbFile";
            this.toolStripMenuItem_ViewSummaryDpbFile.Size = new System.Drawing.Size(146, 22);
            this.toolStripMenuItem_ViewSummaryDpbFile.Text = "View DPB File";
            this.toolStripMenuItem_ViewSummaryDpbFile.Click += new System.EventHandler(this.toolStripMenuItem_ViewSummaryDpbFile_Click);
            // 
            // toolStripMenuItem_ExploreSummary
            // 
            this.toolStripMenuItem_ExploreSummary.Name = "toolStripMenuItem_ExploreSummary";
            this.toolStripMenuItem_ExploreSummary.Size = new System.Drawing.Size(146, 22);
            this.toolStripMenuItem_ExploreSummary.Text = "Explore";
            this.toolStripMenuItem_ExploreSummary.Click += new System.EventHandler(this.toolStripMenuItem_ExploreSummary_Click);
            // 
            // toolStrip_Summary
            // 
            this.tableLayoutPanel_Summary.SetColumnSpan(this.toolStrip_Summary, 2);
            this.toolStrip_Summary.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripLabel_Summary});
            this.toolStrip_Summary.Location = new System.Drawing.Point(0, 0);
            this.toolStrip_Summary.Name = "toolStrip_Summary";
            this.toolStrip_Summary.Size = new System.Drawing.Size(338, 25);
            this.toolStrip_Summary.TabIndex = 0;
            this.toolStrip_Summary.Text = "toolStrip_Summary";
            // 
            // toolStripLabel_Summary
            // 
            this.toolStripLabel_Summary.Name = "toolStripLabel_Summary";
            this.toolStripLabel_Summary.Size = new System.Drawing.Size(120, 22);
            this.toolStripLabel_Summary.Text = "Driver Pack Summary";
            // 
            // button_CompressCancel
            // 
            this.button_CompressCancel.AutoSize = true;
            this.tableLayoutPanel_Summary.SetColumnSpan(this.button_CompressCancel, 2);
            this.button_CompressCancel.Location = new System.Drawing.Point(3, 174);
            this.button_CompressCancel.Name = "button_CompressCancel";
            this.button_CompressCancel.Size = new System.Drawing.Size(75, 23);
            this.button_CompressCancel.TabIndex = 5;
            this.button_CompressCancel.Text = "Cancel";
            this.button_CompressCancel.UseVisualStyleBackColor = true;
            this.button_CompressCancel.Click += new System.EventHandler(this.button_CompressCancel_Click);
            // 
            // button_Compress
            // 
            this.button_Compress.AutoSize = true;
            this.button_Compress.Location = new System.Drawing.Point(172, 145);
            this.button_Compress.Name = "button_Compress";
            this.button_Compress.Size = new System.Drawing.Size(163, 23);
            this.button_Compress.TabIndex = 4;
            this.button_Compress.Text = "Compress Driver Pack Directory";
            this.button_Compress.UseVisualStyleBackColor = true;
            this.button_Compress.Click += new System.EventHandler(this.button_Compress_Click);
            // 
            // button_Rebuild
            // 
            this.button_Rebuild.AutoSize = true;
            this.button_Rebuild.Location = new System.Drawing.Point(3, 145);
            this.button_Rebuild.Name = "button_Rebuild";
            this.button_Rebuild.Size = new System.Drawing.Size(99, 23);
            this.button_Rebuild.TabIndex = 6;
            this.button_Rebuild.Text = "Build Driver Pack";
            this.button_Rebuild.UseVisualStyleBackColor = true;
            this.button_Rebuild.Click += new System.EventHandler(this.button_Rebuild_Click);
            // 
            // timer_ElapsedTime
            // 
            this.timer_ElapsedTime.Tick += new System.EventHandler(this.timer_ElapsedTime_Tick);
            // 
            // imageList_Summary
            // 
            this.imageList_Summary.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList_Summary.ImageStream")));
            this.imageList_Summary.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList_Summary.Images.SetKeyName(0, "HP_Icon_ok_SW_16.png");
            this.imageList_Summary.Images.SetKeyName(1, "HP_Icon_cancel_SW_16.png");
            // 
            // FormMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(624, 564);
            this.Controls.Add(this.tabControl_Main);
            this.Controls.Add(this.toolStrip_Navigation);
            this.Controls.Add(this.toolStrip_Main);
            this.Controls.Add(this.statusStrip_Main);
            this.Controls.Add(this.menuStrip_Main);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.menuStrip_Main;
            this.MinimumSize = new System.Drawing.Size(640, 480);
            this.Name = "FormMain";
            this.Text = "FormMain";
            this.Load += new System.EventHandler(this.FormMain_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormMain_FormClosing);
            this.menuStrip_Main.ResumeLayout(false);
            this.menuStrip_Main.PerformLayout();
            this.statusStrip_Main.ResumeLayout(false);
            this.statusStrip_Main.PerformLayout();
            this.toolStrip_Main.ResumeLayout(false);
            this.toolStrip_Main.PerformLayout();
            this.toolStrip_Navigation.ResumeLayout(false);
            this.toolStrip_Navigation.PerformLayout();
            this.tabPage_Build.ResumeLayout(false);
            this.tableLayoutPanel_Build.ResumeLayout(false);
            this.tableLayoutPanel_Build.PerformLayout();
            this.contextMenuStrip_Build.ResumeLayout(false);
            this.contextMenuStrip_Extensions.ResumeLayout(false);
            this.toolStrip_Ext.ResumeLayout(false);
            this.toolStrip_Ext.PerformLayout();
            this.tabPage_Setup.ResumeLayout(false);
            this.tableLayoutPanel_Setup.ResumeLayout(false);
            this.tableLayoutPanel_Setup.PerformLayout();
            this.toolStrip_Setup.ResumeLayout(false);
            this.toolStrip_Setup.PerformLayout();
            this.tabControl_Main.ResumeLayout(false);
            this.tabPage_Summary.ResumeLayout(false);
            this.tableLayoutPanel_Summary.ResumeLayout(false);
            this.tableLayoutPanel_Summary.PerformLayout();
            this.contextMenuStrip_Summary.ResumeLayout(false);
            this.toolStrip_Summary.ResumeLayout(false);
            this.toolStrip_Summary.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
	}
}
