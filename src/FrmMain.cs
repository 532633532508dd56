/*
 * Analyzes a DLL and builds a text report about it, either in a window or from the command line.
 * Main loads the settings and the language table, then either writes one listing to a file or
 * opens the form. CreateResult assembles the report from the Edit options stored in ClassOptions,
 * and both paths use it. The form and its Find and Help windows share one ClassOptions instance.
 * Menu toggles change that instance right away, and FormClosing writes it back to the settings
 * file.
 */
using System;
using System.IO;
using System.Text;
using System.Drawing;
using System.Diagnostics;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace DllAnalyzer
{
	// Main window
	public class FrmMain : System.Windows.Forms.Form
	{
		/// <summary>
		/// Shared with the Find and Help windows. Option flags, the recent list and the window
		/// position live here and are saved on close.
		/// </summary>
		private ClassOptions m_tOptions;
		/// <summary>
		/// Holds the translated texts. When it is empty, every EntryGetString call falls back to
		/// the English default passed with it.
		/// </summary>
		private ClassInit m_tLanguage;
		/// <summary>
		/// Last state other than minimized, so a window closed while minimized is saved as
		/// maximized or normal, not as minimized.
		/// </summary>
		private bool m_bMaximized;

		private System.Windows.Forms.MenuStrip MnuMain;
		private System.Windows.Forms.ToolStripMenuItem MnuFile;
		private System.Windows.Forms.ToolStripMenuItem MnuFileOpen;
		private System.Windows.Forms.ToolStripMenuItem MnuFileSave;
		private System.Windows.Forms.ToolStripMenuItem MnuFileList;
		private System.Windows.Forms.ToolStripMenuItem MnuFileRecent;
		private System.Windows.Forms.ToolStripSeparator MnuRecentSeparator;
		private System.Windows.Forms.ToolStripMenuItem MnuRecentClear;
		private System.Windows.Forms.ToolStripMenuItem MnuRecentDeactivate;
		private System.Windows.Forms.ToolStripSeparator MnuFileSeparator;
		private System.Windows.Forms.ToolStripMenuItem MnuFileQuit;
		private System.Windows.Forms.ToolStripMenuItem MnuEdit;
		private System.Windows.Forms.ToolStripMenuItem MnuEditFileInfo;
		private System.Windows.Forms.ToolStripMenuItem MnuEditNumbers;
		private System.Windows.Forms.ToolStripMenuItem MnuEditImageHeader;
		private System.Windows.Forms.ToolStripMenuItem MnuEditVersionInfo;
		private System.Windows.Forms.ToolStripMenuItem MnuEditChecksum;
		private System.Windows.Forms.ToolStripSeparator MnuEditSeparator;
		private System.Windows.Forms.ToolStripMenuItem MnuEditFind;
		private System.Windows.Forms.ToolStripMenuItem MnuHelp;
		private System.Windows.Forms.ToolStripMenuItem MnuHelpHelp;
		private System.Windows.Forms.ToolStripMenuItem MnuHelpCheckVersion;
		/// <summary>
		/// Shows the report, which Save writes out as it stands. The Find / replace window works
		/// directly on this control.
		/// </summary>
		private System.Windows.Forms.TextBox TxtResult;

		/// <summary>
		/// Windows Forms dialogs need a single-threaded apartment. The exit code is 0 or 1 on the
		/// command line and always 0 in window mode.
		/// </summary>
		[STAThread]
		public static int Main()
		{
			// Settings load first because the command-line path also depends on them, for example
			// on the Edit options and the charset.
			ClassOptions tOptions = InitOptions();
			// DllAnalyzer.exe DllFilename FunctionType TextOutputFile: item 0 is the program.
			if (tOptions.m_saArgs.Length >= 4)
				return RunCommandLine(tOptions) ? 0 : 1;

			Application.EnableVisualStyles();
			Application.Run(new FrmMain(tOptions, LoadLanguage(tOptions)));
			return 0;
		}

		/// <summary>
		/// Storage folder, settings file and fonts, as the program starts with them.
		/// </summary>
		public static ClassOptions InitOptions()
		{
			// InitHomeFolders has to run first, because m_sAppDir and m_sHomeBase are only set
			// once it has.
			ClassOptions tOptions = new ClassOptions();
			tOptions.InitHomeFolders(true);
			tOptions.m_sIniFile = tOptions.m_sAppDir + ClassOptions.DLL_FILE;
			tOptions.LoadIniFile(tOptions.m_sIniFile);
			// The menu font is the default, and CreateFont receives it again as the fallback for a
			// name or size it cannot use.
			tOptions.m_tFont = SystemFonts.MenuFont;
			tOptions.m_tEditFont = SystemFonts.MenuFont;
			if (tOptions.m_bUseFontSettings)
			{
				tOptions.m_tFont = tOptions.CreateFont(tOptions.m_sFontName, tOptions.m_fFontSize, SystemFonts.MenuFont);
				tOptions.m_tEditFont = tOptions.CreateFont(tOptions.m_sEditFontName, tOptions.m_fEditFontSize, SystemFonts.MenuFont);
			}
			return tOptions;
		}

		/// <summary>
		/// The language table handed to every form: the file that the languages list beside the
		/// program names for the chosen language; empty for the built-in English texts.
		/// </summary>
		public static ClassInit LoadLanguage(ClassOptions tOptions)
		{
			// tLanguage is returned empty on every early exit, so the forms then show their
			// built-in English texts.
			ClassInit tLanguage = new ClassInit(false, tOptions.m_sCharsetInternal);
			ClassInit tLanguages = new ClassInit(false, tOptions.m_sCharsetInternal);
			tOptions.m_sLanguagesFile = tOptions.m_sHomeBase + ClassOptions.LANGUAGE_FILE;
			// Without a readable languages list, no translation is loaded.
			if (!tLanguages.LoadFromFile(tOptions.m_sLanguagesFile, true))
				return tLanguage;

			// An empty language name takes the list's default entry, and that name is stored back
			// into the options.
			if (tOptions.m_sLanguageName == "")
				tOptions.m_sLanguageName = tLanguages.EntryGetString(ClassOptions.LANGUAGE_DEFAULT, "");
			if (tOptions.m_sLanguageName == ClassOptions.LANGUAGE_INTERNAL)
				return tLanguage;

			string sName;
			// Indices are read as 0, 1, 2 and so on until an entry is missing. With names at 0, 1
			// and 3, the scan stops at 2 and never sees 3.
			for (int i = 0; (sName = tLanguages.EntryGetString(ClassOptions.LANGUAGE_NAME + i.ToString(), null)) != null; i++)
			{
				if (sName == tOptions.m_sLanguageName)
				{
					// The file name in the list is relative to m_sHomeBase. If no name matches,
					// the loop ends and tLanguage stays empty.
					tOptions.m_sLanguageFile = tOptions.m_sHomeBase + tLanguages.EntryGetString(ClassOptions.LANGUAGE_FILENAME + i.ToString(), "");
					tLanguage.LoadFromFile(tOptions.m_sLanguageFile, true);
					break;
				}
			}
			return tLanguage;
		}

		/// <summary>
		/// Writes the listing of m_saArgs[1] for the function type m_saArgs[2] to m_saArgs[3];
		/// false when the listing or the writing failed.
		/// </summary>
		public static bool RunCommandLine(ClassOptions tOptions)
		{
			// The type argument is an index into this array: "0" selects the export directory and
			// "4" the debug directory.
			UInt16[] usaTypes = { ClassAnalyzer.IMAGE_DIRECTORY_ENTRY_EXPORT, ClassAnalyzer.IMAGE_DIRECTORY_ENTRY_IMPORT,
				ClassAnalyzer.IMAGE_DIRECTORY_ENTRY_EXCEPTION, ClassAnalyzer.IMAGE_DIRECTORY_ENTRY_SECURITY,
				ClassAnalyzer.IMAGE_DIRECTORY_ENTRY_DEBUG };
			int iType;
			// Text that is not a number, or one outside 0 to 4, falls back to index 0, the export
			// table. For example, "7" is read as 0.
			if (!int.TryParse(tOptions.m_saArgs[2], out iType) || iType < 0 || iType >= usaTypes.Length)
				iType = 0;

			tOptions.m_sFileName = tOptions.m_saArgs[1];
			string sResult = "";
			// The report is written even when the listing fails, so the output file then holds the
			// error message.
			bool bRet = CreateResult(tOptions, usaTypes[iType], ref sResult);
			// Writing comes first so it always runs. The exit code is 0 only when both the listing
			// and the writing succeeded.
			return WriteTextFile(tOptions, tOptions.m_saArgs[3], sResult) && bRet;
		}

		/// <summary>
		/// Builds the text for m_sFileName with the chosen Edit options: file info, image header,
		/// version info and checksum, each followed by DLL_TEXTFEED, then the function names, or
		/// the error message when they could not be extracted (the result is then false).
		/// </summary>
		public static bool CreateResult(ClassOptions tOptions, UInt16 usExportType, ref string sResult)
		{
			ClassAnalyzer tAnalyzer = new ClassAnalyzer();
			string sFileName = tOptions.m_sFileName;
			string sLF = ClassOptions.DLL_LINEFEED;
			StringBuilder tText = new StringBuilder();

			try
			{
				// File info, version info and checksum each require the file to exist. A missing
				// file simply leaves these sections out.
				if (tOptions.m_bAddFileInfo && File.Exists(sFileName))
				{
					FileInfo tInfo = new FileInfo(sFileName);
					tText.Append("File: " + tInfo.FullName + sLF);
					tText.Append("Size: " + tInfo.Length.ToString() + " bytes" + sLF);
					tText.Append("Last write time: " + tInfo.LastWriteTime.ToString(ClassOptions.DLL_DATETIME_FORMAT) + sLF);
					tText.Append(ClassOptions.DLL_TEXTFEED);
				}

				ClassAnalyzer.LOADED_IMAGE tImage = new ClassAnalyzer.LOADED_IMAGE();
				// This section appears only when the header could be mapped. In that case the
				// image is released with UnMapAndLoad once its fields have been read.
				if (tOptions.m_bAddImageHeader && tAnalyzer.GetHeaderInfo(sFileName, usExportType, ref tImage))
				{
					tText.Append("Machine type: " + tAnalyzer.GetDllMachineType(sFileName).ToString() + sLF);
					tText.Append("Number of sections: " + tImage.NumberOfSections.ToString() + sLF);
					tText.Append("Characteristics: 0x" + tImage.Characteristics.ToString("X4") + sLF);
					tText.Append("Size of image: " + tImage.SizeOfImage.ToString() + " bytes" + sLF);
					tText.Append(ClassOptions.DLL_TEXTFEED);
					ClassAnalyzer.UnMapAndLoad(ref tImage);
				}

				if (tOptions.m_bAddVersionInfo && File.Exists(sFileName))
				{
					FileVersionInfo tVersion = FileVersionInfo.GetVersionInfo(sFileName);
					tText.Append("File version: " + tVersion.FileVersion + sLF);
					tText.Append("Product version: " + tVersion.ProductVersion + sLF);
					tText.Append("Company: " + tVersion.CompanyName + sLF);
					tText.Append("Description: " + tVersion.FileDescription + sLF);
					tText.Append("Product name: " + tVersion.ProductName + sLF);
					tText.Append(ClassOptions.DLL_TEXTFEED);
				}

				if (tOptions.m_bAddChecksum && File.Exists(sFileName))
				{
					// An empty type means MD5. An unknown name makes HashAlgorithm.Create return
					// null, and the line then reads "unknown algorithm".
					string sType = tOptions.m_sChecksumType == "" ? "MD5" : tOptions.m_sChecksumType;
					using (HashAlgorithm tHash = HashAlgorithm.Create(sType))
					{
						// BitConverter produces hex pairs such as "AB-01", and removing the
						// hyphens leaves "AB01".
						tText.Append("Checksum (" + sType + "): " + (tHash == null ? "unknown algorithm" :
							BitConverter.ToString(tHash.ComputeHash(File.ReadAllBytes(sFileName))).Replace("-", "")) + sLF);
					}
					tText.Append(ClassOptions.DLL_TEXTFEED);
				}
			}
			catch (Exception e)
			{
				// An exception in any section before this point ends the remaining sections. The
				// message is added and the function listing still follows.
				tText.Append(e.Message + sLF + ClassOptions.DLL_TEXTFEED);
			}

			string[] saFunctions = null;
			string sErrorMessage = "";
			// On failure, the test expects an empty array along with a message such as "MapAndLoad
			// failed". The message then replaces the listing.
			bool bRet = tAnalyzer.ExtractFunctions(sFileName, ref saFunctions, usExportType, true, ref sErrorMessage);
			if (bRet)
			{
				// With numbers enabled, the first name is prefixed with "1. ", for example "1.
				// Alpha".
				for (int i = 0; i < saFunctions.Length; i++)
					tText.Append((tOptions.m_bAddNumbers ? (i + 1).ToString() + ". " : "") + saFunctions[i] + sLF);
			}
			else
			{
				tText.Append(sErrorMessage + sLF);
			}
			sResult = tText.ToString();
			return bRet;
		}

		/// <summary>
		/// Writes the text in the encoding that m_sCharset names (an empty name: the default one).
		/// </summary>
		public static bool WriteTextFile(ClassOptions tOptions, string sFileName, string sText)
		{
			try
			{
				// WriteAllText replaces any existing file. Any exception, such as a bad path or an
				// unknown charset, results in false.
				File.WriteAllText(sFileName, sText, ClassInit.GetEncoding(tOptions.m_sCharset));
			}
			catch (Exception) { return false; }
			return true;
		}

		public FrmMain(ClassOptions tOptions, ClassInit tLanguage)
		{
			// The controls must exist before any of the settings below can be applied to them.
			InitializeComponent();

			m_tOptions = tOptions;
			m_tLanguage = tLanguage;
			m_tOptions.m_tFormColors.AssignColorsToForm(this);

			this.Font = m_tOptions.m_tFont;
			TxtResult.Font = m_tOptions.m_tEditFont;

			// The check marks mirror the stored flags, so the menu starts in the state that was
			// saved.
			MnuEditFileInfo.Checked = m_tOptions.m_bAddFileInfo;
			MnuEditNumbers.Checked = m_tOptions.m_bAddNumbers;
			MnuEditImageHeader.Checked = m_tOptions.m_bAddImageHeader;
			MnuEditVersionInfo.Checked = m_tOptions.m_bAddVersionInfo;
			MnuEditChecksum.Checked = m_tOptions.m_bAddChecksum;
			MnuRecentDeactivate.Checked = m_tOptions.m_bDeactivateRecent;
			UpdateRecentMenu();

			// Position and size come from the settings. The maximized flag is seeded from them so
			// that closing without resizing saves it unchanged.
			m_tOptions.m_tWindowPos.SetToForm(this);
			m_bMaximized = m_tOptions.m_tWindowPos.Maximized;

			// This runs last so the translated texts replace the texts set in InitializeComponent.
			SetLanguage();
		}

		/// <summary>
		/// Lists the file at once and puts it first in the recent list; the Open dialog and the
		/// recent items call it.
		/// </summary>
		public void OpenDllFile(string sFileName)
		{
			m_tOptions.m_sFileName = sFileName;
			// The file enters the recent list even when the listing that follows fails.
			AddRecentFile(sFileName);
			ListDllFunctions();
		}

		private void ListDllFunctions()
		{
			// Does nothing until a file has been opened, so F5 on a fresh window has no effect.
			if (m_tOptions.m_sFileName == "")
				return;
			string sResult = "";
			// The window always lists exports. A failed listing still shows its error message in
			// the text box.
			CreateResult(m_tOptions, ClassAnalyzer.IMAGE_DIRECTORY_ENTRY_EXPORT, ref sResult);
			TxtResult.Text = sResult;
		}

		/// <summary>
		/// Writes the result text; the Save dialog calls it for the chosen file.
		/// </summary>
		public void SaveResultFile(string sFileName)
		{
			// Success is silent. Only a failure is reported, and the message ends with the file
			// name.
			if (!WriteTextFile(m_tOptions, sFileName, TxtResult.Text))
				MessageBox.Show(this, m_tLanguage.EntryGetString("FrmMain.MsgSaveFailed", "The file could not be saved:") + " " + sFileName,
					Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		/// <summary>
		/// Keeps the list newest first, without repeats and at most DLL_MAX_RECENT long; nothing is
		/// recorded while the list is deactivated.
		/// </summary>
		private void AddRecentFile(string sFileName)
		{
			if (m_tOptions.m_bDeactivateRecent)
				return;
			// Works on a copy so that removals and the insert do not shift the fixed-size array
			// underneath the loop.
			List<string> saFiles = new List<string>(m_tOptions.m_saRecentFiles);
			// Drops empty slots and earlier copies of the same name; the comparison is exact and
			// case-sensitive. Example: opening B with A, B, C gives A, C, and then B, A, C after
			// the insert.
			saFiles.RemoveAll(s => string.IsNullOrEmpty(s) || s == sFileName);
			saFiles.Insert(0, sFileName);
			// Writes back exactly DLL_MAX_RECENT slots. Names beyond that count are dropped, and
			// unused slots are set to "".
			for (int i = 0; i < ClassOptions.DLL_MAX_RECENT; i++)
				m_tOptions.m_saRecentFiles[i] = i < saFiles.Count ? saFiles[i] : "";
			UpdateRecentMenu();
		}

		private void UpdateRecentMenu()
		{
			// Removes the old file entries, which always sit above the separator, and leaves Clear
			// and Deactivate in place.
			while (MnuFileRecent.DropDownItems[0] != MnuRecentSeparator)
				MnuFileRecent.DropDownItems.RemoveAt(0);
			if (m_tOptions.m_bDeactivateRecent)
				return;
			// Walks backwards and inserts at index 0, so the menu keeps the array order with the
			// newest file at the top. Empty slots get no item.
			for (int i = ClassOptions.DLL_MAX_RECENT - 1; i >= 0; i--)
			{
				if (string.IsNullOrEmpty(m_tOptions.m_saRecentFiles[i]))
					continue;
				ToolStripMenuItem tItem = new ToolStripMenuItem(m_tOptions.m_saRecentFiles[i]);
				// The path is kept in Tag so the click handler can reopen the file directly.
				tItem.Tag = m_tOptions.m_saRecentFiles[i];
				tItem.Click += new System.EventHandler(this.MnuRecentFile_Click);
				MnuFileRecent.DropDownItems.Insert(0, tItem);
			}
		}

		private void MnuFileOpen_Click(object sender, System.EventArgs e)
		{
			using (OpenFileDialog tDialog = new OpenFileDialog())
			{
				tDialog.Filter = "DLL (*.dll)|*.dll|*.*|*.*";
				if (tDialog.ShowDialog(this) == DialogResult.OK)
					OpenDllFile(tDialog.FileName);
			}
		}

		private void MnuFileSave_Click(object sender, System.EventArgs e)
		{
			using (SaveFileDialog tDialog = new SaveFileDialog())
			{
				tDialog.Filter = "Text (*.txt)|*.txt|*.*|*.*";
				// The suggestion is the DLL's base name plus ".txt", so "foo.dll" becomes
				// "foo.txt". With no file opened, it is just ".txt".
				tDialog.FileName = Path.GetFileNameWithoutExtension(m_tOptions.m_sFileName) + ".txt";
				if (tDialog.ShowDialog(this) == DialogResult.OK)
					SaveResultFile(tDialog.FileName);
			}
		}

		private void MnuFileList_Click(object sender, System.EventArgs e)
		{
			ListDllFunctions();
		}

		private void MnuRecentFile_Click(object sender, System.EventArgs e)
		{
			OpenDllFile((string)((ToolStripMenuItem)sender).Tag);
		}

		private void MnuRecentClear_Click(object sender, System.EventArgs e)
		{
			for (int i = 0; i < ClassOptions.DLL_MAX_RECENT; i++)
				m_tOptions.m_saRecentFiles[i] = "";
			UpdateRecentMenu();
		}

		private void MnuRecentDeactivate_Click(object sender, System.EventArgs e)
		{
			// CheckOnClick has already toggled the mark, so Checked holds the new state. Turning
			// it off rebuilds the menu from the list that was kept.
			m_tOptions.m_bDeactivateRecent = MnuRecentDeactivate.Checked;
			UpdateRecentMenu();
		}

		private void MnuFileQuit_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void MnuEditOption_Click(object sender, System.EventArgs e)
		{
			// All five toggles share this handler, which copies every flag. The new choices take
			// effect on the next listing, not on the text already shown.
			m_tOptions.m_bAddFileInfo = MnuEditFileInfo.Checked;
			m_tOptions.m_bAddNumbers = MnuEditNumbers.Checked;
			m_tOptions.m_bAddImageHeader = MnuEditImageHeader.Checked;
			m_tOptions.m_bAddVersionInfo = MnuEditVersionInfo.Checked;
			m_tOptions.m_bAddChecksum = MnuEditChecksum.Checked;
		}

		private void MnuEditFind_Click(object sender, System.EventArgs e)
		{
			// The window is modeless and owned by this form. It starts with the current selection
			// as the search text.
			FrmFindReplace tFrmFindReplace = new FrmFindReplace(m_tOptions.m_tFont, m_tLanguage, m_tOptions);
			tFrmFindReplace.SetTextBoxCtrl(TxtResult);
			tFrmFindReplace.SetFindText(TxtResult.SelectedText);
			tFrmFindReplace.Show(this);
		}

		private void MnuHelpHelp_Click(object sender, System.EventArgs e)
		{
			// Modal, and disposed once closed.
			using (FrmHelp tFrmHelp = new FrmHelp(m_tOptions.m_tFont, m_tLanguage, m_tOptions))
				tFrmHelp.ShowDialog(this);
		}

		private void MnuHelpCheckVersion_Click(object sender, System.EventArgs e)
		{
			// Failing to start the browser only produces an informational message.
			if (!m_tOptions.StartProcess(ClassOptions.DLL_VERSION_CHECK_WEBLINK + ClassOptions.DLL_VERSION_CHECK))
				MessageBox.Show(this, m_tLanguage.EntryGetString("FrmMain.MsgStartFailed", "The web page could not be opened."),
					Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

		private void FrmMain_Resize(object sender, System.EventArgs e)
		{
			// Remembered for a window that is closed while minimized.
			if (WindowState != FormWindowState.Minimized)
				m_bMaximized = WindowState == FormWindowState.Maximized;
		}

		private void FrmMain_FormClosing(object sender, FormClosingEventArgs e)
		{
			// The stored maximized state is saved instead of WindowState, so a window minimized at
			// close time is restored as it was.
			m_tOptions.m_tWindowPos.GetFromForm(this, m_bMaximized);
			// Option flags and the recent list reach the settings file only here, so they persist
			// only when the window closes normally.
			m_tOptions.SaveIniFile(m_tOptions.m_sIniFile);
		}

		public void SetLanguage()
		{
			// Each key is "FrmMain." plus the control name. The second argument is the English
			// text used when the entry is missing.
			Text = m_tLanguage.EntryGetString("FrmMain.Caption", "DLL Analyzer");
			MnuFile.Text = m_tLanguage.EntryGetString("FrmMain.MnuFile", "&File");
			MnuFileOpen.Text = m_tLanguage.EntryGetString("FrmMain.MnuFileOpen", "&Open DLL...");
			MnuFileSave.Text = m_tLanguage.EntryGetString("FrmMain.MnuFileSave", "&Save result as...");
			MnuFileList.Text = m_tLanguage.EntryGetString("FrmMain.MnuFileList", "&List DLL functions");
			MnuFileRecent.Text = m_tLanguage.EntryGetString("FrmMain.MnuFileRecent", "&Recent");
			MnuRecentClear.Text = m_tLanguage.EntryGetString("FrmMain.MnuRecentClear", "&Clear");
			MnuRecentDeactivate.Text = m_tLanguage.EntryGetString("FrmMain.MnuRecentDeactivate", "&Deactivate");
			MnuFileQuit.Text = m_tLanguage.EntryGetString("FrmMain.MnuFileQuit", "&Quit");
			MnuEdit.Text = m_tLanguage.EntryGetString("FrmMain.MnuEdit", "&Edit");
			MnuEditFileInfo.Text = m_tLanguage.EntryGetString("FrmMain.MnuEditFileInfo", "Add file &info");
			MnuEditNumbers.Text = m_tLanguage.EntryGetString("FrmMain.MnuEditNumbers", "Add &numbers");
			MnuEditImageHeader.Text = m_tLanguage.EntryGetString("FrmMain.MnuEditImageHeader", "Add image &header");
			MnuEditVersionInfo.Text = m_tLanguage.EntryGetString("FrmMain.MnuEditVersionInfo", "Add &version info");
			MnuEditChecksum.Text = m_tLanguage.EntryGetString("FrmMain.MnuEditChecksum", "Add &checksum (MD5)");
			MnuEditFind.Text = m_tLanguage.EntryGetString("FrmMain.MnuEditFind", "&Find / replace...");
			MnuHelp.Text = m_tLanguage.EntryGetString("FrmMain.MnuHelp", "&Help");
			MnuHelpHelp.Text = m_tLanguage.EntryGetString("FrmMain.MnuHelpHelp", "&Help");
			MnuHelpCheckVersion.Text = m_tLanguage.EntryGetString("FrmMain.MnuHelpCheckVersion", "&Check for new version");
		}

		#region Vom Windows Form-Designer generierter Code
		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung. 
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
			this.MnuMain = new System.Windows.Forms.MenuStrip();
			this.MnuFile = new System.Windows.Forms.ToolStripMenuItem();
			this.MnuFileOpen = new System.Windows.Forms.ToolStripMenuItem();
			this.MnuFileSave = new System.Windows.Forms.ToolStripMenuItem();
			this.MnuFileList = new System.Windows.Forms.ToolStripMenuItem();
			this.MnuFileRecent = new System.Windows.Forms.ToolStripMenuItem();
			this.MnuRecentSeparator = new System.Windows.Forms.ToolStripSeparator();
			this.MnuRecentClear = new System.Windows.Forms.ToolStripMenuItem();
			this.MnuRecentDeactivate = new System.Windows.Forms.ToolStripMenuItem();
			this.MnuFileSeparator = new System.Windows.Forms.ToolStripSeparator();
			this.MnuFileQuit = new System.Windows.Forms.ToolStripMenuItem();
			this.MnuEdit = new System.Windows.Forms.ToolStripMenuItem();
			this.MnuEditFileInfo = new System.Windows.Forms.ToolStripMenuItem();
			this.MnuEditNumbers = new System.Windows.Forms.ToolStripMenuItem();
			this.MnuEditImageHeader = new System.Windows.Forms.ToolStripMenuItem();
			this.MnuEditVersionInfo = new System.Windows.Forms.ToolStripMenuItem();
			this.MnuEditChecksum = new System.Windows.Forms.ToolStripMenuItem();
			this.MnuEditSeparator = new System.Windows.Forms.ToolStripSeparator();
			this.MnuEditFind = new System.Windows.Forms.ToolStripMenuItem();
			this.MnuHelp = new System.Windows.Forms.ToolStripMenuItem();
			this.MnuHelpHelp = new System.Windows.Forms.ToolStripMenuItem();
			this.MnuHelpCheckVersion = new System.Windows.Forms.ToolStripMenuItem();
			this.TxtResult = new System.Windows.Forms.TextBox();
			this.MnuMain.SuspendLayout();
			this.SuspendLayout();
			// 
			// MnuMain
			// 
			this.MnuMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.MnuFile,
			this.MnuEdit,
			this.MnuHelp});
			this.MnuMain.Location = new System.Drawing.Point(0, 0);
			this.MnuMain.Name = "MnuMain";
			this.MnuMain.Size = new System.Drawing.Size(584, 24);
			this.MnuMain.TabIndex = 0;
			// 
			// MnuFile
			// 
			this.MnuFile.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.MnuFileOpen,
			this.MnuFileSave,
			this.MnuFileList,
			this.MnuFileRecent,
			this.MnuFileSeparator,
			this.MnuFileQuit});
			this.MnuFile.Name = "MnuFile";
			this.MnuFile.Text = "&File";
			// 
			// MnuFileOpen
			// 
			this.MnuFileOpen.Name = "MnuFileOpen";
			this.MnuFileOpen.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.O)));
			this.MnuFileOpen.Text = "&Open DLL...";
			this.MnuFileOpen.Click += new System.EventHandler(this.MnuFileOpen_Click);
			// 
			// MnuFileSave
			// 
			this.MnuFileSave.Name = "MnuFileSave";
			this.MnuFileSave.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.S)));
			this.MnuFileSave.Text = "&Save result as...";
			this.MnuFileSave.Click += new System.EventHandler(this.MnuFileSave_Click);
			// 
			// MnuFileList
			// 
			this.MnuFileList.Name = "MnuFileList";
			this.MnuFileList.ShortcutKeys = System.Windows.Forms.Keys.F5;
			this.MnuFileList.Text = "&List DLL functions";
			this.MnuFileList.Click += new System.EventHandler(this.MnuFileList_Click);
			// 
			// MnuFileRecent
			// 
			this.MnuFileRecent.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.MnuRecentSeparator,
			this.MnuRecentClear,
			this.MnuRecentDeactivate});
			this.MnuFileRecent.Name = "MnuFileRecent";
			this.MnuFileRecent.Text = "&Recent";
			// 
			// MnuRecentSeparator
			// 
			this.MnuRecentSeparator.Name = "MnuRecentSeparator";
			// 
			// MnuRecentClear
			// 
			this.MnuRecentClear.Name = "MnuRecentClear";
			this.MnuRecentClear.Text = "&Clear";
			this.MnuRecentClear.Click += new System.EventHandler(this.MnuRecentClear_Click);
			// 
			// MnuRecentDeactivate
			// 
			this.MnuRecentDeactivate.CheckOnClick = true;
			this.MnuRecentDeactivate.Name = "MnuRecentDeactivate";
			this.MnuRecentDeactivate.Text = "&Deactivate";
			this.MnuRecentDeactivate.Click += new System.EventHandler(this.MnuRecentDeactivate_Click);
			// 
			// MnuFileSeparator
			// 
			this.MnuFileSeparator.Name = "MnuFileSeparator";
			// 
			// MnuFileQuit
			// 
			this.MnuFileQuit.Name = "MnuFileQuit";
			this.MnuFileQuit.Text = "&Quit";
			this.MnuFileQuit.Click += new System.EventHandler(this.MnuFileQuit_Click);
			// 
			// MnuEdit
			// 
			this.MnuEdit.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.MnuEditFileInfo,
			this.MnuEditNumbers,
			this.MnuEditImageHeader,
			this.MnuEditVersionInfo,
			this.MnuEditChecksum,
			this.MnuEditSeparator,
			this.MnuEditFind});
			this.MnuEdit.Name = "MnuEdit";
			this.MnuEdit.Text = "&Edit";
			// 
			// MnuEditFileInfo
			// 
			this.MnuEditFileInfo.CheckOnClick = true;
			this.MnuEditFileInfo.Name = "MnuEditFileInfo";
			this.MnuEditFileInfo.Text = "Add file &info";
			this.MnuEditFileInfo.Click += new System.EventHandler(this.MnuEditOption_Click);
			// 
			// MnuEditNumbers
			// 
			this.MnuEditNumbers.CheckOnClick = true;
			this.MnuEditNumbers.Name = "MnuEditNumbers";
			this.MnuEditNumbers.Text = "Add &numbers";
			this.MnuEditNumbers.Click += new System.EventHandler(this.MnuEditOption_Click);
			// 
			// MnuEditImageHeader
			// 
			this.MnuEditImageHeader.CheckOnClick = true;
			this.MnuEditImageHeader.Name = "MnuEditImageHeader";
			this.MnuEditImageHeader.Text = "Add image &header";
			this.MnuEditImageHeader.Click += new System.EventHandler(this.MnuEditOption_Click);
			// 
			// MnuEditVersionInfo
			// 
			this.MnuEditVersionInfo.CheckOnClick = true;
			this.MnuEditVersionInfo.Name = "MnuEditVersionInfo";
			this.MnuEditVersionInfo.Text = "Add &version info";
			this.MnuEditVersionInfo.Click += new System.EventHandler(this.MnuEditOption_Click);
			// 
			// MnuEditChecksum
			// 
			this.MnuEditChecksum.CheckOnClick = true;
			this.MnuEditChecksum.Name = "MnuEditChecksum";
			this.MnuEditChecksum.Text = "Add &checksum (MD5)";
			this.MnuEditChecksum.Click += new System.EventHandler(this.MnuEditOption_Click);
			// 
			// MnuEditSeparator
			// 
			this.MnuEditSeparator.Name = "MnuEditSeparator";
			// 
			// MnuEditFind
			// 
			this.MnuEditFind.Name = "MnuEditFind";
			this.MnuEditFind.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.F)));
			this.MnuEditFind.Text = "&Find / replace...";
			this.MnuEditFind.Click += new System.EventHandler(this.MnuEditFind_Click);
			// 
			// MnuHelp
			// 
			this.MnuHelp.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.MnuHelpHelp,
			this.MnuHelpCheckVersion});
			this.MnuHelp.Name = "MnuHelp";
			this.MnuHelp.Text = "&Help";
			// 
			// MnuHelpHelp
			// 
			this.MnuHelpHelp.Name = "MnuHelpHelp";
			this.MnuHelpHelp.ShortcutKeys = System.Windows.Forms.Keys.F1;
			this.MnuHelpHelp.Text = "&Help";
			this.MnuHelpHelp.Click += new System.EventHandler(this.MnuHelpHelp_Click);
			// 
			// MnuHelpCheckVersion
			// 
			this.MnuHelpCheckVersion.Name = "MnuHelpCheckVersion";
			this.MnuHelpCheckVersion.Text = "&Check for new version";
			this.MnuHelpCheckVersion.Click += new System.EventHandler(this.MnuHelpCheckVersion_Click);
			// 
			// TxtResult
			// 
			this.TxtResult.Dock = System.Windows.Forms.DockStyle.Fill;
			this.TxtResult.HideSelection = false;
			this.TxtResult.Location = new System.Drawing.Point(0, 24);
			this.TxtResult.MaxLength = 0;
			this.TxtResult.Multiline = true;
			this.TxtResult.Name = "TxtResult";
			this.TxtResult.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.TxtResult.Size = new System.Drawing.Size(584, 337);
			this.TxtResult.TabIndex = 1;
			this.TxtResult.WordWrap = false;
			// 
			// FrmMain
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(584, 361);
			this.Controls.Add(this.TxtResult);
			this.Controls.Add(this.MnuMain);
			this.MainMenuStrip = this.MnuMain;
			this.Name = "FrmMain";
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "DLL Analyzer";
			this.Resize += new System.EventHandler(this.FrmMain_Resize);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FrmMain_FormClosing);
			this.MnuMain.ResumeLayout(false);
			this.MnuMain.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
