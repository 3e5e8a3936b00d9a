namespace WindowsFormsApplication1
{
    partial class frmMain
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.TiledSourceGroupBox = new System.Windows.Forms.GroupBox();
            this.ClearButton = new System.Windows.Forms.Button();
            this.RemoveButton = new System.Windows.Forms.Button();
            this.AddEntryButton = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.BatchList = new System.Windows.Forms.ListBox();
            this.ImportMapButton = new System.Windows.Forms.Button();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.DepthSpacingUpDown = new System.Windows.Forms.NumericUpDown();
            this.InitialDepthUpDown = new System.Windows.Forms.NumericUpDown();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.bw = new System.ComponentModel.BackgroundWorker();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.DestinationButton = new System.Windows.Forms.Button();
            this.DestinationFolderBox = new System.Windows.Forms.TextBox();
            this.TaskProgress = new System.Windows.Forms.ProgressBar();
            this.StatusLabel = new System.Windows.Forms.Label();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.TiledSourceGroupBox.SuspendLayout();
            this.groupBox3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.DepthSpacingUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.InitialDepthUpDown)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.menuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // TiledSourceGroupBox
            // 
            this.TiledSourceGroupBox.Controls.Add(this.ClearButton);
            this.TiledSourceGroupBox.Controls.Add(this.RemoveButton);
            this.TiledSourceGroupBox.Controls.Add(this.AddEntryButton);
            this.TiledSourceGroupBox.Controls.Add(this.label1);
            this.TiledSourceGroupBox.Controls.Add(this.BatchList);
            this.TiledSourceGroupBox.Location = new System.Drawing.Point(12, 27);
            this.TiledSourceGroupBox.Name = "TiledSourceGroupBox";
            this.TiledSourceGroupBox.Size = new System.Drawing.Size(461, 244);
            this.TiledSourceGroupBox.TabIndex = 0;
            this.TiledSourceGroupBox.TabStop = false;
            this.TiledSourceGroupBox.Text = "Tiled Source";
            // 
            // ClearButton
            // 
            this.ClearButton.Location = new System.Drawing.Point(288, 209);
            this.ClearButton.Name = "ClearButton";
            this.ClearButton.Size = new System.Drawing.Size(75, 23);
            this.ClearButton.TabIndex = 4;
            this.ClearButton.Text = "Clear";
            this.ClearButton.UseVisualStyleBackColor = true;
            this.ClearButton.Click += new System.EventHandler(this.ClearButton_Click);
            // 
            // RemoveButton
            // 
            this.RemoveButton.Location = new System.Drawing.Point(369, 209);
            this.RemoveButton.Name = "RemoveButton";
            this.RemoveButton.Size = new System.Drawing.Size(75, 23);
            this.RemoveButton.TabIndex = 3;
            this.RemoveButton.Text = "Remove";
            this.RemoveButton.UseVisualStyleBackColor = true;
            this.RemoveButton.Click += new System.EventHandler(this.RemoveButton_Click);
            // 
            // AddEntryButton
            // 
            this.AddEntryButton.Location = new System.Drawing.Point(19, 209);
            this.AddEntryButton.Name = "AddEntryButton";
            this.AddEntryButton.Size = new System.Drawing.Size(75, 23);
            this.AddEntryButton.TabIndex = 2;
            this.AddEntryButton.Text = "Add";
            this.AddEntryButton.UseVisualStyleBackColor = true;
            this.AddEntryButton.Click += new System.EventHandler(this.AddButton_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(16, 22);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(33, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Maps";
            // 
            // BatchList
            // 
            this.BatchList.BackColor = System.Drawing.SystemColors.Window;
            this.BatchList.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.BatchList.FormattingEnabled = true;
            this.BatchList.Location = new System.Drawing.Point(19, 43);
            this.BatchList.Name = "BatchList";
            this.BatchList.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.BatchList.Size = new System.Drawing.Size(424, 160);
            this.BatchList.TabIndex = 0;
            this.BatchList.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.BatchList_DrawItem);
            // 
            // ImportMapButton
            // 
            this.ImportMapButton.Location = new System.Drawing.Point(367, 338);
            this.ImportMapButton.Name = "ImportMapButton";
            this.ImportMapButton.Size = new System.Drawing.Size(106, 57);
            this.ImportMapButton.TabIndex = 3;
            this.ImportMapButton.Text = "Batch Process";
            this.ImportMapButton.UseVisualStyleBackColor = true;
            this.ImportMapButton.Click += new System.EventHandler(this.ImportMapButton_Click);
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.DepthSpacingUpDown);
            this.groupBox3.Controls.Add(this.InitialDepthUpDown);
            this.groupBox3.Controls.Add(this.label4);
            this.groupBox3.Controls.Add(this.label3);
            this.groupBox3.Location = new System.Drawing.Point(12, 335);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(349, 57);
            this.groupBox3.TabIndex = 2;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Map Settings";
            // 
            // DepthSpacingUpDown
            // 
            this.DepthSpacingUpDown.Increment = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.DepthSpacingUpDown.Location = new System.Drawing.Point(250, 23);
            this.DepthSpacingUpDown.Maximum = new decimal(new int[] {
            99999000,
            0,
            0,
            0});
            this.DepthSpacingUpDown.Name = "DepthSpacingUpDown";
            this.DepthSpacingUpDown.Size = new System.Drawing.Size(86, 20);
            this.DepthSpacingUpDown.TabIndex = 3;
            this.DepthSpacingUpDown.Value = new decimal(new int[] {
            500,
            0,
            0,
            0});
            this.DepthSpacingUpDown.ValueChanged += new System.EventHandler(this.DepthSpacingUpDown_ValueChanged);
            // 
            // InitialDepthUpDown
            // 
            this.InitialDepthUpDown.Increment = new decimal(new int[] {
            500,
            0,
            0,
            0});
            this.InitialDepthUpDown.Location = new System.Drawing.Point(76, 23);
            this.InitialDepthUpDown.Maximum = new decimal(new int[] {
            99999000,
            0,
            0,
            0});
            this.InitialDepthUpDown.Minimum = new decimal(new int[] {
            99999000,
            0,
            0,
            -2147483648});
            this.InitialDepthUpDown.Name = "InitialDepthUpDown";
            this.InitialDepthUpDown.Size = new System.Drawing.Size(86, 20);
            this.InitialDepthUpDown.TabIndex = 2;
            this.InitialDepthUpDown.Value = new decimal(new int[] {
            3000,
            0,
            0,
            0});
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(169, 25);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(78, 13);
            this.label4.TabIndex = 1;
            this.label4.Text = "Depth Spacing";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(9, 25);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(63, 13);
            this.label3.TabIndex = 0;
            this.label3.Text = "Initial Depth";
            // 
            // bw
            // 
            this.bw.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bw_DoWork);
            this.bw.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.bw_ProgressChanged);
            this.bw.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bw_RunWorkerCompleted);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.DestinationButton);
            this.groupBox1.Controls.Add(this.DestinationFolderBox);
            this.groupBox1.Location = new System.Drawing.Point(12, 277);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(461, 52);
            this.groupBox1.TabIndex = 4;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Destination Folder";
            // 
            // DestinationButton
            // 
            this.DestinationButton.Location = new System.Drawing.Point(412, 18);
            this.DestinationButton.Name = "DestinationButton";
            this.DestinationButton.Size = new System.Drawing.Size(31, 23);
            this.DestinationButton.TabIndex = 1;
            this.DestinationButton.Text = "...";
            this.DestinationButton.UseVisualStyleBackColor = true;
            this.DestinationButton.Click += new System.EventHandler(this.GMSFolderButton_Click);
            // 
            // DestinationFolderBox
            // 
            this.DestinationFolderBox.Location = new System.Drawing.Point(19, 20);
            this.DestinationFolderBox.Name = "DestinationFolderBox";
            this.DestinationFolderBox.Size = new System.Drawing.Size(387, 20);
            this.DestinationFolderBox.TabIndex = 0;
            // 
            // TaskProgress
            // 
            this.TaskProgress.Location = new System.Drawing.Point(367, 401);
            this.TaskProgress.Name = "TaskProgress";
            this.TaskProgress.Size = new System.Drawing.Size(106, 14);
            this.TaskProgress.TabIndex = 5;
            // 
            // StatusLabel
            // 
            this.StatusLabel.AutoSize = true;
            this.StatusLabel.Location = new System.Drawing.Point(12, 400);
            this.StatusLabel.Name = "StatusLabel";
            this.StatusLabel.Size = new System.Drawing.Size(103, 13);
            this.StatusLabel.TabIndex = 6;
            this.StatusLabel.Text = "Processing file.tmx...";
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.helpToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(484, 24);
            this.menuStrip1.TabIndex = 7;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.exitToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Size = new System.Drawing.Size(37, 20);
            this.fileToolStripMenuItem.Text = "&File";
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Size = new System.Drawing.Size(92, 22);
            this.exitToolStripMenuItem.Text = "&Exit";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.aboutToolStripMenuItem});
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            this.helpToolStripMenuItem.Size = new System.Drawing.Size(44, 20);
            this.helpToolStripMenuItem.Text = "&Help";
            // 
            // aboutToolStripMenuItem
            // 
            this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            this.aboutToolStripMenuItem.Size = new System.Drawing.Size(107, 22);
            this.aboutToolStripMenuItem.Text = "&About";
            this.aboutToolStripMenuItem.Click += new System.EventHandler(this.aboutToolStripMenuItem_Click);
            // 
            // frmMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(484, 422);
            this.Controls.Add(this.StatusLabel);
            this.Controls.Add(this.TaskProgress);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.ImportMapButton);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.TiledSourceGroupBox);
            this.Controls.Add(this.menuStrip1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MainMenuStrip = this.menuStrip1;
            this.MaximizeBox = false;
            this.Name = "frmMain";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Tiled Importer for Game Maker Studio";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmMain_FormClosing);
            this.Load += new System.EventHandler(this.frmMain_Load);
            this.TiledSourceGroupBox.ResumeLayout(false);
            this.TiledSourceGroupBox.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.DepthSpacingUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.InitialDepthUpDown)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.GroupBox TiledSourceGroupBox;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.NumericUpDown InitialDepthUpDown;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.NumericUpDown DepthSpacingUpDown;
        private System.Windows.Forms.Button ImportMapButton;
        private System.ComponentModel.BackgroundWorker bw;
        private System.Windows.Forms.Button AddEntryButton;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ListBox BatchList;
        private System.Windows.Forms.Button RemoveButton;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button DestinationButton;
        private System.Windows.Forms.TextBox DestinationFolderBox;
        private System.Windows.Forms.Button ClearButton;
        private System.Windows.Forms.ProgressBar TaskProgress;
        private System.Windows.Forms.Label StatusLabel;
        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem aboutToolStripMenuItem;
    }
}
