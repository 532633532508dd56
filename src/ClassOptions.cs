/*
 * Holds the application's settings and works out where its files live, and remembers a window's
 * position and size. InitHomeFolders picks the settings folder, either one named in a storage file
 * beside the executable or a created folder under the user's application data. LoadIniFile and
 * SaveIniFile move the option fields through a ClassInit instance, using fallback values for
 * missing entries. The constructor reads the screen DPI first, because the default window size it
 * then works out is scaled by that value. ClassFormPosition copies window bounds to and from a
 * Form and a ClassInit, and moves bounds that fall off screen back onto it.
 */
using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using System.Text;

namespace DllAnalyzer
{
	public class ClassOptions
	{
		public static string LANGUAGE_FILE = "DllAnalyzer_Languages.ini";
		public static string LANGUAGE_DEFAULT = "LanguageDefault";
		public static string LANGUAGE_NAME = "LanguageName";
		public static string LANGUAGE_FILENAME = "LanguageFile";
		public static string LANGUAGE_INTERNAL = "English";

		public static string ALTERNATE_PATH = "Alternate";
		public static string DLL_PATH = "DllAnalyzer";
		/// <summary>
		/// These file names are built by joining strings, so changing DLL_PATH also renames the
		/// settings, license and readme files.
		/// </summary>
		public static string DLL_FILE = DLL_PATH + ".ini";
		public static string DLL_INFO = "Installation.ini";
		public static string DLL_VERSION = "Version 2.130 (2025-04-05)";
		public static string DLL_VERSION_CHECK = "2.130";
		public static string DLL_VERSION_CHECK_WEBLINK =
										"http://www.vendor.example/pages/c_dllanalyzer.php?lang=ENG&progvers=";
		public static string DLL_LICENSE_FILE = DLL_PATH + "_License.txt";
		public static string DLL_README_FILE = DLL_PATH + "_Readme.txt";
		public static string DLL_STORAGE = "SavePath.ini";
		public static string DLL_STORAGE_VAL = "ApplicationStorage";
		public static string DLL_STORAGE_EXEPATH = "UseExeFilePath";
		public static string DLL_INFO_INSTALLDIR = "InstallationDirectory";
		public static string DLL_INFO_LANGUAGEFILE = "LanguageFile";
		public static string DLL_INFO_VERSION = "Version";
		public static string DLL_INFO_INSTALLDATE = "InstallDate";
		public static string DLL_INFO_INIFILE = "IniFile";
		public static string DLL_INFO_DATETIME_FORMAT = "yyyy-MM-dd HH:mm:ss";
		public static string DLL_DATETIME_FORMAT = "yyyy-MM-dd HH:mm:ss";
		public static string DLL_LINEFEED = "\r\n";
		/// <summary>
		/// A separator line that already ends with a CRLF, so it can be appended to text without
		/// adding a line break.
		/// </summary>
		public static string DLL_TEXTFEED = "------------------------------------------------------------" + DLL_LINEFEED;

		public static string DLL_EDITFONT_NAME_DEF = "Courier new"; 
		public static string DLL_CHARSET_DEF = "utf-8";
		public static int DLL_WINDOW_DEFWIDTH = 600;
		public static int DLL_WINDOW_DEFHEIGHT = 400;
		public static int DLL_DEF_DPI = 96;
		public static int DLL_MAX_RECENT = 20;
		/// <summary>
		/// There are always DLL_MAX_RECENT slots, stored as keys RecentFile0 to RecentFile19;
		/// LoadIniFile fills an empty string into any slot missing from the file.
		/// </summary>
		public string[] m_saRecentFiles = new string[DLL_MAX_RECENT];

		/// <summary>
		/// Stores a window's normal bounds and maximized flag; a ClassInit key prefix keeps several
		/// windows apart in one settings file.
		/// </summary>
		public class ClassFormPosition
		{
			public int Left { get; set; }
			public int Top { get; set; }
			public int Width { get; set; }
			public int Height { get; set; }
			public bool Maximized { get; set; }
			private static int FORMPOS_MINWIDTH = 50;
			private static int FORMPOS_MINHEIGHT = 50;
			private static int FORMPOS_DEFWIDTH = 600;
			private static int FORMPOS_DEFHEIGHT = 400;

