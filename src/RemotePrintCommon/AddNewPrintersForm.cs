/*
 * Shows the printers installed on this machine that are not yet in the stored list of offered
 * printers, and appends the ones the user selects to that list. On load it reads both lists
 * through RemotePrinters and binds the names not yet offered, sorted, to a multi-select list box.
 * The Add button reloads the stored list, adds each selected name still missing, saves once, and
 * records in AddedItems whether anything changed. Because that button carries an OK dialog result,
 * the form closes after the click, and the caller reads AddedItems to decide whether to refresh.
 */
using RemotePrintCommonInterface;
using RemotePrintWCFService;
using Sage.UI.Help;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace RemotePrintCommon
{
	public class AddNewPrintersForm : Form
	{
		/// <summary>
		/// Reset and set by the Add click; the calling dialog reads it through AddedItems after
		/// ShowDialog returns.
		/// </summary>
		private bool _addedAnItem;
		private Sage.UI.Help.HelpProvider helpProvider;
		private IContainer components;
		private Panel buttonPanel;
		private Button AddNewButton;
		private Panel panelSpacer2;
		private Button cancelButton;
		private Panel panelSpacer1;
		private Button helpButton;
		private ListBox printersListBox;
		private Panel additionalTextPanel;
		private Label additionalTextLabel;
		private Panel topLabelPanel;
		private Label topLabel;

		public bool AddedItems
		{
			get
			{
				return this._addedAnItem;
			}
			set
			{
				this._addedAnItem = value;
			}
		}

		public AddNewPrintersForm()
		{
			this.InitializeComponent();
			this.helpProvider = new Sage.UI.Help.HelpProvider();
			this.helpProvider.FormHelpFile = "core.chm";
			this.helpProvider.FormHelpTopicPage = "RemotePrint/AddNewPrintersForm.htm";
			this.additionalTextLabel.Text = string.Empty;
		}

		private void AddNewPrintersForm_Load(object sender, EventArgs e)
		{
			List<string> printerNames;


			// Example: machine printers C, A and B, with A already offered, leave B and C shown in
			// that order.
			RemotePrinters rp = new RemotePrinters();
			printerNames= rp.GetListOfInstalledPrintersFromMachine();
			RPInstalledPrinters installedPrinters = rp.RetrieveInstalledPrinters();
			List<string> names2Display = new List<string>();
			foreach (string name in printerNames)
			{
				if (!(installedPrinters.ContainsPrinterName(name)))
				{
					names2Display.Add(name);
				}
			}
			names2Display.Sort();
			this.printersListBox.DataSource = names2Display;
			this.helpProvider.Parent = this;
		}

		private void AddNewButton_Click(object sender, EventArgs e)
		{
			RemotePrinters rp = new RemotePrinters();
			// Reloads the stored list rather than trusting the one read at load, and checks each
			// name again, so no printer is stored twice.
			RPInstalledPrinters installedPrinters = rp.RetrieveInstalledPrinters();
			this.AddedItems = false;
			foreach(var item in this.printersListBox.SelectedItems)
			{
				string printerName = item.ToString();
				if (!(installedPrinters.ContainsPrinterName(printerName)))
				{
					RPInstalledPrinter p = new RPInstalledPrinter();
					p.PrinterName = printerName;
					installedPrinters.InstalledPrinters.Add(p);
					this.AddedItems = true;
				}
			}
			// Saves only when at least one name was appended, so clicking Add with no selection or
			// only known names writes nothing.
			if (this.AddedItems)
			{
				rp.PersistInstalledPrinters(installedPrinters);
			}
		}

		private void helpButton_Click(object sender, EventArgs e)
		{
			this.helpProvider.ShowFormHelp();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.buttonPanel = new System.Windows.Forms.Panel();
			this.AddNewButton = new System.Windows.Forms.Button();
			this.panelSpacer2 = new System.Windows.Forms.Panel();
			this.cancelButton = new System.Windows.Forms.Button();
			this.panelSpacer1 = new System.Windows.Forms.Panel();
			this.helpButton = new System.Windows.Forms.Button();
			this.printersListBox = new System.Windows.Forms.ListBox();
			this.additionalTextPanel = new System.Windows.Forms.Panel();
			this.additionalTextLabel = new System.Windows.Forms.Label();
			this.topLabelPanel = new System.Windows.Forms.Panel();
			this.topLabel = new System.Windows.Forms.Label();
			this.buttonPanel.SuspendLayout();
			this.additionalTextPanel.SuspendLayout();
			this.topLabelPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// buttonPanel
			// 
			this.buttonPanel.Controls.Add(this.AddNewButton);
			this.buttonPanel.Controls.Add(this.panelSpacer2);
			this.buttonPanel.Controls.Add(this.cancelButton);
			this.buttonPanel.Controls.Add(this.panelSpacer1);
			this.buttonPanel.Controls.Add(this.helpButton);
			this.buttonPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.buttonPanel.Location = new System.Drawing.Point(10, 378);
			this.buttonPanel.Name = "buttonPanel";
			this.buttonPanel.Size = new System.Drawing.Size(346, 23);
			this.buttonPanel.TabIndex = 3;
			// 
			// AddNewButton
			// 
			this.AddNewButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.AddNewButton.Dock = System.Windows.Forms.DockStyle.Right;
			this.AddNewButton.Location = new System.Drawing.Point(105, 0);
			this.AddNewButton.Name = "AddNewButton";
			this.AddNewButton.Size = new System.Drawing.Size(75, 23);
			this.AddNewButton.TabIndex = 0;
			this.AddNewButton.Text = "&Add";
			this.AddNewButton.UseVisualStyleBackColor = true;
			this.AddNewButton.Click += new System.EventHandler(this.AddNewButton_Click);
			// 
			// panelSpacer2
			// 
			this.panelSpacer2.Dock = System.Windows.Forms.DockStyle.Right;
			this.panelSpacer2.Location = new System.Drawing.Point(180, 0);
			this.panelSpacer2.Name = "panelSpacer2";
			this.panelSpacer2.Size = new System.Drawing.Size(8, 23);
			this.panelSpacer2.TabIndex = 3;
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Dock = System.Windows.Forms.DockStyle.Right;
			this.cancelButton.Location = new System.Drawing.Point(188, 0);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(75, 23);
			this.cancelButton.TabIndex = 1;
			this.cancelButton.Text = "&Cancel";
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// panelSpacer1
			// 
			this.panelSpacer1.Dock = System.Windows.Forms.DockStyle.Right;
			this.panelSpacer1.Location = new System.Drawing.Point(263, 0);
			this.panelSpacer1.Name = "panelSpacer1";
			this.panelSpacer1.Size = new System.Drawing.Size(8, 23);
			this.panelSpacer1.TabIndex = 1;
			// 
			// helpButton
			// 
			this.helpButton.Dock = System.Windows.Forms.DockStyle.Right;
			this.helpButton.Location = new System.Drawing.Point(271, 0);
			this.helpButton.Name = "helpButton";
			this.helpButton.Size = new System.Drawing.Size(75, 23);
			this.helpButton.TabIndex = 2;
			this.helpButton.Text = "&Help";
			this.helpButton.UseVisualStyleBackColor = true;
			this.helpButton.Click += new System.EventHandler(this.helpButton_Click);
			// 
			// printersListBox
			// 
			this.printersListBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.printersListBox.FormattingEnabled = true;
			this.printersListBox.Location = new System.Drawing.Point(10, 34);
			this.printersListBox.Name = "printersListBox";
			this.printersListBox.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			this.printersListBox.Size = new System.Drawing.Size(346, 276);
			this.printersListBox.TabIndex = 1;
			// 
			// additionalTextPanel
			// 
			this.additionalTextPanel.Controls.Add(this.additionalTextLabel);
			this.additionalTextPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.additionalTextPanel.Location = new System.Drawing.Point(10, 310);
			this.additionalTextPanel.Name = "additionalTextPanel";
			this.additionalTextPanel.Size = new System.Drawing.Size(346, 68);
			this.additionalTextPanel.TabIndex = 2;
			// 
			// additionalTextLabel
			// 
			this.additionalTextLabel.AutoSize = true;
			this.additionalTextLabel.Location = new System.Drawing.Point(4, 7);
			this.additionalTextLabel.Name = "additionalTextLabel";
			this.additionalTextLabel.Size = new System.Drawing.Size(168, 13);
			this.additionalTextLabel.TabIndex = 0;
			this.additionalTextLabel.Text = "Reserved space for additional text";
			// 
			// topLabelPanel
			// 
			this.topLabelPanel.Controls.Add(this.topLabel);
			this.topLabelPanel.Dock = System.Windows.Forms.DockStyle.Top;
			this.topLabelPanel.Location = new System.Drawing.Point(10, 10);
			this.topLabelPanel.Name = "topLabelPanel";
			this.topLabelPanel.Size = new System.Drawing.Size(346, 24);
			this.topLabelPanel.TabIndex = 0;
			// 
			// topLabel
			// 
			this.topLabel.AutoSize = true;
			this.topLabel.Dock = System.Windows.Forms.DockStyle.Top;
			this.topLabel.Location = new System.Drawing.Point(0, 0);
			this.topLabel.Name = "topLabel";
			this.topLabel.Size = new System.Drawing.Size(127, 13);
			this.topLabel.TabIndex = 0;
			this.topLabel.Text = "Installed network printers:";
			// 
			// AddNewPrintersForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(366, 411);
			this.Controls.Add(this.printersListBox);
			this.Controls.Add(this.additionalTextPanel);
			this.Controls.Add(this.topLabelPanel);
			this.Controls.Add(this.buttonPanel);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AddNewPrintersForm";
			this.Padding = new System.Windows.Forms.Padding(10);
			this.ShowIcon = false;
			this.Text = "Add New Printers";
			this.Load += new System.EventHandler(this.AddNewPrintersForm_Load);
			this.buttonPanel.ResumeLayout(false);
			this.additionalTextPanel.ResumeLayout(false);
			this.additionalTextPanel.PerformLayout();
			this.topLabelPanel.ResumeLayout(false);
			this.topLabelPanel.PerformLayout();
			this.ResumeLayout(false);

		}

		#endregion
	}
}
