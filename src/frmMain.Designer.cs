namespace EbenezerClientEditor
{
	partial class frmMain
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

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
			this.fileMenu = new System.Windows.Forms.MenuStrip();
			this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.loadToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.saveExecutableToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.reloadSettingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
			this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.lvwData = new System.Windows.Forms.ListView();
			this.chValue = new System.Windows.Forms.ColumnHeader();
			this.chDesc = new System.Windows.Forms.ColumnHeader();
			this.chType = new System.Windows.Forms.ColumnHeader();
			this.chLen = new System.Windows.Forms.ColumnHeader();
			this.chOffsets = new System.Windows.Forms.ColumnHeader();
			this.chModifier = new System.Windows.Forms.ColumnHeader();
			this.statusStrip = new System.Windows.Forms.StatusStrip();
			this.lblStatus = new System.Windows.Forms.ToolStripStatusLabel();
			this.chHex = new System.Windows.Forms.ColumnHeader();
			this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.morePatchesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.supportcheckVersionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.fileMenu.SuspendLayout();
			this.statusStrip.SuspendLayout();
			this.SuspendLayout();
			// 
			// fileMenu
			// 
			this.fileMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.helpToolStripMenuItem});
			this.fileMenu.Location = new System.Drawing.Point(0, 0);
			this.fileMenu.Name = "fileMenu";
			this.fileMenu.Size = new System.Drawing.Size(720, 24);
			this.fileMenu.TabIndex = 0;
			// 
			// fileToolStripMenuItem
			// 
			this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.loadToolStripMenuItem,
            this.saveExecutableToolStripMenuItem,
            this.toolStripSeparator1,
            this.reloadSettingsToolStripMenuItem,
            this.toolStripMenuItem1,
            this.exitToolStripMenuItem});
			this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
			this.fileToolStripMenuItem.Size = new System.Drawing.Size(37, 20);
			this.fileToolStripMenuItem.Text = "&File";
			// 
			// loadToolStripMenuItem
			// 
			this.loadToolStripMenuItem.Name = "loadToolStripMenuItem";
			this.loadToolStripMenuItem.Size = new System.Drawing.Size(159, 22);
			this.loadToolStripMenuItem.Text = "&Load executable";
			this.loadToolStripMenuItem.Click += new System.EventHandler(this.loadToolStripMenuItem_Click);
			// 
			// saveExecutableToolStripMenuItem
			// 
			this.saveExecutableToolStripMenuItem.Name = "saveExecutableToolStripMenuItem";
			this.saveExecutableToolStripMenuItem.Size = new System.Drawing.Size(159, 22);
			this.saveExecutableToolStripMenuItem.Text = "&Save executable";
			this.saveExecutableToolStripMenuItem.Click += new System.EventHandler(this.saveExecutableToolStripMenuItem_Click);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(156, 6);
			// 
			// reloadSettingsToolStripMenuItem
			// 
			this.reloadSettingsToolStripMenuItem.Name = "reloadSettingsToolStripMenuItem";
			this.reloadSettingsToolStripMenuItem.Size = new System.Drawing.Size(159, 22);
			this.reloadSettingsToolStripMenuItem.Text = "R&eload settings";
			this.reloadSettingsToolStripMenuItem.Click += new System.EventHandler(this.reloadSettingsToolStripMenuItem_Click);
			// 
			// toolStripMenuItem1
			// 
			this.toolStripMenuItem1.Name = "toolStripMenuItem1";
			this.toolStripMenuItem1.Size = new System.Drawing.Size(156, 6);
			// 
			// exitToolStripMenuItem
			// 
			this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
			this.exitToolStripMenuItem.Size = new System.Drawing.Size(159, 22);
			this.exitToolStripMenuItem.Text = "E&xit";
			this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
			// 
			// lvwData
			// 
			this.lvwData.AllowDrop = true;
			this.lvwData.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.chValue,
            this.chDesc,
            this.chType,
            this.chLen,
            this.chOffsets,
            this.chModifier,
            this.chHex});
			this.lvwData.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lvwData.FullRowSelect = true;
			this.lvwData.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.lvwData.LabelEdit = true;
			this.lvwData.Location = new System.Drawing.Point(0, 24);
			this.lvwData.Name = "lvwData";
			this.lvwData.Size = new System.Drawing.Size(720, 271);
			this.lvwData.TabIndex = 1;
			this.lvwData.UseCompatibleStateImageBehavior = false;
			this.lvwData.View = System.Windows.Forms.View.Details;
			this.lvwData.AfterLabelEdit += new System.Windows.Forms.LabelEditEventHandler(this.lvwData_AfterLabelEdit);
			this.lvwData.Click += new System.EventHandler(this.lvwData_Click);
			this.lvwData.DragDrop += new System.Windows.Forms.DragEventHandler(this.lvwData_DragDrop);
			this.lvwData.DragEnter += new System.Windows.Forms.DragEventHandler(this.lvwData_DragEnter);
			// 
			// chValue
			// 
			this.chValue.DisplayIndex = 4;
			this.chValue.Text = "Value";
			this.chValue.Width = 250;
			// 
			// chDesc
			// 
			this.chDesc.DisplayIndex = 0;
			this.chDesc.Text = "Name";
			this.chDesc.Width = 143;
			// 
			// chType
			// 
			this.chType.DisplayIndex = 1;
			this.chType.Text = "Datatype";
			this.chType.Width = 58;
			// 
			// chLen
			// 
			this.chLen.DisplayIndex = 2;
			this.chLen.Text = "Max length";
			this.chLen.Width = 25;
			// 
			// chOffsets
			// 
			this.chOffsets.DisplayIndex = 3;
			this.chOffsets.Text = "Offset(s)";
			this.chOffsets.Width = 220;
			// 
			// chModifier
			// 
			this.chModifier.Text = "";
			this.chModifier.Width = 0;
			// 
			// statusStrip
			// 
			this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.lblStatus});
			this.statusStrip.Location = new System.Drawing.Point(0, 295);
			this.statusStrip.Name = "statusStrip";
			this.statusStrip.Size = new System.Drawing.Size(720, 22);
			this.statusStrip.TabIndex = 2;
			// 
			// lblStatus
			// 
			this.lblStatus.Name = "lblStatus";
			this.lblStatus.Size = new System.Drawing.Size(0, 17);
			// 
			// chHex
			// 
			this.chHex.Text = "";
			this.chHex.Width = 0;
			// 
			// helpToolStripMenuItem
			// 
			this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.morePatchesToolStripMenuItem,
            this.supportcheckVersionToolStripMenuItem});
			this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
			this.helpToolStripMenuItem.Size = new System.Drawing.Size(44, 20);
			this.helpToolStripMenuItem.Text = "Help";
			// 
			// morePatchesToolStripMenuItem
			// 
			this.morePatchesToolStripMenuItem.Name = "morePatchesToolStripMenuItem";
			this.morePatchesToolStripMenuItem.Size = new System.Drawing.Size(193, 22);
			this.morePatchesToolStripMenuItem.Text = "More patches";
			this.morePatchesToolStripMenuItem.Click += new System.EventHandler(this.morePatchesToolStripMenuItem_Click);
			// 
			// supportcheckVersionToolStripMenuItem
			// 
			this.supportcheckVersionToolStripMenuItem.Name = "supportcheckVersionToolStripMenuItem";
			this.supportcheckVersionToolStripMenuItem.Size = new System.Drawing.Size(235, 22);
			this.supportcheckVersionToolStripMenuItem.Text = "Support (or check for updates)";
			this.supportcheckVersionToolStripMenuItem.Click += new System.EventHandler(this.supportcheckVersionToolStripMenuItem_Click);
			// 
			// frmMain
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(720, 317);
			this.Controls.Add(this.lvwData);
			this.Controls.Add(this.statusStrip);
			this.Controls.Add(this.fileMenu);
			this.MainMenuStrip = this.fileMenu;
			this.Name = "frmMain";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmMain_FormClosing);
			this.Load += new System.EventHandler(this.frmMain_Load);
			this.fileMenu.ResumeLayout(false);
			this.fileMenu.PerformLayout();
			this.statusStrip.ResumeLayout(false);
			this.statusStrip.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.MenuStrip fileMenu;
		private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem loadToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem saveExecutableToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
		private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
		private System.Windows.Forms.ListView lvwData;
		private System.Windows.Forms.ColumnHeader chDesc;
		private System.Windows.Forms.ColumnHeader chType;
		private System.Windows.Forms.ColumnHeader chLen;
		private System.Windows.Forms.ColumnHeader chValue;
		private System.Windows.Forms.ColumnHeader chOffsets;
		private System.Windows.Forms.ColumnHeader chModifier;
		private System.Windows.Forms.StatusStrip statusStrip;
		private System.Windows.Forms.ToolStripStatusLabel lblStatus;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolStripMenuItem reloadSettingsToolStripMenuItem;
		private System.Windows.Forms.ColumnHeader chHex;
		private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem morePatchesToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem supportcheckVersionToolStripMenuItem;
	}
}