			public ClassFormPosition() { InitFormPosition(0, 0, FORMPOS_DEFWIDTH, FORMPOS_DEFHEIGHT, false); }

			public ClassFormPosition(int Left, int Top, int Width, int Height, bool Maximized)
			{
				InitFormPosition(Left, Top, Width, Height, Maximized);
			}

			public void InitFormPosition(int Left, int Top, int Width, int Height, bool Maximized)
			{
				this.Left = Left;
				this.Top = Top;
				this.Width = Width;
				this.Height = Height;
				this.Maximized = Maximized;
			}

			/// <summary>
			/// Despite its name, this check can change the stored bounds: bounds that cross an edge
			/// are shrunk and centered, and the method then returns true. With more than one
			/// monitor, the test uses the whole virtual screen, but any shrinking and centering
			/// uses the primary working area, measured from 0,0. Example: working area 1920x1040
			/// with a 800x600 window at Left 1500 gives 1500+800 &gt; 1920, so
			/// Left=(1920-800)/2=560 and Top=(1040-600)/2=220. It returns false for sizes under 50,
			/// on any exception, and for bounds that fit but are not strictly smaller than the
			/// area.
			/// </summary>
			public bool IsInVisibleScreenArea()
			{
				try
				{
					Rectangle VisibleRect = SystemInformation.WorkingArea;
					Rectangle OrgVisibleRect = VisibleRect;
					Rectangle VirtualScreen = SystemInformation.VirtualScreen;

					if (Width < FORMPOS_MINWIDTH || Height < FORMPOS_MINHEIGHT)
						return false;

					// A virtual screen wider than the working area means several monitors are
					// attached.
					if (VirtualScreen.Width > VisibleRect.Width) // mehrere Monitore
						VisibleRect = VirtualScreen; // virtuelle Gesamtfläche aller angeschlossenen Monitore holen
	
					if (Left >= VisibleRect.Left && Left + Width <= VisibleRect.Right &&
						Top >= VisibleRect.Top && Top + Height <= VisibleRect.Bottom &&
						Width < VisibleRect.Width && Height < VisibleRect.Height)
						return true;

					if (Left < VisibleRect.Left || Left + Width > VisibleRect.Right ||
						Top < VisibleRect.Top || Top + Height > VisibleRect.Bottom)
					{
						
						// The size is compared with the test area, but the replacement size comes
						// from the primary working area.
						if (Width > VisibleRect.Width) Width = OrgVisibleRect.Width;
						if (Height > VisibleRect.Height) Height = OrgVisibleRect.Height;

						Left = (OrgVisibleRect.Width - Width) / 2;
						Top = (OrgVisibleRect.Height - Height) / 2; 
						return true;
					}
					return false;
				}
				catch (Exception) { return false; }
			}

			/// <summary>
			/// WasMaximized must be the caller's own record of the state before minimizing, because
			/// a minimized form cannot show whether it was maximized.
			/// </summary>
			public void GetFromForm(Form FrmSource, bool WasMaximized)
			{
				Left = FrmSource.Left;
				Top = FrmSource.Top;
				Width = FrmSource.Width;
				Height = FrmSource.Height;
				// When the form is maximized or minimized, its current bounds are not its normal
				// size, so RestoreBounds is saved in their place.
				if (FrmSource.WindowState != FormWindowState.Normal)
				{
					Left = FrmSource.RestoreBounds.Left;
					Top = FrmSource.RestoreBounds.Top;
					Width = FrmSource.RestoreBounds.Width;
					Height = FrmSource.RestoreBounds.Height;
				}
				if (FrmSource.WindowState == FormWindowState.Minimized)
				{
					Maximized = WasMaximized;
					return;
				}
				Maximized = FrmSource.WindowState == FormWindowState.Maximized ? true : false;
			}

			public void SetToForm(Form FrmDest)
			{
				// Bounds are applied only when the check accepts them, and the check may have
				// moved them first; otherwise the form keeps its own bounds. The maximized state
				// is applied in either case.
				if (IsInVisibleScreenArea())
				{
					FrmDest.Left = Left;
					FrmDest.Top = Top;
					FrmDest.Width = Width;
					FrmDest.Height = Height;
				}
				if (Maximized)
					FrmDest.WindowState = FormWindowState.Maximized;
			}

