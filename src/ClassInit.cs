using System;
using System.IO;
using System.Text;
using System.Globalization;
using System.Collections.Generic;

namespace DllAnalyzer
{
	/// <summary>
	/// A flat settings table kept as "key=value" lines, read and written in the encoding that the
	/// charset names (an empty name: the system's default encoding).
	/// </summary>
	public class ClassInit
	{
		private Dictionary<string, string> m_tEntries;
		private List<string> m_saKeys = new List<string>();
		private string m_sCharset;

		/// <summary>
		/// With bCaseSensitive false, keys match whatever their case (files that users write by
		/// hand, such as SavePath.ini).
		/// </summary>
		public ClassInit(bool bCaseSensitive, string sCharsetInternal)
		{
			m_tEntries = new Dictionary<string, string>(bCaseSensitive ? StringComparer.Ordinal : StringComparer.OrdinalIgnoreCase);
			m_sCharset = sCharsetInternal;
		}

		public void SetCharset(string sCharset)
		{
			m_sCharset = sCharset;
		}

		public void Clear()
		{
			m_tEntries.Clear();
			m_saKeys.Clear();
		}

		/// <summary>
		/// A key that is there already gets the new value; null is stored as an empty string.
		/// </summary>
		public void EntryAddString(string sKey, string sValue)
		{
			if (!m_tEntries.ContainsKey(sKey))
				m_saKeys.Add(sKey);
			m_tEntries[sKey] = sValue ?? "";
		}

		public void EntryAddInt(string sKey, int iValue)
		{
			EntryAddString(sKey, iValue.ToString(CultureInfo.InvariantCulture));
		}

		public void EntryAddBool(string sKey, bool bValue)
		{
			EntryAddString(sKey, bValue ? "1" : "0");
		}

		public void EntryAddFloat(string sKey, float fValue)
		{
			EntryAddString(sKey, fValue.ToString("R", CultureInfo.InvariantCulture));
		}

		public string EntryGetString(string sKey, string sDefault)
		{
			string sValue;
			return m_tEntries.TryGetValue(sKey, out sValue) ? sValue : sDefault;
		}

		public int EntryGetInt(string sKey, int iDefault)
		{
			int iValue;
			return int.TryParse(EntryGetString(sKey, ""), NumberStyles.Integer, CultureInfo.InvariantCulture, out iValue) ? iValue : iDefault;
		}

		public bool EntryGetBool(string sKey, bool bDefault)
		{
			string sValue = EntryGetString(sKey, "");
			if (sValue == "1") return true;
			if (sValue == "0") return false;
			return bDefault;
		}

		public float EntryGetFloat(string sKey, float fDefault)
		{
			float fValue;
			return float.TryParse(EntryGetString(sKey, ""), NumberStyles.Float, CultureInfo.InvariantCulture, out fValue) ? fValue : fDefault;
		}

		/// <summary>
		/// Adds the file's entries to the table; bDetectEncoding lets a byte order mark override
		/// the charset. Returns false when the file is missing or can't be read.
		/// </summary>
		public bool LoadFromFile(string sFileName, bool bDetectEncoding)
		{
			try
			{
				using (StreamReader tReader = new StreamReader(sFileName, GetEncoding(m_sCharset), bDetectEncoding))
				{
					string sLine;
					while ((sLine = tReader.ReadLine()) != null)
					{
						int iPos = sLine.IndexOf('=');
						if (iPos > 0)
							EntryAddString(sLine.Substring(0, iPos), sLine.Substring(iPos + 1));
					}
				}
			}
			catch (Exception) { return false; }
			return true;
		}

		/// <summary>
		/// Writes every entry in the order it was first added; bAppend adds them to the end of the
		/// file instead of replacing it.
		/// </summary>
		public bool SaveToFile(string sFileName, bool bAppend)
		{
			try
			{
				using (StreamWriter tWriter = new StreamWriter(sFileName, bAppend, GetEncoding(m_sCharset)))
				{
					foreach (string sKey in m_saKeys)
						tWriter.WriteLine(sKey + "=" + m_tEntries[sKey]);
				}
			}
			catch (Exception) { return false; }
			return true;
		}

		/// <summary>
		/// The encoding that the charset names; an empty name gives the system's default encoding.
		/// </summary>
		public static Encoding GetEncoding(string sCharset)
		{
			return sCharset == "" ? Encoding.Default : Encoding.GetEncoding(sCharset);
		}
	}
}
