/*
 * Tests ClassAnalyzer against sample files in TestHome.DATA: names in table order, forwarded
 * exports, the error message reported for each failing step, and the header and machine-type
 * queries.
 */
using System;
using System.IO;
using Xunit;

namespace DllAnalyzer.Tests
{
	public class ClassAnalyzerTests
	{
		/// <summary>
		/// Always asks for the export directory with the same flag the program passes. bRet carries
		/// the result of ExtractFunctions.
		/// </summary>
		private static string[] Extract(string sFileName, ref string sErrorMessage, out bool bRet)
		{
			string[] saFunctions = null;
			bRet = new ClassAnalyzer().ExtractFunctions(sFileName, ref saFunctions, ClassAnalyzer.IMAGE_DIRECTORY_ENTRY_EXPORT, true, ref sErrorMessage);
			return saFunctions;
		}

		[Fact]
		public void ExtractFunctionsListsTheNamesInTableOrder()
		{
			string sError = "";
			bool bRet;
			Assert.Equal(new[] { "Alpha", "Beta", "Gamma" }, Extract(TestHome.DATA + "sample.dll", ref sError, out bRet));
			Assert.True(bRet);
		}

		[Fact]
		public void ForwardedExportsAreListedByTheirNames()
		{
			string sError = "";
			bool bRet;
			// Forwarded entries appear by their own export names, in table order like the others.
			Assert.Equal(new[] { "Apple", "Beta", "Mid", "Zed" }, Extract(TestHome.DATA + "forward.dll", ref sError, out bRet));
			Assert.True(bRet);
		}

		[Fact]
		public void ExtractFunctionsFailsWithTheStepThatFailed()
		{
			string sError = "";
			bool bRet;
			Assert.Empty(Extract(TestHome.DATA + "missing.dll", ref sError, out bRet));
			Assert.False(bRet);
			Assert.Equal("MapAndLoad failed", sError);

			// A file without an export directory fails at the directory lookup, not at mapping.
			Assert.Empty(Extract(TestHome.DATA + "noexports.exe", ref sError, out bRet));
			Assert.False(bRet);
			Assert.Equal("ImageDirectoryEntryToDataEx:tImage.MappedAddress failed", sError);

			// The headers are whole, but the export directory lies past the end of the file.
			string sTruncated = Path.GetTempFileName();
			byte[] baData = File.ReadAllBytes(TestHome.DATA + "sample.dll");
			// Keeps only the first 1024 bytes of the valid sample.
			Array.Resize(ref baData, 1024);
			File.WriteAllBytes(sTruncated, baData);
			// Reset so that the comparison below sees only this call's message.
			sError = "";
			Extract(sTruncated, ref sError, out bRet);
			// The temporary file is removed before the asserts, so a failing assert does not leave
			// it behind.
			File.Delete(sTruncated);
			Assert.False(bRet);
			Assert.Equal("ImageDirectoryEntryToDataEx:tImage.MappedAddress failed", sError);
		}

		[Fact]
		public void MachineTypeAndHeaderInfo()
		{
			ClassAnalyzer tAnalyzer = new ClassAnalyzer();
			Assert.Equal(ClassAnalyzer.MachineType.IMAGE_FILE_MACHINE_AMD64, tAnalyzer.GetDllMachineType(TestHome.DATA + "sample.dll"));
			// A file that is not an image reports the unknown machine type instead of failing.
			Assert.Equal(ClassAnalyzer.MachineType.IMAGE_FILE_MACHINE_UNKNOWN, tAnalyzer.GetDllMachineType(TestHome.DATA + "sample.c"));

			ClassAnalyzer.LOADED_IMAGE tImage = new ClassAnalyzer.LOADED_IMAGE();
			Assert.True(tAnalyzer.GetHeaderInfo(TestHome.DATA + "sample.dll", ClassAnalyzer.IMAGE_DIRECTORY_ENTRY_EXPORT, ref tImage));
			Assert.Equal(12U, tImage.NumberOfSections);
			// A successful GetHeaderInfo leaves the image mapped, so it is released here before
			// tImage is reused.
			Assert.True(ClassAnalyzer.UnMapAndLoad(ref tImage));
			// GetHeaderInfo fails when the requested directory is absent.
			Assert.False(tAnalyzer.GetHeaderInfo(TestHome.DATA + "noexports.exe", ClassAnalyzer.IMAGE_DIRECTORY_ENTRY_EXPORT, ref tImage));
		}
	}
}
