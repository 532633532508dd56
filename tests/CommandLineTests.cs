/*
 * Runs the built program as a separate process with three arguments and checks both the exit code
 * and the file it writes.
 */
using System.IO;
using System.Diagnostics;
using Xunit;

namespace DllAnalyzer.Tests
{
	public class CommandLineTests : TestHome
	{
		private static readonly string PROGRAM = typeof(ClassOptions).Assembly.Location;

		public CommandLineTests() : base(PROGRAM) { }

		private int Run(string sArguments)
		{
			using (Process tProcess = Process.Start(new ProcessStartInfo("mono", "\"" + PROGRAM + "\" " + sArguments) { UseShellExecute = false }))
			{
				tProcess.WaitForExit();
				return tProcess.ExitCode;
			}
		}

		[Fact]
		public void WritesTheListingToTheOutputFile()
		{
			string sOutput = m_sAppDir + "out.txt";
			Assert.Equal(0, Run("\"" + DATA + "sample.dll\" 0 \"" + sOutput + "\""));
			// The report ends with the text feed, followed by the export names, each terminated by
			// "\r\n".
			Assert.EndsWith(ClassOptions.DLL_TEXTFEED + "Alpha\r\nBeta\r\nGamma\r\n", File.ReadAllText(sOutput));

			Assert.Equal(1, Run("\"" + DATA + "missing.dll\" 0 \"" + sOutput + "\""));
			// For a missing DLL, every info section is skipped, so the file holds only the error
			// line and the exit code is 1.
			Assert.Equal("MapAndLoad failed\r\n", File.ReadAllText(sOutput));
		}
	}
}
