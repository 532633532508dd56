/*
 * Provides two dialogs: a find/replace dialog that searches and edits the text of a TextBox
 * supplied by the caller, and a help dialog that shows one long help text. Both constructors build
 * their designer controls, apply form colors from the options object, set the font passed in, and
 * then fill every caption through the language object's EntryGetString, paired with an English
 * default. The find/replace dialog does nothing until SetTextBoxCtrl hands it a target. That call
 * also snapshots the text so Cancel can restore it. Successful actions push the used strings to
 * the top of their combo boxes as a short history.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using Microsoft.Win32;

namespace DllAnalyzer
{
	// Find replace dialog
	public class FrmFindReplace : System.Windows.Forms.Form
	{
		private ClassInit m_tLanguage;
		private ClassOptions m_tOptions;
		private TextBox m_tTextCtrl;
		/// <summary>
		/// Text of the target control at the time SetTextBoxCtrl was called. BtnCancel_Click writes
		/// it back, which undoes every Replace or Replace all made since then.
		/// </summary>
		private String m_sTextBefore;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button BtnCancel;
		private System.Windows.Forms.Panel PnlBackground;
		private System.Windows.Forms.Button BtnReplaceAll;
		private System.Windows.Forms.Button BtnReplace;
		private System.Windows.Forms.Button BtnFindNext;
		private System.Windows.Forms.Button BtnFind;
		private System.Windows.Forms.CheckBox ChkFindCaseSensitive;
		private System.Windows.Forms.ComboBox CbbReplace;
		private System.Windows.Forms.Label LblReplace;
		private System.Windows.Forms.Label LblFind;
		private System.Windows.Forms.ComboBox CbbFind;

		public FrmFindReplace (Font tFont, ClassInit tLanguage, ClassOptions tOptions)
		{
			InitializeComponent ();

			m_tLanguage = tLanguage;
			m_tOptions = tOptions;
			m_tOptions.m_tFormColors.AssignColorsToForm(this);

			this.Font = tFont;

			// Stays null until SetTextBoxCtrl is called. Every button handler returns early on
			// null, so the dialog is inert until a target is set.
			m_tTextCtrl = null;
			SetLanguage ();
		}

		/// <summary>
		/// Reads tTextCtrl.Text at once, so the argument must not be null. Calling it again moves
		/// the Cancel restore point to the current text.
		/// </summary>
		public void SetTextBoxCtrl(TextBox tTextCtrl)
		{
			m_tTextCtrl = tTextCtrl;
			m_sTextBefore = tTextCtrl.Text;
		}

		public void SetFindText(String sFindText)
		{
			CbbFind.Text = sFindText;
		}
		
		private void BtnFind_Click(object sender, System.EventArgs e)
		{
			// Always searches from position 0, so repeated clicks reselect the first match. With
			// case sensitivity off, both strings are uppercased first: for text "abcABC" and find
			// "abc", "ABCABC".IndexOf("ABC", 0) gives 0, and characters 0 to 3 are selected.
			int iIndex = -1;

			if ((m_tTextCtrl == null) || (m_tTextCtrl.Text == "") || (CbbFind.Text == ""))
			{
				return;
			}

			String sText = m_tTextCtrl.Text;
			String sFind = CbbFind.Text;

			if (ChkFindCaseSensitive.Checked == false)
			{
				sText = sText.ToUpper();
				sFind = sFind.ToUpper();
			}
			iIndex = sText.IndexOf(sFind, 0);
			if (iIndex != -1)
			{
				m_tTextCtrl.SelectionStart = iIndex;
				m_tTextCtrl.SelectionLength = sFind.Length;
				m_tTextCtrl.ScrollToCaret();
			}

			// Runs even when nothing was found, so a search string with no match still enters the
			// history.
			UpdateFindCombobox();
		}

		private void BtnFindNext_Click(object sender, System.EventArgs e)
		{
			int iIndex = -1;
			int iStart = 0;

			if ((m_tTextCtrl == null) || (m_tTextCtrl.Text == "") || (CbbFind.Text == ""))
			{
				return;
			}

			String sText = m_tTextCtrl.Text;
			String sFind = CbbFind.Text;

			// Starts one character after the current selection start so the current match is
			// skipped. For example, with selection start 4 in a 10-character text, the search
			// begins at 5. With selection start 9, 10 < 10 fails, iStart stays 0 and the search
			// wraps to the beginning.
			if ((m_tTextCtrl.SelectionStart >= 0) && (m_tTextCtrl.SelectionStart + 1 < sText.Length))
			{
				iStart = m_tTextCtrl.SelectionStart + 1;
			}

			if (ChkFindCaseSensitive.Checked == false)
			{
				sText = sText.ToUpper();
				sFind = sFind.ToUpper();
			}

			// If nothing matches after iStart, the selection is left as it was and no wrap
			// happens.
			iIndex = sText.IndexOf(sFind, iStart);
			if (iIndex != -1)
			{
				m_tTextCtrl.SelectionStart = iIndex;
				m_tTextCtrl.SelectionLength = sFind.Length;
				m_tTextCtrl.ScrollToCaret();
			}

			UpdateFindCombobox();
		}

		private void BtnReplace_Click(object sender, System.EventArgs e)
		{
			if ((m_tTextCtrl == null) || (m_tTextCtrl.Text == "") || (CbbFind.Text == ""))
			{
				return;
			}

			// Replaces whatever is currently selected, without comparing it to the find text. An
			// empty selection inserts the replacement at the caret. For example, "hello world"
			// with selection 6, length 5 and replacement "there" becomes "hello there", with 6 to
			// 11 selected.
			int iSelStart = m_tTextCtrl.SelectionStart;
			int iSelLength = m_tTextCtrl.SelectionLength;

			String sText = m_tTextCtrl.Text;
			String sReplace = CbbReplace.Text;

			if ((iSelStart >= 0) && (iSelLength >= 0))
			{
				sText = sText.Remove(iSelStart, iSelLength);
				sText = sText.Insert(iSelStart, sReplace);

				// Assigning Text resets the caret, so the selection is set again afterwards to
				// cover the inserted text.
				m_tTextCtrl.Text = sText;
				m_tTextCtrl.SelectionStart = iSelStart;
				m_tTextCtrl.SelectionLength = CbbReplace.Text.Length;
				m_tTextCtrl.ScrollToCaret();

				UpdateReplaceCombobox();
			}
		}

		private void BtnReplaceAll_Click(object sender, System.EventArgs e)
		{
			if ((m_tTextCtrl == null) || (m_tTextCtrl.Text == "") || (CbbFind.Text == ""))
			{
				return;
			}

			String sText = m_tTextCtrl.Text;

			// The case-sensitive path uses String.Replace, which matches literally and exactly.
			if (ChkFindCaseSensitive.Checked == true)
			{
				sText = sText.Replace(CbbFind.Text, CbbReplace.Text);
			}
			else
			{
				// Regex.Escape makes the find text literal. Doubling "$" keeps the replacement
				// from being read as a substitution, so "$1" is inserted as the characters "$1".
				sText = Regex.Replace(sText, Regex.Escape(CbbFind.Text), CbbReplace.Text.Replace("$", "$$"), RegexOptions.IgnoreCase);
			}

			// Only when something changed is the text written back, the caret moved to the end and
			// the replace history updated.
			if (sText != m_tTextCtrl.Text)
			{
				m_tTextCtrl.Text = sText;
				m_tTextCtrl.SelectionStart = m_tTextCtrl.Text.Length;
				m_tTextCtrl.SelectionLength = 0;
				m_tTextCtrl.ScrollToCaret();

				UpdateReplaceCombobox();
			}
		}

		private void BtnCancel_Click(object sender, System.EventArgs e)
		{
			if (m_tTextCtrl != null)
			{
				// BtnCancel is also the form's CancelButton, so Escape takes this path too and
				// discards all edits made since SetTextBoxCtrl.
				m_tTextCtrl.Text = m_sTextBefore;
			}
			this.Close();
		}

		/// <summary>
		/// Moves the current find text to the top of the list, first removing an exact,
		/// case-sensitive duplicate, so each entry appears once. Empty text is never stored.
		/// </summary>
		private void UpdateFindCombobox()
		{
			String sCheck = CbbFind.Text;

			if (sCheck == "")
			{
				return;
			}

			for (int iIndex = 0; iIndex < CbbFind.Items.Count; iIndex++)
			{
				if (CbbFind.Items[iIndex].ToString() == sCheck)
				{
					CbbFind.Items.RemoveAt(iIndex);
					break;
				}
			}

			CbbFind.Items.Insert(0, sCheck);
			// Written back after the insert so the edit box keeps showing the string just used.
			CbbFind.Text = sCheck;
		}

		/// <summary>
		/// Same history rule as UpdateFindCombobox, applied to the replacement list. An empty
		/// replacement is therefore never kept.
		/// </summary>
		private void UpdateReplaceCombobox()
		{
			String sCheck = CbbReplace.Text;

			if (sCheck == "")
			{
				return;
			}

			for (int iIndex = 0; iIndex < CbbReplace.Items.Count; iIndex++)
			{
				if (CbbReplace.Items[iIndex].ToString() == sCheck)
				{
					CbbReplace.Items.RemoveAt(iIndex);
					break;
				}
			}

			CbbReplace.Items.Insert(0, sCheck);
			CbbReplace.Text = sCheck;
		}

		public void SetLanguage()
		{
			// Keys follow the pattern "FrmFindReplace.<control name>". Each call also carries the
			// English text used as its default.
			Text = m_tLanguage.EntryGetString("FrmFindReplace.Caption", "Find / replace");
			LblFind.Text = m_tLanguage.EntryGetString("FrmFindReplace.LblFind", "Search for");
			ChkFindCaseSensitive.Text = m_tLanguage.EntryGetString("FrmFindReplace.ChkFindCaseSensitive", "Case sensitive");
			BtnFind.Text = m_tLanguage.EntryGetString("FrmFindReplace.BtnFind", "Find");
			BtnFindNext.Text = m_tLanguage.EntryGetString("FrmFindReplace.BtnFindNext", "Find next");
			LblReplace.Text = m_tLanguage.EntryGetString("FrmFindReplace.LblReplace", "Replace with");
			BtnReplace.Text = m_tLanguage.EntryGetString("FrmFindReplace.BtnReplace", "Replace");
			BtnReplaceAll.Text = m_tLanguage.EntryGetString("FrmFindReplace.BtnReplaceAll", "Replace all");
			BtnCancel.Text = m_tLanguage.EntryGetString("FrmFindReplace.BtnCancel", "Cancel");
		}

		/// <summary>
		/// Verwendete Ressourcen bereinigen.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Vom Windows Form-Designer generierter Code
		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung. 
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
			this.BtnCancel = new System.Windows.Forms.Button();
			this.PnlBackground = new System.Windows.Forms.Panel();
			this.ChkFindCaseSensitive = new System.Windows.Forms.CheckBox();
			this.CbbReplace = new System.Windows.Forms.ComboBox();
			this.LblReplace = new System.Windows.Forms.Label();
			this.LblFind = new System.Windows.Forms.Label();
			this.CbbFind = new System.Windows.Forms.ComboBox();
			this.BtnReplaceAll = new System.Windows.Forms.Button();
			this.BtnReplace = new System.Windows.Forms.Button();
			this.BtnFindNext = new System.Windows.Forms.Button();
			this.BtnFind = new System.Windows.Forms.Button();
			this.PnlBackground.SuspendLayout();
			this.SuspendLayout();
			// 
			// BtnCancel
			// 
			this.BtnCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.BtnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.BtnCancel.Location = new System.Drawing.Point(202, 138);
			this.BtnCancel.Name = "BtnCancel";
			this.BtnCancel.Size = new System.Drawing.Size(110, 26);
			this.BtnCancel.TabIndex = 9;
			this.BtnCancel.Text = "Cancel";
			this.BtnCancel.UseVisualStyleBackColor = true;
			this.BtnCancel.Click += new System.EventHandler(this.BtnCancel_Click);
			// 
			// PnlBackground
			// 
			this.PnlBackground.BackColor = System.Drawing.SystemColors.Window;
			this.PnlBackground.Controls.Add(this.BtnReplaceAll);
			this.PnlBackground.Controls.Add(this.BtnReplace);
			this.PnlBackground.Controls.Add(this.BtnFindNext);
			this.PnlBackground.Controls.Add(this.BtnFind);
			this.PnlBackground.Controls.Add(this.ChkFindCaseSensitive);
			this.PnlBackground.Controls.Add(this.CbbReplace);
			this.PnlBackground.Controls.Add(this.LblReplace);
			this.PnlBackground.Controls.Add(this.LblFind);
			this.PnlBackground.Controls.Add(this.CbbFind);
			this.PnlBackground.Dock = System.Windows.Forms.DockStyle.Top;
			this.PnlBackground.Location = new System.Drawing.Point(0, 0);
			this.PnlBackground.Name = "PnlBackground";
			this.PnlBackground.Size = new System.Drawing.Size(514, 130);
			this.PnlBackground.TabIndex = 10;
			// 
			// BtnReplaceAll
			// 
			this.BtnReplaceAll.Location = new System.Drawing.Point(368, 96);
			this.BtnReplaceAll.Name = "BtnReplaceAll";
			this.BtnReplaceAll.Size = new System.Drawing.Size(134, 26);
			this.BtnReplaceAll.TabIndex = 17;
			this.BtnReplaceAll.Text = "Replace all";
			this.BtnReplaceAll.UseVisualStyleBackColor = true;
			this.BtnReplaceAll.Click += new System.EventHandler(this.BtnReplaceAll_Click);
			// 
			// BtnReplace
			// 
			this.BtnReplace.Location = new System.Drawing.Point(368, 67);
			this.BtnReplace.Name = "BtnReplace";
			this.BtnReplace.Size = new System.Drawing.Size(134, 26);
			this.BtnReplace.TabIndex = 16;
			this.BtnReplace.Text = "Replace";
			this.BtnReplace.UseVisualStyleBackColor = true;
			this.BtnReplace.Click += new System.EventHandler(this.BtnReplace_Click);
			// 
			// BtnFindNext
			// 
			this.BtnFindNext.Location = new System.Drawing.Point(368, 38);
			this.BtnFindNext.Name = "BtnFindNext";
			this.BtnFindNext.Size = new System.Drawing.Size(134, 26);
			this.BtnFindNext.TabIndex = 15;
			this.BtnFindNext.Text = "Find next";
			this.BtnFindNext.UseVisualStyleBackColor = true;
			this.BtnFindNext.Click += new System.EventHandler(this.BtnFindNext_Click);
			// 
			// BtnFind
			// 
			this.BtnFind.Location = new System.Drawing.Point(368, 9);
			this.BtnFind.Name = "BtnFind";
			this.BtnFind.Size = new System.Drawing.Size(134, 26);
			this.BtnFind.TabIndex = 14;
			this.BtnFind.Text = "Find";
			this.BtnFind.UseVisualStyleBackColor = true;
			this.BtnFind.Click += new System.EventHandler(this.BtnFind_Click);
			// 
			// ChkFindCaseSensitive
			// 
			this.ChkFindCaseSensitive.AutoSize = true;
			this.ChkFindCaseSensitive.Location = new System.Drawing.Point(15, 41);
			this.ChkFindCaseSensitive.Name = "ChkFindCaseSensitive";
			this.ChkFindCaseSensitive.Size = new System.Drawing.Size(104, 19);
			this.ChkFindCaseSensitive.TabIndex = 13;
			this.ChkFindCaseSensitive.Text = "Case sensitive";
			this.ChkFindCaseSensitive.UseVisualStyleBackColor = true;
			// 
			// CbbReplace
			// 
			this.CbbReplace.FormattingEnabled = true;
			this.CbbReplace.Location = new System.Drawing.Point(136, 69);
			this.CbbReplace.Name = "CbbReplace";
			this.CbbReplace.Size = new System.Drawing.Size(215, 23);
			this.CbbReplace.TabIndex = 12;
			// 
			// LblReplace
			// 
			this.LblReplace.AutoSize = true;
			this.LblReplace.Location = new System.Drawing.Point(12, 72);
			this.LblReplace.Name = "LblReplace";
			this.LblReplace.Size = new System.Drawing.Size(78, 15);
			this.LblReplace.TabIndex = 11;
			this.LblReplace.Text = "Replace with";
			// 
			// LblFind
			// 
			this.LblFind.AutoSize = true;
			this.LblFind.Location = new System.Drawing.Point(12, 13);
			this.LblFind.Name = "LblFind";
			this.LblFind.Size = new System.Drawing.Size(63, 15);
			this.LblFind.TabIndex = 10;
			this.LblFind.Text = "Search for";
			// 
			// CbbFind
			// 
			this.CbbFind.FormattingEnabled = true;
			this.CbbFind.Location = new System.Drawing.Point(136, 10);
			this.CbbFind.Name = "CbbFind";
			this.CbbFind.Size = new System.Drawing.Size(215, 23);
			this.CbbFind.TabIndex = 9;
			// 
			// FrmFindReplace
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.BtnCancel;
			this.ClientSize = new System.Drawing.Size(514, 170);
			this.Controls.Add(this.PnlBackground);
			this.Controls.Add(this.BtnCancel);
			this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FrmFindReplace";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Find replace";
			this.PnlBackground.ResumeLayout(false);
			this.PnlBackground.PerformLayout();
			this.ResumeLayout(false);
		}
		#endregion
	}

	// Help dialog
	public class FrmHelp : System.Windows.Forms.Form
	{
		private ClassInit m_tLanguage;
		private ClassOptions m_tOptions;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button BtnOK;
		private System.Windows.Forms.RichTextBox MemHelp;

		public FrmHelp (Font tFont, ClassInit tLanguage, ClassOptions tOptions)
		{
			InitializeComponent ();

			m_tLanguage = tLanguage;
			m_tOptions = tOptions;
			m_tOptions.m_tFormColors.AssignColorsToForm(this);

			this.Font = tFont;

			// The list height is recomputed through CalcDPIValue from the designer value 346
			// instead of keeping the designer size.
			MemHelp.Height = m_tOptions.CalcDPIValue(346);

			SetLanguage ();
		}

		private void SetLanguage()
		{
			Text = m_tLanguage.EntryGetString("FrmHelp.Caption", "Help");
			// The entire help text, including the command-line syntax and function type numbers,
			// is a single language entry with line breaks embedded as "\r\n".
			MemHelp.Text = m_tLanguage.EntryGetString("FrmHelp.MemHelp", "Alternate DLL Analyzer\r\n\r\nIntroduction\r\nThis program allows you to extract the functions names of DLL files and offers\r\nyou the possibility to store them as text files.\r\n\r\nMenu commands\r\nFile\r\n->Open DLL - Opens a DLL file.\r\n->Save result as... -Saves the function names as text file.\r\n->List DLL functions - Lists the function names of the selected DLL.\r\n->Recent - Shows a list of the recently opened files.This list can\r\n   be cleared / deactivated inside its sub - menu.\r\n->Quit - Closes the program\r\n\r\nEdit\r\n->Add file info - Adds some general file info(size, date...).\r\n->Add numbers - Adds a numbering in front of the function names.\r\n->Add image header - Adds data of the image header\r\n->Add version info - Adds data of the version info\r\n->Add checksum - Adds a checksum(MD5)\r\n\r\nYou can also run the program on command line using the following parameters:\r\n\r\nDllAnalyzer.exe DllFilename FunctionType TextOutputFile\r\n\r\n(Function type 0 = EXPORT(default value), 1 = IMPORT, 2 = EXCEPTION,\r\n3 = SECURITY, 4 = DEBUG)");
			BtnOK.Text = m_tLanguage.EntryGetString("FrmHelp.BtnOK", "OK");
		}

		/// <summary>
		/// Verwendete Ressourcen bereinigen.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Vom Windows Form-Designer generierter Code
		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung. 
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
            this.BtnOK = new System.Windows.Forms.Button();
            this.MemHelp = new System.Windows.Forms.RichTextBox();
            this.SuspendLayout();
            // 
            // BtnOK
            // 
            this.BtnOK.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.BtnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.BtnOK.Location = new System.Drawing.Point(256, 351);
            this.BtnOK.Name = "BtnOK";
            this.BtnOK.Size = new System.Drawing.Size(110, 26);
            this.BtnOK.TabIndex = 0;
            this.BtnOK.Text = "OK";
            this.BtnOK.UseVisualStyleBackColor = true;
            // 
            // MemHelp
            // 
            this.MemHelp.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.MemHelp.Location = new System.Drawing.Point(0, 0);
            this.MemHelp.Name = "MemHelp";
            this.MemHelp.Size = new System.Drawing.Size(622, 346);
            this.MemHelp.TabIndex = 1;
            this.MemHelp.Text = "";
            // 
            // FrmHelp
            // 
            this.AcceptButton = this.BtnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(622, 382);
            this.Controls.Add(this.MemHelp);
            this.Controls.Add(this.BtnOK);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmHelp";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Help";
            this.ResumeLayout(false);

		}
		#endregion
	}
}
