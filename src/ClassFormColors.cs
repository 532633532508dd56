using System;
using System.Drawing;
using System.Windows.Forms;

namespace DllAnalyzer
{
	/// <summary>
	/// The colours of the program's forms, kept with the other settings. A new instance holds the
	/// colours that the forms have already.
	/// </summary>
	public class ClassFormColors
	{
		public Color m_tBackColor = SystemColors.Control;
		public Color m_tForeColor = SystemColors.ControlText;

		public ClassFormColors() { }

		public void SaveToClassInit(ref ClassInit tInit)
		{
			tInit.EntryAddInt("FormBackColor", m_tBackColor.ToArgb());
			tInit.EntryAddInt("FormForeColor", m_tForeColor.ToArgb());
		}

		/// <summary>
		/// A missing key takes the value of tDefault.
		/// </summary>
		public void LoadFromClassInit(ClassInit tInit, ClassFormColors tDefault)
		{
			m_tBackColor = Color.FromArgb(tInit.EntryGetInt("FormBackColor", tDefault.m_tBackColor.ToArgb()));
			m_tForeColor = Color.FromArgb(tInit.EntryGetInt("FormForeColor", tDefault.m_tForeColor.ToArgb()));
		}

		public void AssignColorsToForm(Form tForm)
		{
			tForm.BackColor = m_tBackColor;
			tForm.ForeColor = m_tForeColor;
		}
	}
}
