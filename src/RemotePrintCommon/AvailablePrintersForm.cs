/*
 * Lists the printers offered for remote printing to this machine and lets the user remove entries
 * or add new ones. Every action goes back to RemotePrinters for the stored list instead of using
 * what is on screen. Removal edits and saves that list, while adding opens AddNewPrintersForm,
 * which saves on its own. Both paths then rebuild the list box from the stored data. The Close
 * button only returns OK and changes nothing.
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
	public class AvailablePrintersForm : Form
	{
		private Sage.UI.Help.HelpProvider helpProvider;
		private IContainer components;
		private Panel buttonPanel;
		private Button removeButton;
		private Button AddNewButton;
		private Button closeButton;
		private Button helpButton;
		private Panel topLabelPanel;
		private Label topLabel;
		private Panel additionalTextPanel;
		private ListBox printersListBox;
		private Label additionalTextLabel;
		private Panel panelSpacer3;
		private Panel panelSpacer2;
		private Panel panelSpacer1;
		private List<string> _installedPrinters = new List<string>();
		/// <summary>
		/// Backing list bound to the list box; it is cleared and refilled in place each time the
		/// stored printers are reloaded.
		/// </summary>
		private List<string> _availablePrinters = new List<string>();


		public AvailablePrintersForm()
		{
			this.InitializeComponent();
			this.helpProvider = new Sage.UI.Help.HelpProvider();
			this.helpProvider.FormHelpFile = "core.chm";
			this.helpProvider.FormHelpTopicPage = "RemotePrint/AvailablePrintersForm.htm";
			this.additionalTextLabel.Text = string.Empty;
		}
		private void AvailablePrintersForm_Load(object sender, EventArgs e)
		{
			RemotePrinters rpPersistance = new RemotePrinters();
			RPInstalledPrinters printers = rpPersistance.RetrieveInstalledPrinters();
			this.UpdatePrintersListBoxDataSource(printers);
			this.helpProvider.Parent = this;
		}

		private void UpdatePrintersListBoxDataSource(RPInstalledPrinters printers)
		{
			_availablePrinters.Clear();
			foreach (RPInstalledPrinter printer in printers.InstalledPrinters)
			{
				this._availablePrinters.Add(printer.PrinterName);
			}
			this._availablePrinters.Sort(); // alpha sort
			// The binding is cleared first because the same list instance is reassigned; setting
			// an unchanged DataSource would not make the list box show the refilled contents.
			this.printersListBox.DataSource = null;
			this.printersListBox.DataSource = _availablePrinters;
		}

		private void removeButton_Click(object sender, EventArgs e)
		{
			RemotePrinters rpPersistance = new RemotePrinters();
			RPInstalledPrinters printers = rpPersistance.RetrieveInstalledPrinters();
			foreach (var item in this.printersListBox.SelectedItems)
			{
				string pName = item.ToString();
				// Only the first stored entry whose name matches the selection, ignoring case, is
				// removed; the break leaves the inner loop right after Remove, so the changed
				// collection is not enumerated further.
				foreach (RPInstalledPrinter printer in printers.InstalledPrinters)
				{
					if (pName.Equals(printer.PrinterName, StringComparison.CurrentCultureIgnoreCase))
					{ 
						printers.InstalledPrinters.Remove(printer);
						break;
					}
				}
			}
			// The list is saved and the box rebuilt even when nothing was selected.
			rpPersistance.PersistInstalledPrinters(printers);
			this.UpdatePrintersListBoxDataSource(printers);
		}

		private void AddNewButton_Click(object sender, EventArgs e)
		{
			AddNewPrintersForm addForm = new AddNewPrintersForm();
			DialogResult ret = addForm.ShowDialog();
			// Reloads only when the dialog returned OK and reported an addition; Cancel, or an Add
			// with nothing new, leaves the list as shown.
			if ((DialogResult.OK == ret) && (addForm.AddedItems))
			{
				RemotePrinters rpPersistance = new RemotePrinters();
				RPInstalledPrinters printers = rpPersistance.RetrieveInstalledPrinters();
				this.UpdatePrintersListBoxDataSource(printers);
			}
			addForm.Dispose();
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
			this.removeButton = new System.Windows.Forms.Button();
			this.panelSpacer3 = new System.Windows.Forms.Panel();
			this.AddNewButton = new System.Windows.Forms.Button();
			this.panelSpacer2 = new System.Windows.Forms.Panel();
			this.closeButton = new System.Windows.Forms.Button();
			this.panelSpacer1 = new System.Windows.Forms.Panel();
			this.helpButton = new System.Windows.Forms.Button();
			this.topLabelPanel = new System.Windows.Forms.Panel();
			this.topLabel = new System.Windows.Forms.Label();
			this.additionalTextPanel = new System.Windows.Forms.Panel();
			this.additionalTextLabel = new System.Windows.Forms.Label();
			this.printersListBox = new System.Windows.Forms.ListBox();
			this.buttonPanel.SuspendLayout();
			this.topLabelPanel.SuspendLayout();
			this.additionalTextPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// buttonPanel
			// 
			this.buttonPanel.Controls.Add(this.removeButton);
			this.buttonPanel.Controls.Add(this.panelSpacer3);
			this.buttonPanel.Controls.Add(this.AddNewButton);
			this.buttonPanel.Controls.Add(this.panelSpacer2);
			this.buttonPanel.Controls.Add(this.closeButton);
			this.buttonPanel.Controls.Add(this.panelSpacer1);
			this.buttonPanel.Controls.Add(this.helpButton);
			this.buttonPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.buttonPanel.Location = new System.Drawing.Point(10, 348);
			this.buttonPanel.Name = "buttonPanel";
			this.buttonPanel.Size = new System.Drawing.Size(369, 23);
			this.buttonPanel.TabIndex = 3;
			// 
			// removeButton
			// 
			this.removeButton.Dock = System.Windows.Forms.DockStyle.Right;
			this.removeButton.Location = new System.Drawing.Point(45, 0);
			this.removeButton.Name = "removeButton";
			this.removeButton.Size = new System.Drawing.Size(75, 23);
			this.removeButton.TabIndex = 0;
			this.removeButton.Text = "&Remove";
			this.removeButton.UseVisualStyleBackColor = true;
			this.removeButton.Click += new System.EventHandler(this.removeButton_Click);
			// 
			// panelSpacer3
			// 
			this.panelSpacer3.Dock = System.Windows.Forms.DockStyle.Right;
			this.panelSpacer3.Location = new System.Drawing.Point(120, 0);
			this.panelSpacer3.Name = "panelSpacer3";
			this.panelSpacer3.Size = new System.Drawing.Size(8, 23);
			this.panelSpacer3.TabIndex = 5;
			// 
			// AddNewButton
			// 
			this.AddNewButton.Dock = System.Windows.Forms.DockStyle.Right;
			this.AddNewButton.Location = new System.Drawing.Point(128, 0);
			this.AddNewButton.Name = "AddNewButton";
			this.AddNewButton.Size = new System.Drawing.Size(75, 23);
			this.AddNewButton.TabIndex = 1;
			this.AddNewButton.Text = "&Add New";
			this.AddNewButton.UseVisualStyleBackColor = true;
			this.AddNewButton.Click += new System.EventHandler(this.AddNewButton_Click);
			// 
			// panelSpacer2
			// 
			this.panelSpacer2.Dock = System.Windows.Forms.DockStyle.Right;
			this.panelSpacer2.Location = new System.Drawing.Point(203, 0);
			this.panelSpacer2.Name = "panelSpacer2";
			this.panelSpacer2.Size = new System.Drawing.Size(8, 23);
			this.panelSpacer2.TabIndex = 3;
			// 
			// closeButton
			// 
			this.closeButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.closeButton.Dock = System.Windows.Forms.DockStyle.Right;
			this.closeButton.Location = new System.Drawing.Point(211, 0);
			this.closeButton.Name = "closeButton";
			this.closeButton.Size = new System.Drawing.Size(75, 23);
			this.closeButton.TabIndex = 2;
			this.closeButton.Text = "&Close";
			this.closeButton.UseVisualStyleBackColor = true;
			// 
			// panelSpacer1
			// 
			this.panelSpacer1.Dock = System.Windows.Forms.DockStyle.Right;
			this.panelSpacer1.Location = new System.Drawing.Point(286, 0);
			this.panelSpacer1.Name = "panelSpacer1";
			this.panelSpacer1.Size = new System.Drawing.Size(8, 23);
			this.panelSpacer1.TabIndex = 1;
			// 
			// helpButton
			// 
			this.helpButton.Dock = System.Windows.Forms.DockStyle.Right;
			this.helpButton.Location = new System.Drawing.Point(294, 0);
			this.helpButton.Name = "helpButton";
			this.helpButton.Size = new System.Drawing.Size(75, 23);
			this.helpButton.TabIndex = 3;
			this.helpButton.Text = "&Help";
			this.helpButton.UseVisualStyleBackColor = true;
			this.helpButton.Click += new System.EventHandler(this.helpButton_Click);
			// 
			// topLabelPanel
			// 
			this.topLabelPanel.Controls.Add(this.topLabel);
			this.topLabelPanel.Dock = System.Windows.Forms.DockStyle.Top;
			this.topLabelPanel.Location = new System.Drawing.Point(10, 10);
			this.topLabelPanel.Name = "topLabelPanel";
			this.topLabelPanel.Size = new System.Drawing.Size(369, 24);
			this.topLabelPanel.TabIndex = 0;
			// 
			// topLabel
			// 
			this.topLabel.AutoSize = true;
			this.topLabel.Dock = System.Windows.Forms.DockStyle.Top;
			this.topLabel.Location = new System.Drawing.Point(0, 0);
			this.topLabel.Name = "topLabel";
			this.topLabel.Size = new System.Drawing.Size(237, 13);
			this.topLabel.TabIndex = 0;
			this.topLabel.Text = "Available printers for remote print to this machine:";
			// 
			// additionalTextPanel
			// 
			this.additionalTextPanel.Controls.Add(this.additionalTextLabel);
			this.additionalTextPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.additionalTextPanel.Location = new System.Drawing.Point(10, 280);
			this.additionalTextPanel.Name = "additionalTextPanel";
			this.additionalTextPanel.Size = new System.Drawing.Size(369, 68);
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
			// printersListBox
			// 
			this.printersListBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.printersListBox.FormattingEnabled = true;
			this.printersListBox.Location = new System.Drawing.Point(10, 34);
			this.printersListBox.Name = "printersListBox";
			this.printersListBox.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			this.printersListBox.Size = new System.Drawing.Size(369, 246);
			this.printersListBox.TabIndex = 1;
			// 
			// AvailablePrintersForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(389, 381);
			this.Controls.Add(this.printersListBox);
			this.Controls.Add(this.additionalTextPanel);
			this.Controls.Add(this.topLabelPanel);
			this.Controls.Add(this.buttonPanel);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AvailablePrintersForm";
			this.Padding = new System.Windows.Forms.Padding(10);
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.Text = "Remote Print Available Printers";
			this.Load += new System.EventHandler(this.AvailablePrintersForm_Load);
			this.buttonPanel.ResumeLayout(false);
			this.topLabelPanel.ResumeLayout(false);
			this.topLabelPanel.PerformLayout();
			this.additionalTextPanel.ResumeLayout(false);
			this.additionalTextPanel.PerformLayout();
			this.ResumeLayout(false);

		}

		#endregion
	}
}