			/// <summary>
			/// Each key is the prefix plus a field name, for example "WinPosTop"; each value of
			/// tDefaultPos is passed as the fallback for its entry.
			/// </summary>
			public void LoadFromClassInit(string sPhrase, ClassInit tInit, ClassFormPosition tDefaultPos)
			{
				Top = tInit.EntryGetInt(sPhrase + "Top", tDefaultPos.Top);
				Left = tInit.EntryGetInt(sPhrase + "Left", tDefaultPos.Left);
				Width = tInit.EntryGetInt(sPhrase + "Width", tDefaultPos.Width);
				Height = tInit.EntryGetInt(sPhrase + "Height", tDefaultPos.Height);
				Maximized = tInit.EntryGetBool(
									sPhrase + "Maximized", tDefaultPos.Maximized);
			}

			public void SaveToClassInit(string sPhrase, ref ClassInit tInit)
			{
				tInit.EntryAddInt(sPhrase + "Top", Top);
				tInit.EntryAddInt(sPhrase + "Left", Left);
				tInit.EntryAddInt(sPhrase + "Width", Width);
				tInit.EntryAddInt(sPhrase + "Height", Height);
				tInit.EntryAddBool(sPhrase + "Maximized", Maximized);
			}
		}
		/// <summary>
		/// Filled with the command line by InitHomeFolders.
		/// </summary>
		public string[] m_saArgs;
		/// <summary>
		/// Paths in this class are built by concatenation and end with this separator, so later
		/// parts can be appended directly.
		/// </summary>
		public string m_sPathSeparator = Path.DirectorySeparatorChar.ToString();
		public string m_sCharset = DLL_CHARSET_DEF;
		/// <summary>
		/// The internal charset is passed to each ClassInit constructor, and m_sCharset is set
		/// afterwards through SetCharset.
		/// </summary>
		public string m_sCharsetInternal = DLL_CHARSET_DEF;

		public string m_sFileName = "";
		public string m_sHomeBase = "";
		public string m_sAppDir = "";
		public string m_sLanguageName = "";
		public string m_sLanguageFile = "";
		public string m_sLanguagesFile = "";
		public string m_sLicenseFile = "";
		public string m_sReadMeFile = "";
		public string m_sIniFile = "";
		public string m_sFontName = SystemFonts.MenuFont.Name;
		public string m_sEditFontName = DLL_EDITFONT_NAME_DEF;
		public string m_sChecksumType = "";

		public bool m_bUserDefStorage = false;
		public int m_iDPIValue;
		public bool m_bUseFontSettings = false;
		public bool m_bUseBuildInFont = false;
		public bool m_bNoIniLanguageName = false;
		public bool m_bDeactivateRecent = false;
		public bool m_bAddFileInfo = true;
		public bool m_bAddNumbers = false;
		public bool m_bAddImageHeader = false;
		public bool m_bAddVersionInfo = false;
		public bool m_bAddChecksum = false;

		public float m_fFontSize = SystemFonts.MenuFont.Size;
		public float m_fEditFontSize = SystemFonts.MenuFont.Size + 2f;

		public Font m_tFont;
		public Font m_tEditFont;
		public ClassFormPosition m_tWindowPos;
		public ClassFormPosition m_tWindowPosDef;
		public ClassFormColors m_tFormColors;
		public ClassFormColors m_tFormColorsDef;

		public ClassOptions()
		{
			// This must run before the CalcDPIValue calls below, which scale by m_iDPIValue.
			// Example at 144 DPI on a 1920x1080 primary screen: 600x400 becomes 900x600, placed at
			// (510, 240).
			m_iDPIValue = GetDPIValue();
			m_tWindowPosDef = new ClassFormPosition(
				(Screen.PrimaryScreen.Bounds.Width - CalcDPIValue(DLL_WINDOW_DEFWIDTH)) / 2,
				(Screen.PrimaryScreen.Bounds.Height - CalcDPIValue(DLL_WINDOW_DEFHEIGHT)) / 2,
				CalcDPIValue(DLL_WINDOW_DEFWIDTH),
				CalcDPIValue(DLL_WINDOW_DEFHEIGHT), false);
			// The current position starts as a copy of the default, so LoadIniFile can later
			// replace it with saved values.
			m_tWindowPos = new ClassFormPosition(m_tWindowPosDef.Left, m_tWindowPosDef.Top,
						m_tWindowPosDef.Width, m_tWindowPosDef.Height, false);

			m_tFormColors = new ClassFormColors();
			m_tFormColorsDef = new ClassFormColors();
		}

