/*
 * Lists the recordings of one activity in a grid and plays or deletes the one on the focused row.
 * The constructor fills the caption, count and image, binds the caller's list and hides the
 * location column, which the Show Location check box then toggles. Double-clicking the grid loads
 * the focused row's FileLocation into the Windows Media Player control. The delete button asks for
 * confirmation, frees the file from the player, deletes it and then calls RefreshTitles so the
 * owner can rebuild the view. Both handlers look up the file by field name, so they work whether
 * or not the location column is shown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.BandedGrid;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using System.IO;
using DevExpress.XtraEditors.Repository;
using AxWMPLib;

namespace ShareLINK
{
    /// <summary>
    /// Shows one activity's recordings in a grid, with a player for the chosen row and a button
    /// that deletes the file behind it.
    /// </summary>
    public class ucMyRecording : DevExpress.XtraEditors.XtraUserControl
    {
        private System.ComponentModel.IContainer components;
        private GridControl gridControl1;
        private GridView gridView1;
        private GridColumn colFileLabel;
        private GridColumn colBrowseLocation;
        private GridColumn colSPageNumber;
        private GridColumn colFilename;
        private GridColumn colFileLocation;
        private LabelControl lb_RecordingsFound;
        private AxWindowsMediaPlayer axWindowsMediaPlayer1;
        private SimpleButton bt_DeleteFile;
        private DevExpress.XtraEditors.CheckEdit cb_ShowLocation;
        private PictureBox pb_ActivityImage;
        private DevExpress.XtraEditors.GroupControl groupControl1;
        private cActivityPreview cActivityPreview;
        /// <summary>
        /// The same list instance the caller passed in, used directly as the grid's data source.
        /// </summary>
        private List<cTitleFile> l_FilesFound;

        /// <summary>
        /// Called with the boxed value true as sender and null as EventArgs after each confirmed
        /// delete.
        /// </summary>
        public EventHandler RefreshTitles;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Of the five bound columns, only FileLabel and FileLocation are set visible, and the view
        /// is not editable.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ucMyRecording));
            this.gridControl1 = new DevExpress.XtraGrid.GridControl();
            this.gridView1 = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.colFileLabel = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colBrowseLocation = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colSPageNumber = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colFilename = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colFileLocation = new DevExpress.XtraGrid.Columns.GridColumn();
            this.lb_RecordingsFound = new DevExpress.XtraEditors.LabelControl();
            this.axWindowsMediaPlayer1 = new AxWMPLib.AxWindowsMediaPlayer();
            this.bt_DeleteFile = new DevExpress.XtraEditors.SimpleButton();
            this.cb_ShowLocation = new DevExpress.XtraEditors.CheckEdit();
            this.pb_ActivityImage = new System.Windows.Forms.PictureBox();
            this.groupControl1 = new DevExpress.XtraEditors.GroupControl();
            ((System.ComponentModel.ISupportInitialize)(this.gridControl1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.axWindowsMediaPlayer1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cb_ShowLocation.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pb_ActivityImage)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.groupControl1)).BeginInit();
            this.groupControl1.SuspendLayout();
            this.SuspendLayout();
            // 
            // gridControl1
            // 
            this.gridControl1.Location = new System.Drawing.Point(162, 29);
            this.gridControl1.MainView = this.gridView1;
            this.gridControl1.Name = "gridControl1";
            this.gridControl1.Size = new System.Drawing.Size(703, 170);
            this.gridControl1.TabIndex = 13;
            this.gridControl1.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridView1});
            // 
            // gridView1
            // 
            this.gridView1.Appearance.FocusedCell.BackColor = System.Drawing.Color.LightGray;
            this.gridView1.Appearance.FocusedCell.Options.UseBackColor = true;
            this.gridView1.Appearance.FocusedRow.BorderColor = System.Drawing.Color.Silver;
            this.gridView1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Tube;
            this.gridView1.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colFileLabel,
            this.colBrowseLocation,
            this.colSPageNumber,
            this.colFilename,
            this.colFileLocation});
            this.gridView1.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.RowFocus;
            this.gridView1.GridControl = this.gridControl1;
            this.gridView1.Name = "gridView1";
            this.gridView1.OptionsBehavior.Editable = false;
            this.gridView1.OptionsSelection.UseIndicatorForSelection = false;
            this.gridView1.OptionsView.ShowGroupPanel = false;
            this.gridView1.OptionsView.ShowIndicator = false;
            this.gridView1.DoubleClick += new System.EventHandler(this.gridView1_DoubleClick);
            // 
            // colFileLabel
            // 
            this.colFileLabel.FieldName = "FileLabel";
            this.colFileLabel.Name = "colFileLabel";
            this.colFileLabel.Visible = true;
            this.colFileLabel.VisibleIndex = 0;
            // 
            // colBrowseLocation
            // 
            this.colBrowseLocation.FieldName = "BrowseLocation";
            this.colBrowseLocation.Name = "colBrowseLocation";
            // 
            // colSPageNumber
            // 
            this.colSPageNumber.FieldName = "SPageNumber";
            this.colSPageNumber.Name = "colSPageNumber";
            // 
            // colFilename
            // 
            this.colFilename.FieldName = "Filename";
            this.colFilename.Name = "colFilename";
            // 
            // colFileLocation
            // 
            this.colFileLocation.FieldName = "FileLocation";
            this.colFileLocation.Name = "colFileLocation";
            this.colFileLocation.Visible = true;
            this.colFileLocation.VisibleIndex = 1;
            // 
            // lb_RecordingsFound
            // 
            this.lb_RecordingsFound.Location = new System.Drawing.Point(5, 186);
            this.lb_RecordingsFound.Name = "lb_RecordingsFound";
            this.lb_RecordingsFound.Size = new System.Drawing.Size(89, 13);
            this.lb_RecordingsFound.TabIndex = 7;
            this.lb_RecordingsFound.Text = "Recordings Found ";
            // 
            // axWindowsMediaPlayer1
            // 
            this.axWindowsMediaPlayer1.Enabled = true;
            this.axWindowsMediaPlayer1.Location = new System.Drawing.Point(162, 223);
            this.axWindowsMediaPlayer1.Name = "axWindowsMediaPlayer1";
            this.axWindowsMediaPlayer1.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axWindowsMediaPlayer1.OcxState")));
            this.axWindowsMediaPlayer1.Size = new System.Drawing.Size(585, 45);
            this.axWindowsMediaPlayer1.TabIndex = 19;
            // 
            // bt_DeleteFile
            // 
            this.bt_DeleteFile.Image = global::ShareLINK.Properties.Resources.deleteimage1;
            this.bt_DeleteFile.Location = new System.Drawing.Point(765, 222);
            this.bt_DeleteFile.Name = "bt_DeleteFile";
            this.bt_DeleteFile.Size = new System.Drawing.Size(98, 46);
            this.bt_DeleteFile.TabIndex = 18;
            this.bt_DeleteFile.Text = "Delete File";
            this.bt_DeleteFile.Click += new System.EventHandler(this.bt_DeleteRecording_Click);
            // 
            // cb_ShowLocation
            // 
            this.cb_ShowLocation.Location = new System.Drawing.Point(5, 205);
            this.cb_ShowLocation.Name = "cb_ShowLocation";
            this.cb_ShowLocation.Properties.Caption = "Show Location";
            this.cb_ShowLocation.Size = new System.Drawing.Size(106, 19);
            this.cb_ShowLocation.TabIndex = 15;
            this.cb_ShowLocation.CheckedChanged += new System.EventHandler(this.cb_ShowLocation_CheckedChanged);
            // 
            // pb_ActivityImage
            // 
            this.pb_ActivityImage.Location = new System.Drawing.Point(5, 29);
            this.pb_ActivityImage.Name = "pb_ActivityImage";
            this.pb_ActivityImage.Size = new System.Drawing.Size(151, 142);
            this.pb_ActivityImage.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pb_ActivityImage.TabIndex = 20;
            this.pb_ActivityImage.TabStop = false;
            // 
            // groupControl1
            // 
            this.groupControl1.AppearanceCaption.Font = new System.Drawing.Font("Tahoma", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.groupControl1.AppearanceCaption.Options.UseFont = true;
            this.groupControl1.AutoSize = true;
            this.groupControl1.Controls.Add(this.axWindowsMediaPlayer1);
            this.groupControl1.Controls.Add(this.cb_ShowLocation);
            this.groupControl1.Controls.Add(this.pb_ActivityImage);
            this.groupControl1.Controls.Add(this.gridControl1);
            this.groupControl1.Controls.Add(this.lb_RecordingsFound);
            this.groupControl1.Controls.Add(this.bt_DeleteFile);
            this.groupControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupControl1.Location = new System.Drawing.Point(0, 0);
            this.groupControl1.Name = "groupControl1";
            this.groupControl1.Size = new System.Drawing.Size(868, 277);
            this.groupControl1.TabIndex = 21;
            this.groupControl1.Text = "groupControl1";
            // 
            // ucMyRecording
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupControl1);
            this.Name = "ucMyRecording";
            this.Size = new System.Drawing.Size(868, 277);
            ((System.ComponentModel.ISupportInitialize)(this.gridControl1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.axWindowsMediaPlayer1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cb_ShowLocation.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pb_ActivityImage)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.groupControl1)).EndInit();
            this.groupControl1.ResumeLayout(false);
            this.groupControl1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        
        #endregion

        /// <summary>
        /// The list is bound to the grid as given, so later changes to it show only once the grid
        /// is refreshed. The caption becomes "3. Name" when number is 3.
        /// </summary>
        public ucMyRecording(cActivityPreview cp, List<cTitleFile> lf, int number)
        {
            InitializeComponent();
            this.cActivityPreview = cp;
            this.l_FilesFound = lf;
            groupControl1.Text = number.ToString() + ". " + cp.SName.ToString();
            // With two files the label reads "Number of Recordings 2".
            lb_RecordingsFound.Text = "Number of Recordings " + lf.Count.ToString();

            // PictureBox.Load blocks while it reads the path and throws if the image cannot be
            // loaded, which stops construction.
            pb_ActivityImage.Load(cp.SImageLocation);
            gridControl1.DataSource = l_FilesFound;
            cb_ShowLocation.CheckState = CheckState.Unchecked;
            // Index 4 is colFileLocation by its place in the Columns.AddRange call. Reordering the
            // columns changes which one this toggles.
            gridView1.Columns[4].Visible = false;
        }

        /// <summary>
        /// An Indeterminate state matches neither branch and leaves the column as it is.
        /// </summary>
        private void cb_ShowLocation_CheckedChanged(object sender, EventArgs e)
        {
            if (cb_ShowLocation.CheckState == CheckState.Checked)
            {
                gridView1.Columns[4].Visible = true;
            }
            if (cb_ShowLocation.CheckState == CheckState.Unchecked)
            {
                 gridView1.Columns[4].Visible = false;
            }
        }

        private void bt_DeleteRecording_Click(object sender, EventArgs e)
        {
            GridView view = this.gridView1;
            view.GridControl.Focus();
            // The focused row, not the row under the mouse, decides which file is deleted.
            Int32 rowHandle = view.FocusedRowHandle;
            // Read through the row's bound data by field name, so the value is there even while
            // the location column is hidden.
            var value = view.GetRowCellValue(rowHandle, "FileLocation");
            // Nothing happens and no message is shown when the row has no location or the file is
            // already gone.
            if (value != null && File.Exists(value.ToString()))
            {
                // Answering No leaves the file, the player and the list as they are.
                if (DevExpress.XtraEditors.XtraMessageBox.Show("Are you sure you want to delete this file? This process cannot be undone ! ", "Delele Confirmation!", MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    // The player lets go of the file it plays before the file is deleted.
                    axWindowsMediaPlayer1.URL = "";
                    File.Delete(value.ToString());
                    // RefreshTitles must be assigned before a delete is confirmed. This control
                    // never removes the row from l_FilesFound, so the owner has to rebuild the
                    // list.
                    RefreshTitles.Invoke(true, null);
                }
            }
        }

        private void gridView1_DoubleClick(object sender, EventArgs e)
        {
            GridView view = this.gridView1;
            view.GridControl.Focus();
            // No hit test is made, so a double-click that does not land on a row still plays the
            // focused row.
            Int32 rowHandle = view.FocusedRowHandle;
            var value = view.GetRowCellValue(rowHandle, "FileLocation");
            // A row whose FileLocation is null leaves the player's current media unchanged.
            if (value != null)
            {
                // Setting URL replaces whatever the player held before, including a file that was
                // playing.
                axWindowsMediaPlayer1.URL = value.ToString();
            }
        } 
    }
}
