/*
 * Checks ClassOptions persistence in the folders that TestHome provides. Saved settings are
 * restored by a new instance, a missing file resets everything to defaults, unreadable values fall
 * back, and InitHomeFolders follows the storage file.
 */
using System;
using System.IO;
using System.Drawing;
using Xunit;

namespace DllAnalyzer.Tests
{
	public class ClassOptionsTests : TestHome
	{
		[Fact]
		public void SettingsComeBackInAFreshInstance()
		{
			ClassOptions tOptions = new ClassOptions();
			tOptions.m_bAddFileInfo = false;
			tOptions.m_bAddNumbers = true;
			tOptions.m_bAddChecksum = true;
			tOptions.m_sChecksumType = "SHA256";
			// The second path contains "=", which has to survive the key=value settings format.
			tOptions.m_saRecentFiles[0] = "/tmp/one.dll";
			tOptions.m_saRecentFiles[1] = "/tmp/a=b.dll";
			tOptions.m_tWindowPos.InitFormPosition(10, 20, 300, 200, true);
			tOptions.m_tFormColors.m_tBackColor = Color.FromArgb(255, 1, 2, 3);
			tOptions.m_sEditFontName = "Serif";
			tOptions.m_fEditFontSize = 10.5f;
			tOptions.m_bUseFontSettings = true;
			tOptions.m_sCharset = "utf-16";
			Assert.True(tOptions.SaveIniFile(m_sAppDir + ClassOptions.DLL_FILE));

			// A fresh instance reads in utf-8; the file's byte order mark tells it otherwise.
			ClassOptions tLoaded = new ClassOptions();
			Assert.True(tLoaded.LoadIniFile(m_sAppDir + ClassOptions.DLL_FILE));
			Assert.False(tLoaded.m_bAddFileInfo);
			Assert.True(tLoaded.m_bAddNumbers);
			Assert.False(tLoaded.m_bAddImageHeader);
			Assert.True(tLoaded.m_bAddChecksum);
			Assert.Equal("SHA256", tLoaded.m_sChecksumType);
			Assert.Equal(new[] { "/tmp/one.dll", "/tmp/a=b.dll", "" }, new[] { tLoaded.m_saRecentFiles[0], tLoaded.m_saRecentFiles[1], tLoaded.m_saRecentFiles[2] });
			Assert.Equal(new object[] { 10, 20, 300, 200, true }, new object[] { tLoaded.m_tWindowPos.Left, tLoaded.m_tWindowPos.Top,
				tLoaded.m_tWindowPos.Width, tLoaded.m_tWindowPos.Height, tLoaded.m_tWindowPos.Maximized });
			Assert.Equal(Color.FromArgb(255, 1, 2, 3).ToArgb(), tLoaded.m_tFormColors.m_tBackColor.ToArgb());
			// The fore color was never set, so the default must come back unchanged.
			Assert.Equal(tOptions.m_tFormColors.m_tForeColor.ToArgb(), tLoaded.m_tFormColors.m_tForeColor.ToArgb());
			Assert.Equal("Serif", tLoaded.m_sEditFontName);
			Assert.Equal(10.5f, tLoaded.m_fEditFontSize);
			Assert.True(tLoaded.m_bUseFontSettings);
			Assert.Equal("utf-16", tLoaded.m_sCharset);
		}

		[Fact]
		public void MissingFileGivesDefaultsAndUnknownCharsetGivesUtf8()
		{
			ClassOptions tOptions = new ClassOptions();
			tOptions.m_bAddFileInfo = false;
			tOptions.m_saRecentFiles[0] = "/tmp/one.dll";
			tOptions.m_tWindowPos.InitFormPosition(10, 20, 300, 200, true);
			// The values set above are all reset to defaults, and the call returns false.
			Assert.False(tOptions.LoadIniFile(m_sAppDir + "missing.ini"));
			Assert.True(tOptions.m_bAddFileInfo);
			Assert.Equal("", tOptions.m_saRecentFiles[0]);
			Assert.Equal(tOptions.m_tWindowPosDef.Width, tOptions.m_tWindowPos.Width);
			Assert.False(tOptions.m_tWindowPos.Maximized);
			Assert.Equal(ClassOptions.DLL_CHARSET_DEF, tOptions.m_sCharset);

			// An unknown charset, an empty internal charset and a boolean written as "yes".
			File.WriteAllText(m_sAppDir + ClassOptions.DLL_FILE, "Charset=no-such-charset\nCharsetInternal=\nAddNumbers=yes\n");
			Assert.True(tOptions.LoadIniFile(m_sAppDir + ClassOptions.DLL_FILE));
			// The unknown name is replaced by "utf-8", while the empty internal charset stays
			// empty.
			Assert.Equal("utf-8", tOptions.m_sCharset);
			Assert.Equal("", tOptions.m_sCharsetInternal);
			// "yes" does not count as true, so the flag reads false.
			Assert.False(tOptions.m_bAddNumbers);
		}

		[Fact]
		public void InitHomeFoldersHonoursSavePath()
		{
			ClassOptions tOptions = new ClassOptions();
			// With no storage file, the folders are the ones TestHome set up and storage counts as
			// user-defined.
			tOptions.InitHomeFolders(false);
			Assert.True(tOptions.m_bUserDefStorage);
			Assert.Equal(m_sAppDir, tOptions.m_sAppDir);
			Assert.Equal(m_sHomeBase, tOptions.m_sHomeBase);

			// UseExeFilePath=1 makes the settings folder the home base, even though a storage path
			// is also given.
			File.WriteAllText(m_sHomeBase + ClassOptions.DLL_STORAGE, "UseExeFilePath=1\nApplicationStorage=" + m_sAppDir + "\n");
			tOptions.InitHomeFolders(false);
			Assert.Equal(m_sHomeBase, tOptions.m_sAppDir);

			// A storage folder that does not exist causes a fallback to a folder under the user's
			// application data, and storage is no longer user-defined.
			File.WriteAllText(m_sHomeBase + ClassOptions.DLL_STORAGE, "ApplicationStorage=" + m_sAppDir + "missing\n");
			tOptions.InitHomeFolders(false);
			Assert.False(tOptions.m_bUserDefStorage);
			Assert.Equal(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Alternate", "DllAnalyzer") + "/", tOptions.m_sAppDir);
		}
	}
}