		public bool SaveIniFile(string sFileName)
		{
			// All entries are collected in memory first; if adding any of them throws, the method
			// returns false and nothing is written.
			ClassInit tInit = new ClassInit(true, m_sCharsetInternal);
			tInit.SetCharset(m_sCharset);
			try
			{
				tInit.EntryAddBool("AddFileInfo", m_bAddFileInfo);
				tInit.EntryAddBool("AddNumbers", m_bAddNumbers);
				tInit.EntryAddBool("AddImageHeader", m_bAddImageHeader);
				tInit.EntryAddBool("AddVersionInfo", m_bAddVersionInfo);
				tInit.EntryAddBool("AddChecksum", m_bAddChecksum);
				tInit.EntryAddString("ChecksumType", m_sChecksumType);
				m_tFormColors.SaveToClassInit(ref tInit);

				tInit.EntryAddString("FontName", m_sFontName);
				tInit.EntryAddFloat("FontSize", m_fFontSize);
				tInit.EntryAddString("EditFontName", m_sEditFontName);
				tInit.EntryAddFloat("EditFontSize", m_fEditFontSize);
				tInit.EntryAddBool("UseFontSettings", m_bUseFontSettings);
				tInit.EntryAddBool("UseBuildInFont", m_bUseBuildInFont);

				tInit.EntryAddBool("NoIniLanguageName", m_bNoIniLanguageName);
				// With NoIniLanguageName set, an empty LanguageName is written, so the saved file
				// holds no language choice.
				if (m_bNoIniLanguageName)
					tInit.EntryAddString("LanguageName", "");
				else
					tInit.EntryAddString("LanguageName", m_sLanguageName);

				m_tWindowPos.SaveToClassInit("WinPos", ref tInit);
				tInit.EntryAddBool("DeactivateRecent", m_bDeactivateRecent);
				for (int i = 0; i < DLL_MAX_RECENT; i++)
					tInit.EntryAddString("RecentFile" + i.ToString(), m_saRecentFiles[i]);

				tInit.EntryAddString("Charset", m_sCharset);
				tInit.EntryAddString("CharsetInternal", m_sCharsetInternal);
				tInit.EntryAddString("FolderHomeBase", m_sHomeBase);
				tInit.EntryAddString("FolderAppDir", m_sAppDir);
			}
			catch (Exception)
			{
				return false;
			}
			return tInit.SaveToFile(sFileName, false);
		}

