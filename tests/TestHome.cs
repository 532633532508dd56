using System;
using System.IO;
using System.Windows.Forms;

namespace DllAnalyzer.Tests
{
	/// <summary>
	/// Points the program's storage folder at a new temporary folder through a SavePath.ini beside
	/// the executable (the test host's, or the one named), and removes both again.
	/// </summary>
	public class TestHome : IDisposable
	{
		public static readonly string DATA = AppDomain.CurrentDomain.BaseDirectory + "/data/";
		public readonly string m_sHomeBase;
		public readonly string m_sAppDir;

		public TestHome() : this(Application.ExecutablePath) { }

		public TestHome(string sExecutable)
		{
			m_sHomeBase = Path.GetDirectoryName(sExecutable) + Path.DirectorySeparatorChar;
			m_sAppDir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()) + Path.DirectorySeparatorChar;
			Directory.CreateDirectory(m_sAppDir);
			File.WriteAllText(m_sHomeBase + ClassOptions.DLL_STORAGE, ClassOptions.DLL_STORAGE_VAL + "=" + m_sAppDir.TrimEnd(Path.DirectorySeparatorChar) + "\n");
		}

		public virtual void Dispose()
		{
			File.Delete(m_sHomeBase + ClassOptions.DLL_STORAGE);
			Directory.Delete(m_sAppDir, true);
		}
	}
}
