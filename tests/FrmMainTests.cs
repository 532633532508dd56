/*
 * These xUnit tests drive the analyzer's main window the way a user would, by clicking its menu
 * items and dialog buttons, and then check the text in the result box. Start builds each window
 * and keeps both the form and its options in fields. That lets a test change or read the options
 * later, and lets Dispose release the form. Menu items are private fields of FrmMain, so Item
 * reaches them by reflection. DATA, m_sAppDir and m_sHomeBase are inherited from TestHome.
 */
using System;
using System.IO;
using System.Text;
using System.Reflection;
using System.Windows.Forms;
using System.Security.Cryptography;
using Xunit;

namespace DllAnalyzer.Tests
{
	public class FrmMainTests : TestHome
	{
		private static readonly string SAMPLE = TestHome.DATA + "sample.dll";
		private ClassOptions m_tOptions;
		private FrmMain m_tFrmMain;

		// The window as Main builds it, shown.
		private FrmMain Start()
		{
			// The options come first because LoadLanguage reads them to choose the caption file.
			m_tOptions = FrmMain.InitOptions();
			m_tFrmMain = new FrmMain(m_tOptions, FrmMain.LoadLanguage(m_tOptions));
			m_tFrmMain.Show();
			return m_tFrmMain;
		}

		private static ToolStripMenuItem Item(Form tForm, string sName)
		{
			// If no private instance field has this name, GetField returns null and the call
			// throws instead of returning a missing item.
			return (ToolStripMenuItem)typeof(FrmMain).GetField(sName, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(tForm);
		}

		private static Control Ctrl(Form tForm, string sName)
		{
			// Find searches child controls recursively, and indexing [0] throws when no control
			// matches.
			return tForm.Controls.Find(sName, true)[0];
		}

		private static string[] RecentItems(Form tForm)
		{
			ToolStripItemCollection tItems = Item(tForm, "MnuFileRecent").DropDownItems;
			// The recent entries are the items before MnuRecentClear, less the one item just
			// before it. For example, two files, one item, then Clear at index 3 gives 3 - 1 = 2
			// entries.
			string[] saItems = new string[tItems.IndexOf(Item(tForm, "MnuRecentClear")) - 1];
			for (int i = 0; i < saItems.Length; i++)
				saItems[i] = tItems[i].Text;
			return saItems;
		}

		public override void Dispose()
		{
			// A test may already have quit or disposed its form itself, so the IsDisposed check
			// avoids disposing it a second time.
			if (m_tFrmMain != null && !m_tFrmMain.IsDisposed)
				m_tFrmMain.Dispose();
			base.Dispose();
		}

		[Fact]
		public void ListsADllWithAndWithoutTheEditOptions()
		{
			FrmMain tFrmMain = Start();
			// The expected text is only the export names, so this click turns off the file-info
			// block, which is on by default.
			Item(tFrmMain, "MnuEditFileInfo").PerformClick();
			tFrmMain.OpenDllFile(SAMPLE);
			Assert.Equal("Alpha\r\nBeta\r\nGamma\r\n", Ctrl(tFrmMain, "TxtResult").Text);

			// This click turns file info back on and enables the numbers, image header, version
			// info and checksum blocks.
			foreach (string sName in new[] { "MnuEditFileInfo", "MnuEditNumbers", "MnuEditImageHeader", "MnuEditVersionInfo", "MnuEditChecksum" })
				Item(tFrmMain, sName).PerformClick();
			// MnuFileList lists the open file again using the changed options.
			Item(tFrmMain, "MnuFileList").PerformClick();
			string sText = Ctrl(tFrmMain, "TxtResult").Text;
			// The blocks are separated by DLL_TEXTFEED, in this order: file info, image header,
			// version info, checksum, then the numbered export list.
			string[] saBlocks = sText.Split(new[] { ClassOptions.DLL_TEXTFEED }, StringSplitOptions.None);
			Assert.Equal(5, saBlocks.Length);
			Assert.StartsWith("File: " + Path.GetFullPath(SAMPLE) + "\r\nSize: 13312 bytes\r\nLast write time: " +
				File.GetLastWriteTime(SAMPLE).ToString(ClassOptions.DLL_DATETIME_FORMAT), saBlocks[0]);
			Assert.Equal("Machine type: IMAGE_FILE_MACHINE_AMD64\r\nNumber of sections: 12\r\nCharacteristics: 0x222E\r\nSize of image: 57344 bytes\r\n", saBlocks[1]);
			Assert.Contains("File version: 1.2.3.4\r\n", saBlocks[2]);
			Assert.Contains("Company: Sample Company\r\n", saBlocks[2]);
			using (MD5 tMD5 = MD5.Create())
				Assert.Equal("Checksum (MD5): " + BitConverter.ToString(tMD5.ComputeHash(File.ReadAllBytes(SAMPLE))).Replace("-", "") + "\r\n", saBlocks[3]);
			Assert.Equal("1. Alpha\r\n2. Beta\r\n3. Gamma\r\n", saBlocks[4]);

			// A file that cannot be mapped still produces output, ending with the failure line.
			tFrmMain.OpenDllFile(DATA + "missing.dll");
			Assert.EndsWith("MapAndLoad failed\r\n", Ctrl(tFrmMain, "TxtResult").Text);
		}

		[Fact]
		public void SaveResultAsWritesTheTextInTheChosenCharset()
		{
			FrmMain tFrmMain = Start();
			tFrmMain.OpenDllFile(SAMPLE);
			// The charset is changed after opening the file, so SaveResultFile must read it when
			// it saves.
			m_tOptions.m_sCharset = "utf-16";
			tFrmMain.SaveResultFile(m_sAppDir + "result.txt");
			byte[] baData = File.ReadAllBytes(m_sAppDir + "result.txt");
			// These bytes are the UTF-16 little-endian byte order mark followed by the 'F' of
			// "File:" as two bytes.
			Assert.Equal(new byte[] { 0xFF, 0xFE, (byte)'F', 0 }, new[] { baData[0], baData[1], baData[2], baData[3] });
			Assert.Equal(Ctrl(tFrmMain, "TxtResult").Text, File.ReadAllText(m_sAppDir + "result.txt", Encoding.Unicode));
		}

		[Fact]
		public void RecentListKeepsTheNewestFirstWithoutRepeats()
		{
			FrmMain tFrmMain = Start();
			tFrmMain.OpenDllFile(SAMPLE);
			tFrmMain.OpenDllFile(DATA + "forward.dll");
			// Opening SAMPLE again moves it to the front instead of adding it a second time.
			tFrmMain.OpenDllFile(SAMPLE);
			Assert.Equal(new[] { SAMPLE, DATA + "forward.dll" }, RecentItems(tFrmMain));

			// Entry 1 is forward.dll. Clicking it opens that file and moves it to the front.
			Item(tFrmMain, "MnuFileRecent").DropDownItems[1].PerformClick();
			Assert.Equal(new[] { DATA + "forward.dll", SAMPLE }, RecentItems(tFrmMain));
			Assert.EndsWith("Apple\r\nBeta\r\nMid\r\nZed\r\n", Ctrl(tFrmMain, "TxtResult").Text);

			// While the list is deactivated it shows nothing, and files opened meanwhile are not
			// recorded. Reactivating restores the earlier list unchanged.
			Item(tFrmMain, "MnuRecentDeactivate").PerformClick();
			Assert.Empty(RecentItems(tFrmMain));
			tFrmMain.OpenDllFile(DATA + "noexports.exe");
			Item(tFrmMain, "MnuRecentDeactivate").PerformClick();
			Assert.Equal(new[] { DATA + "forward.dll", SAMPLE }, RecentItems(tFrmMain));

			Item(tFrmMain, "MnuRecentClear").PerformClick();
			Assert.Empty(RecentItems(tFrmMain));
			// Clearing blanks the stored entries rather than removing the array.
			Assert.Equal("", m_tOptions.m_saRecentFiles[0]);
		}

		[Fact]
		public void FindAndReplaceWorkOnTheResult()
		{
			FrmMain tFrmMain = Start();
			Item(tFrmMain, "MnuEditFileInfo").PerformClick();
			tFrmMain.OpenDllFile(SAMPLE);
			TextBox tResult = (TextBox)Ctrl(tFrmMain, "TxtResult");
			Item(tFrmMain, "MnuEditFind").PerformClick();
			// The find dialog opens as the first form owned by the main window.
			Form tFrmFind = tFrmMain.OwnedForms[0];
			Ctrl(tFrmFind, "CbbFind").Text = "a";
			Ctrl(tFrmFind, "CbbReplace").Text = "X";

			((Button)Ctrl(tFrmFind, "BtnFind")).PerformClick();
			// The search ignores case, so "A" at 0 matches first and the "a" at 4 matches next.
			// Replace changes only that selection. Replace All then changes every match, and
			// Cancel restores the text as it was before the dialog.
			Assert.Equal(0, tResult.SelectionStart);
			((Button)Ctrl(tFrmFind, "BtnFindNext")).PerformClick();
			Assert.Equal(4, tResult.SelectionStart);
			((Button)Ctrl(tFrmFind, "BtnReplace")).PerformClick();
			Assert.Equal("AlphX\r\nBeta\r\nGamma\r\n", tResult.Text);
			((Button)Ctrl(tFrmFind, "BtnReplaceAll")).PerformClick();
			Assert.Equal("XlphX\r\nBetX\r\nGXmmX\r\n", tResult.Text);
			((Button)Ctrl(tFrmFind, "BtnCancel")).PerformClick();
			Assert.Equal("Alpha\r\nBeta\r\nGamma\r\n", tResult.Text);

			// A dialog that has no text box to work on changes nothing and closes on Cancel.
			tFrmFind = new FrmFindReplace(m_tOptions.m_tFont, FrmMain.LoadLanguage(m_tOptions), m_tOptions);
			tFrmFind.Show();
			Ctrl(tFrmFind, "CbbFind").Text = "a";
			foreach (string sName in new[] { "BtnReplace", "BtnReplaceAll", "BtnCancel" })
				((Button)Ctrl(tFrmFind, sName)).PerformClick();
			Assert.True(tFrmFind.IsDisposed);
		}

		[Fact]
		public void SettingsAreWrittenOnCloseAndReadAtTheNextStart()
		{
			FrmMain tFrmMain = Start();
			Item(tFrmMain, "MnuEditNumbers").PerformClick();
			tFrmMain.OpenDllFile(SAMPLE);
			tFrmMain.Width = 500;
			Item(tFrmMain, "MnuFileQuit").PerformClick();
			// Quitting writes the settings file, and the second Start reads it back.
			Assert.True(File.Exists(m_sAppDir + ClassOptions.DLL_FILE));

			tFrmMain = Start();
			Assert.True(Item(tFrmMain, "MnuEditNumbers").Checked);
			Assert.True(m_tOptions.m_bAddNumbers);
			Assert.Equal(500, m_tOptions.m_tWindowPos.Width);
			Assert.Equal(new[] { SAMPLE }, RecentItems(tFrmMain));
		}

		[Fact]
		public void CaptionsComeFromTheLanguageFile()
		{
			Assert.Equal("&File", Item(Start(), "MnuFile").Text);
			m_tFrmMain.Dispose();

			// Deutsch is made the default language. Its file sets only two captions, so MnuEdit
			// keeps its English text.
			File.WriteAllText(m_sHomeBase + ClassOptions.LANGUAGE_FILE, "LanguageDefault=Deutsch\nLanguageName0=English\nLanguageFile0=\n" +
				"LanguageName1=Deutsch\nLanguageFile1=DllAnalyzer_Test_Deutsch.ini\n");
			File.WriteAllText(m_sHomeBase + "DllAnalyzer_Test_Deutsch.ini", "FrmMain.MnuFile=&Datei\nFrmFindReplace.BtnFind=Suchen\n");
			try
			{
				FrmMain tFrmMain = Start();
				Assert.Equal("&Datei", Item(tFrmMain, "MnuFile").Text);
				Assert.Equal("&Edit", Item(tFrmMain, "MnuEdit").Text);
				Item(tFrmMain, "MnuEditFind").PerformClick();
				Assert.Equal("Suchen", Ctrl(tFrmMain.OwnedForms[0], "BtnFind").Text);
			}
			finally
			{
				// The language files are deleted in the finally block so that later tests start
				// with English captions.
				File.Delete(m_sHomeBase + ClassOptions.LANGUAGE_FILE);
				File.Delete(m_sHomeBase + "DllAnalyzer_Test_Deutsch.ini");
			}
		}
	}
}