		/// <summary>
		/// The result of the file load is kept, but entries are read in either case, so a missing
		/// or unreadable file still resets every field to its fallback. The method returns false
		/// only if reading an entry throws; otherwise it returns the load result.
		/// </summary>
		public bool LoadIniFile(string sFileName)
		{
			ClassInit tInit = new ClassInit(true, m_sCharsetInternal);
			tInit.SetCharset(m_sCharset);
			bool bRet = tInit.LoadFromFile(sFileName, true);
			try
			{
				m_bAddFileInfo = tInit.EntryGetBool("AddFileInfo", true);
				m_bAddNumbers = tInit.EntryGetBool("AddNumbers", false);
				m_bAddImageHeader = tInit.EntryGetBool("AddImageHeader", false);
				m_bAddVersionInfo = tInit.EntryGetBool("AddVersionInfo", false);
				m_bAddChecksum = tInit.EntryGetBool("AddChecksum", false);
				m_sChecksumType = tInit.EntryGetString("ChecksumType", "");
				m_tFormColors.LoadFromClassInit(tInit, m_tFormColorsDef);

				m_sFontName = tInit.EntryGetString("FontName", SystemFonts.MenuFont.Name);
				m_fFontSize = tInit.EntryGetFloat("FontSize", SystemFonts.MenuFont.Size);
				m_sEditFontName = tInit.EntryGetString("EditFontName", DLL_EDITFONT_NAME_DEF);
				m_fEditFontSize = tInit.EntryGetFloat("EditFontSize", SystemFonts.MenuFont.Size + 2f);
				m_bUseFontSettings = tInit.EntryGetBool("UseFontSettings", false);
				m_bUseBuildInFont = tInit.EntryGetBool("UseBuildInFont", false);

				// The fallback here is true, while the field starts as false; a file without this
				// entry therefore turns it on.
				m_bNoIniLanguageName = tInit.EntryGetBool("NoIniLanguageName", true);
				m_sLanguageName = tInit.EntryGetString("LanguageName", "");

				m_tWindowPos.LoadFromClassInit("WinPos", tInit, m_tWindowPosDef);
				m_bDeactivateRecent = tInit.EntryGetBool("DeactivateRecent", false);
				for (int i = 0; i < DLL_MAX_RECENT; i++)
					m_saRecentFiles[i] = tInit.EntryGetString("RecentFile" + i.ToString(), "");

				// Charset names are checked, so a name the system cannot load falls back to utf-8
				// and is not kept.
				m_sCharset = CheckCharset(tInit.EntryGetString("Charset", DLL_CHARSET_DEF));
				m_sCharsetInternal = CheckCharset(tInit.EntryGetString("CharsetInternal", DLL_CHARSET_DEF));
			}
			catch (Exception)
			{
				return false;
			}
			return bRet;
		}

		public void InitHomeFolders(bool bCreateInstallationStats)
		{
			ClassInit tInit = new ClassInit(false, m_sCharsetInternal); 

			m_bUserDefStorage = false;
			m_saArgs = Environment.GetCommandLineArgs();
			// The executable's folder, with a trailing separator, is the base for the optional
			// storage file.
			m_sHomeBase = Path.GetDirectoryName(Application.ExecutablePath) + m_sPathSeparator; // exe-File path
			string sDllStorageFile = m_sHomeBase + DLL_STORAGE;
			if (tInit.LoadFromFile(sDllStorageFile, true))
			{
				string sVal = tInit.EntryGetString(DLL_STORAGE_EXEPATH, "");
				// A value of exactly "1" puts the settings beside the executable; any other value
				// leaves the check to the ApplicationStorage path.
				if (sVal == "1")
				{
					m_sAppDir = m_sHomeBase;
					m_bUserDefStorage = true;
				}
				else
				{
					sVal = tInit.EntryGetString(DLL_STORAGE_VAL, "");
					// A storage path is used only if that directory already exists; it is not
					// created here.
					if (Directory.Exists(sVal))
					{
						m_sAppDir = Path.GetFullPath(sVal);
						m_sAppDir += m_sPathSeparator;
						m_bUserDefStorage = true;
					}
				}
			}

			if (m_bUserDefStorage==false)
			{ // Dll Home Folder is in "ApplicationData" folder -> overwrite this folder if defined
			  // explanation of folder "ApplicationData" -> http://de.wikipedia.org/wiki/Anwendungsdaten
				m_sAppDir = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + m_sPathSeparator; // "App Data"
				// The two folder levels are created one after the other; if either creation
				// throws, the executable folder is used instead.
				m_sAppDir = m_sAppDir + ALTERNATE_PATH + m_sPathSeparator;
				try
				{
					if (!Directory.Exists(m_sAppDir))
						Directory.CreateDirectory(m_sAppDir);

					m_sAppDir = m_sAppDir + DLL_PATH + m_sPathSeparator;
					if (!Directory.Exists(m_sAppDir))
						Directory.CreateDirectory(m_sAppDir);
				}
				catch (Exception) { m_sAppDir = m_sHomeBase; }
			}					
					
			// Installation info is written only when the default application data folder is used,
			// not when a storage folder was chosen.
			if (bCreateInstallationStats && m_bUserDefStorage == false)
				CreateInfoFile();
		}

