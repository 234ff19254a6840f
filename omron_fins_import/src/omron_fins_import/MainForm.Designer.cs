namespace omron_fins_import
{
    partial class MainForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Data.DataSet dataSet1;
        private System.Data.DataTable dataTable1;
        private System.Data.DataColumn dataColumn1;
        private System.Data.DataColumn dataColumn2;
        private System.Data.DataColumn dataColumn3;
        private System.Data.DataColumn dataColumn4;
        private System.Data.DataColumn dataColumn5;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.ComponentModel.BackgroundWorker GetBackgroundWorker;
        private System.Windows.Forms.RibbonPanel MibRP;
        private System.Windows.Forms.Ribbon Ribbon;
        private System.Windows.Forms.RibbonTab ribbonTab1;
        private System.Windows.Forms.RibbonPanel ribbonPanel1;
        private System.Windows.Forms.RibbonPanel ribbonPanel2;
        private System.Windows.Forms.RibbonPanel ribbonPanel3;
        private System.Windows.Forms.RibbonButton FileOpenRB;
        private System.Windows.Forms.RibbonButton ImportRB;
        private System.Windows.Forms.RibbonButton HelpRB;
        private System.Windows.Forms.DataGridView MainDGV;
        private System.Windows.Forms.RibbonPanel ribbonPanel4;
        private System.Windows.Forms.RibbonButton CheckRB;
        private System.Windows.Forms.RibbonButton UncheckRB;
        private System.Windows.Forms.RibbonButton CheckAllRB;
        private System.Windows.Forms.RibbonButton CheckNoneRB;
        private System.Windows.Forms.RibbonPanel ribbonPanel5;
        private System.Windows.Forms.RibbonComboBox AccessRCB;
        private System.Windows.Forms.RibbonLabel ribbonLabel1;
        private System.Windows.Forms.RibbonLabel ribbonLabel2;
        private System.Windows.Forms.DataGridViewCheckBoxColumn Column1;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column2;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column5;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column8;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column3;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column4;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column7;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column9;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column10;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column6;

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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.dataSet1 = new System.Data.DataSet();
            this.dataTable1 = new System.Data.DataTable();
            this.dataColumn1 = new System.Data.DataColumn();
            this.dataColumn2 = new System.Data.DataColumn();
            this.dataColumn3 = new System.Data.DataColumn();
            this.dataColumn4 = new System.Data.DataColumn();
            this.dataColumn5 = new System.Data.DataColumn();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.Ribbon = new System.Windows.Forms.Ribbon();
            this.ribbonTab1 = new System.Windows.Forms.RibbonTab();
            this.ribbonPanel1 = new System.Windows.Forms.RibbonPanel();
            this.FileOpenRB = new System.Windows.Forms.RibbonButton();
            this.ribbonPanel4 = new System.Windows.Forms.RibbonPanel();
            this.CheckRB = new System.Windows.Forms.RibbonButton();
            this.UncheckRB = new System.Windows.Forms.RibbonButton();
            this.CheckAllRB = new System.Windows.Forms.RibbonButton();
            this.CheckNoneRB = new System.Windows.Forms.RibbonButton();
            this.ribbonPanel5 = new System.Windows.Forms.RibbonPanel();
            this.AccessRCB = new System.Windows.Forms.RibbonComboBox();
            this.ribbonLabel1 = new System.Windows.Forms.RibbonLabel();
            this.ribbonLabel2 = new System.Windows.Forms.RibbonLabel();
            this.ribbonPanel2 = new System.Windows.Forms.RibbonPanel();
            this.ImportRB = new System.Windows.Forms.RibbonButton();
            this.ribbonPanel3 = new System.Windows.Forms.RibbonPanel();
            this.HelpRB = new System.Windows.Forms.RibbonButton();
            this.MainDGV = new System.Windows.Forms.DataGridView();
            this.Column1 = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.Column2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column5 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column8 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column4 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column7 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column9 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column10 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column6 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.GetBackgroundWorker = new System.ComponentModel.BackgroundWorker();
            this.MibRP = new System.Windows.Forms.RibbonPanel();
            ((System.ComponentModel.ISupportInitialize)(this.dataSet1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataTable1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.MainDGV)).BeginInit();
            this.SuspendLayout();
            // 
            // dataSet1
            // 
            this.dataSet1.DataSetName = "NewDataSet";
            this.dataSet1.Tables.AddRange(new System.Data.DataTable[] {
            this.dataTable1});
            // 
            // dataTable1
            // 
            this.dataTable1.Columns.AddRange(new System.Data.DataColumn[] {
            this.dataColumn1,
            this.dataColumn2,
            this.dataColumn3,
            this.dataColumn4,
            this.dataColumn5});
            this.dataTable1.TableName = "Table1";
            // 
            // dataColumn1
            // 
            this.dataColumn1.Caption = "Name";
            this.dataColumn1.ColumnName = "Name";
            this.dataColumn1.ReadOnly = true;
            // 
            // dataColumn2
            // 
            this.dataColumn2.Caption = "Type";
            this.dataColumn2.ColumnName = "Type";
            this.dataColumn2.ReadOnly = true;
            // 
            // dataColumn3
            // 
            this.dataColumn3.Caption = "Access";
            this.dataColumn3.ColumnName = "Access";
            this.dataColumn3.ReadOnly = true;
            // 
            // dataColumn4
            // 
            this.dataColumn4.Caption = "Oid";
            this.dataColumn4.ColumnName = "Oid";
            this.dataColumn4.ReadOnly = true;
            // 
            // dataColumn5
            // 
            this.dataColumn5.ColumnName = "Value";
            // 
            // Ribbon
            // 
            resources.ApplyResources(this.Ribbon, "Ribbon");
            this.Ribbon.Minimized = true;
            this.Ribbon.Name = "Ribbon";
            this.Ribbon.OrbDropDown.BorderRoundness = 8;
            this.Ribbon.OrbDropDown.Location = ((System.Drawing.Point)(resources.GetObject("Ribbon.OrbDropDown.Location")));
            this.Ribbon.OrbDropDown.Name = "";
            this.Ribbon.OrbDropDown.Size = ((System.Drawing.Size)(resources.GetObject("Ribbon.OrbDropDown.Size")));
            this.Ribbon.OrbDropDown.TabIndex = ((int)(resources.GetObject("Ribbon.OrbDropDown.TabIndex")));
            this.Ribbon.OrbImage = null;
            this.Ribbon.OrbStyle = System.Windows.Forms.RibbonOrbStyle.Office_2013;
            this.Ribbon.OrbVisible = false;
            this.Ribbon.QuickAcessToolbar.Visible = false;
            this.Ribbon.RibbonTabFont = new System.Drawing.Font("Trebuchet MS", 9F);
            this.Ribbon.Tabs.Add(this.ribbonTab1);
            this.Ribbon.TabsMargin = new System.Windows.Forms.Padding(12, 26, 20, 0);
            this.Ribbon.ThemeColor = System.Windows.Forms.RibbonTheme.Blue;
            // 
            // ribbonTab1
            // 
            this.ribbonTab1.Panels.Add(this.ribbonPanel1);
            this.ribbonTab1.Panels.Add(this.ribbonPanel4);
            this.ribbonTab1.Panels.Add(this.ribbonPanel5);
            this.ribbonTab1.Panels.Add(this.ribbonPanel2);
            this.ribbonTab1.Panels.Add(this.ribbonPanel3);
            resources.ApplyResources(this.ribbonTab1, "ribbonTab1");
            // 
            // ribbonPanel1
            // 
            this.ribbonPanel1.ButtonMoreEnabled = false;
            this.ribbonPanel1.ButtonMoreVisible = false;
            this.ribbonPanel1.Items.Add(this.FileOpenRB);
            resources.ApplyResources(this.ribbonPanel1, "ribbonPanel1");
            // 
            // FileOpenRB
            // 
            this.FileOpenRB.Image = global::omron_fins_import.Properties.Resources.folder_32;
            this.FileOpenRB.SmallImage = global::omron_fins_import.Properties.Resources.folder_32;
            resources.ApplyResources(this.FileOpenRB, "FileOpenRB");
            this.FileOpenRB.Click += new System.EventHandler(this.FileOpenRB_Click);
            // 
            // ribbonPanel4
            // 
            this.ribbonPanel4.ButtonMoreEnabled = false;
            this.ribbonPanel4.ButtonMoreVisible = false;
            this.ribbonPanel4.Items.Add(this.CheckRB);
            this.ribbonPanel4.Items.Add(this.UncheckRB);
            this.ribbonPanel4.Items.Add(this.CheckAllRB);
            this.ribbonPanel4.Items.Add(this.CheckNoneRB);
            resources.ApplyResources(this.ribbonPanel4, "ribbonPanel4");
            // 
            // CheckRB
            // 
            this.CheckRB.Image = global::omron_fins_import.Properties.Resources.check;
            this.CheckRB.SmallImage = global::omron_fins_import.Properties.Resources.check;
            resources.ApplyResources(this.CheckRB, "CheckRB");
            this.CheckRB.Click += new System.EventHandler(this.CheckRB_Click);
            // 
            // UncheckRB
            // 
            this.UncheckRB.Image = global::omron_fins_import.Properties.Resources.uncheck;
            this.UncheckRB.SmallImage = global::omron_fins_import.Properties.Resources.uncheck;
            resources.ApplyResources(this.UncheckRB, "UncheckRB");
            this.UncheckRB.Click += new System.EventHandler(this.UncheckRB_Click);
            // 
            // CheckAllRB
            // 
            this.CheckAllRB.Image = global::omron_fins_import.Properties.Resources.select_all;
            this.CheckAllRB.SmallImage = global::omron_fins_import.Properties.Resources.select_all;
            resources.ApplyResources(this.CheckAllRB, "CheckAllRB");
            this.CheckAllRB.Click += new System.EventHandler(this.CheckAllRB_Click);
            // 
            // CheckNoneRB
            // 
            this.CheckNoneRB.Image = global::omron_fins_import.Properties.Resources.deselect_all;
            this.CheckNoneRB.SmallImage = global::omron_fins_import.Properties.Resources.deselect_all;
            resources.ApplyResources(this.CheckNoneRB, "CheckNoneRB");
            this.CheckNoneRB.Click += new System.EventHandler(this.CheckNoneRB_Click);
            // 
            // ribbonPanel5
            // 
            this.ribbonPanel5.ButtonMoreEnabled = false;
            this.ribbonPanel5.ButtonMoreVisible = false;
            this.ribbonPanel5.Items.Add(this.AccessRCB);
            resources.ApplyResources(this.ribbonPanel5, "ribbonPanel5");
            // 
            // AccessRCB
            // 
            this.AccessRCB.AllowTextEdit = false;
            this.AccessRCB.DropDownItems.Add(this.ribbonLabel1);
            this.AccessRCB.DropDownItems.Add(this.ribbonLabel2);
            this.AccessRCB.DrawIconsBar = false;
            this.AccessRCB.Enabled = false;
            this.AccessRCB.TextBoxText = " ";
            this.AccessRCB.TextBoxTextChanged += new System.EventHandler(this.AccessRCB_TextBoxTextChanged);
            // 
            // ribbonLabel1
            // 
            resources.ApplyResources(this.ribbonLabel1, "ribbonLabel1");
            // 
            // ribbonLabel2
            // 
            resources.ApplyResources(this.ribbonLabel2, "ribbonLabel2");
            // 
            // ribbonPanel2
            // 
            this.ribbonPanel2.ButtonMoreEnabled = false;
            this.ribbonPanel2.ButtonMoreVisible = false;
            this.ribbonPanel2.Items.Add(this.ImportRB);
            resources.ApplyResources(this.ribbonPanel2, "ribbonPanel2");
            // 
            // ImportRB
            // 
            this.ImportRB.Enabled = false;
            this.ImportRB.Image = global::omron_fins_import.Properties.Resources.import1;
            this.ImportRB.SmallImage = global::omron_fins_import.Properties.Resources.import1;
            resources.ApplyResources(this.ImportRB, "ImportRB");
            this.ImportRB.Click += new System.EventHandler(this.ImportRB_Click);
            // 
            // ribbonPanel3
            // 
            this.ribbonPanel3.ButtonMoreEnabled = false;
            this.ribbonPanel3.ButtonMoreVisible = false;
            this.ribbonPanel3.Items.Add(this.HelpRB);
            resources.ApplyResources(this.ribbonPanel3, "ribbonPanel3");
            // 
            // HelpRB
            // 
            this.HelpRB.Image = global::omron_fins_import.Properties.Resources.help;
            this.HelpRB.SmallImage = global::omron_fins_import.Properties.Resources.help;
            resources.ApplyResources(this.HelpRB, "HelpRB");
            this.HelpRB.Click += new System.EventHandler(this.HelpRB_Click);
            // 
            // MainDGV
            // 
            this.MainDGV.AllowUserToAddRows = false;
            this.MainDGV.AllowUserToDeleteRows = false;
            this.MainDGV.AllowUserToResizeRows = false;
            this.MainDGV.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.MainDGV.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.MainDGV.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column1,
            this.Column2,
            this.Column5,
            this.Column8,
            this.Column3,
            this.Column4,
            this.Column7,
            this.Column9,
            this.Column10,
            this.Column6});
            resources.ApplyResources(this.MainDGV, "MainDGV");
            this.MainDGV.Name = "MainDGV";
            this.MainDGV.ReadOnly = true;
            this.MainDGV.RowHeadersVisible = false;
            this.MainDGV.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.MainDGV.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.MainDGV_CellContentClick);
            this.MainDGV.CellMouseDown += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.MainDGV_CellMouseDown);
            this.MainDGV.SelectionChanged += new System.EventHandler(this.MainDGV_SelectionChanged);
            // 
            // Column1
            // 
            this.Column1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.Column1.FillWeight = 32.48731F;
            resources.ApplyResources(this.Column1, "Column1");
            this.Column1.Name = "Column1";
            this.Column1.ReadOnly = true;
            this.Column1.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            // 
            // Column2
            // 
            this.Column2.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.Column2.FillWeight = 30F;
            resources.ApplyResources(this.Column2, "Column2");
            this.Column2.Name = "Column2";
            this.Column2.ReadOnly = true;
            // 
            // Column5
            // 
            this.Column5.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.Column5.FillWeight = 10F;
            resources.ApplyResources(this.Column5, "Column5");
            this.Column5.Name = "Column5";
            this.Column5.ReadOnly = true;
            // 
            // Column8
            // 
            this.Column8.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            resources.ApplyResources(this.Column8, "Column8");
            this.Column8.Name = "Column8";
            this.Column8.ReadOnly = true;
            // 
            // Column3
            // 
            this.Column3.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.Column3.FillWeight = 10F;
            resources.ApplyResources(this.Column3, "Column3");
            this.Column3.Name = "Column3";
            this.Column3.ReadOnly = true;
            // 
            // Column4
            // 
            this.Column4.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.Column4.FillWeight = 10F;
            resources.ApplyResources(this.Column4, "Column4");
            this.Column4.Name = "Column4";
            this.Column4.ReadOnly = true;
            // 
            // Column7
            // 
            this.Column7.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            resources.ApplyResources(this.Column7, "Column7");
            this.Column7.Name = "Column7";
            this.Column7.ReadOnly = true;
            // 
            // Column9
            // 
            this.Column9.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            resources.ApplyResources(this.Column9, "Column9");
            this.Column9.Name = "Column9";
            this.Column9.ReadOnly = true;
            // 
            // Column10
            // 
            this.Column10.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            resources.ApplyResources(this.Column10, "Column10");
            this.Column10.Name = "Column10";
            this.Column10.ReadOnly = true;
            // 
            // Column6
            // 
            this.Column6.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.Column6.FillWeight = 70F;
            resources.ApplyResources(this.Column6, "Column6");
            this.Column6.Name = "Column6";
            this.Column6.ReadOnly = true;
            // 
            // GetBackgroundWorker
            // 
            this.GetBackgroundWorker.WorkerReportsProgress = true;
            this.GetBackgroundWorker.WorkerSupportsCancellation = true;
            // 
            // MibRP
            // 
            this.MibRP.ButtonMoreEnabled = false;
            this.MibRP.ButtonMoreVisible = false;
            resources.ApplyResources(this.MibRP, "MibRP");
            // 
            // MainForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.MainDGV);
            this.Controls.Add(this.Ribbon);
            this.KeyPreview = true;
            this.Name = "MainForm";
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.MainForm_KeyDown);
            ((System.ComponentModel.ISupportInitialize)(this.dataSet1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataTable1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.MainDGV)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