		/// <summary>
		/// Writes a small installation record under the common application data folder. If an
		/// existing record already holds the current DLL_VERSION, nothing is written. Any exception
		/// stops the write and is ignored.
		/// </summary>
		public void CreateInfoFile()
		{
			ClassInit tInit = new ClassInit(false, m_sCharsetInternal); 
			try
			{
				string sDate = DateTime.Now.ToString(DLL_INFO_DATETIME_FORMAT);
				string sPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData); // "Common App Data"
				sPath = sPath + m_sPathSeparator + ALTERNATE_PATH + m_sPathSeparator;
				if (!Directory.Exists(sPath))
					Directory.CreateDirectory(sPath);
				sPath = sPath + DLL_PATH + m_sPathSeparator;
				if (!Directory.Exists(sPath))
					Directory.CreateDirectory(sPath);
				sPath = sPath + DLL_INFO;

				if (File.Exists(sPath))
				{
					tInit.LoadFromFile(sPath, true);
					if (tInit.EntryGetString(DLL_INFO_VERSION, "") == DLL_VERSION)
						return;
				}

				// The loaded entries are cleared, so keys from a record with another version do
				// not carry over into the new one.
				tInit.Clear();
				tInit.EntryAddString(DLL_INFO_INSTALLDIR, m_sHomeBase);
				tInit.EntryAddString(DLL_INFO_LANGUAGEFILE, LANGUAGE_FILE);
				tInit.EntryAddString(DLL_INFO_INIFILE, DLL_FILE);
				tInit.EntryAddString(DLL_INFO_VERSION, DLL_VERSION);
				tInit.EntryAddString(DLL_INFO_INSTALLDATE, sDate);
				tInit.SaveToFile(sPath, false);
			}
			catch (Exception) { }
		}


		/// <summary>
		/// Returns the name unchanged if the system can create an encoding for it, and
		/// DLL_CHARSET_DEF if it cannot. An empty name returns an empty string, not the default.
		/// </summary>
		public string CheckCharset(string sCharset) // @since 2.130: added
		{
			string sRetCharset = "";
			if (sCharset == "") return sRetCharset;

			// test if charset is available in System
			try
			{
				Encoding.GetEncoding(sCharset); // test charset by loading it
				sRetCharset = sCharset; // on no exception thrown -> save test result 
			}
			catch (Exception) { sRetCharset = DLL_CHARSET_DEF; }
			return sRetCharset;
		}

		public int GetDPIValue()
		{
			int iRetVal = DLL_DEF_DPI;
			try
			{
				// on *nix platforms, an empty Graphics object will returned by call "CreateGraphics()",
				// so we check the Windows API to get absolute DPI value
				using (Graphics g = Graphics.FromHwnd(IntPtr.Zero)) // returns a Graphics object for the entire screen
				{
					// The horizontal DPI is cut to an int; any failure leaves the 96 default.
					iRetVal = (int)g.DpiX;
				}
			}
			catch (Exception) { iRetVal = DLL_DEF_DPI; }
			return iRetVal;
		}

		/// <summary>
		/// Scales a size from 96 DPI to the screen DPI, multiplying before dividing in integer
		/// arithmetic. At 120 DPI, 600 becomes 600*120/96=750. Values at or below 96 DPI are left
		/// unscaled, so sizes are never made smaller.
		/// </summary>
		public int CalcDPIValue(int iOriginValue)
		{
			int iValue;
			if (m_iDPIValue > DLL_DEF_DPI)
				iValue = iOriginValue * m_iDPIValue / DLL_DEF_DPI;
			else
				iValue = iOriginValue;
			return iValue;
		}

		public Font CreateFont(string sName, float fSize, Font tDefaultFont)
		{
			// Any exception, for example from an invalid size, returns the caller's default font,
			// which may be null.
			try { return new Font(sName, fSize); }
			catch (Exception) { return tDefaultFont; }
		}

		/// <summary>
		/// replace method System.Diagnostics.Process.Start(sString)
		/// since in Mono only a method with two strings argument (command and commnand line args)
		/// are supported
		/// </summary>
		/// <param name="sFileName"></param>
		/// <returns></returns>
		public bool StartProcess(string sFileName)
		{
			// Any exception from Start returns false; true only means Start did not throw.
			try { System.Diagnostics.Process.Start(sFileName); }
			catch (Exception) 
			{ 
				return false; 
			}
			return true;
		}
	}
}
