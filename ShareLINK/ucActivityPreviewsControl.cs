/*
 * Shows one activity preview as a card: the name in the group caption, the description in a
 * read-only box, a file count and an image. The constructor only stores the preview, and the Load
 * handler copies its values into the controls. The button's click handler reads the node id and
 * calls the public delegate that the owner assigns.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.BandedGrid;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Views.Base;
using ShareLINK.Properties;

using System.Web;

using System.IO.Compression;
using Ionic.Zip;


namespace ShareLINK
{
    /// <summary>
    /// Preview card for one activity. It passes the activity's node id back to its owner through
    /// bt_NodeIDViewActivity.
    /// </summary>
    public class ucActivityPreviewsControl : DevExpress.XtraEditors.XtraUserControl
    {
        private System.ComponentModel.IContainer components;
        private DevExpress.XtraEditors.SimpleButton bt_ViewActivity;
        private DevExpress.XtraEditors.LabelControl lbFilesShared;
        private DevExpress.XtraEditors.LabelControl lb_FilesAvailable;
        private System.Windows.Forms.PictureBox pb_ActivityImage;
        private DevExpress.XtraEditors.GroupControl gc_Activity;
        private DevExpress.XtraEditors.MemoEdit tb_Description;
        /// <summary>
        /// Set once in the constructor and read in both handlers; a null preview makes Load throw
        /// when it reads SName.
        /// </summary>
        private cActivityPreview _activitypreview;

        public EventHandler bt_NodeIDViewActivity;
        /// <summary>
        /// Written only by the click handler, right before the delegate call.
        /// </summary>
        int nid;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        private void InitializeComponent()
        {
            this.bt_ViewActivity = new DevExpress.XtraEditors.SimpleButton();
            this.lbFilesShared = new DevExpress.XtraEditors.LabelControl();
            this.lb_FilesAvailable = new DevExpress.XtraEditors.LabelControl();
            this.pb_ActivityImage = new System.Windows.Forms.PictureBox();
            this.gc_Activity = new DevExpress.XtraEditors.GroupControl();
            this.tb_Description = new DevExpress.XtraEditors.MemoEdit();
            ((System.ComponentModel.ISupportInitialize)(this.pb_ActivityImage)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gc_Activity)).BeginInit();
            this.gc_Activity.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tb_Description.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // bt_ViewActivity
            // 
            this.bt_ViewActivity.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.bt_ViewActivity.Location = new System.Drawing.Point(461, 186);
            this.bt_ViewActivity.Name = "bt_ViewActivity";
            this.bt_ViewActivity.Size = new System.Drawing.Size(75, 23);
            this.bt_ViewActivity.TabIndex = 1;
            this.bt_ViewActivity.Text = "View Activity";
            this.bt_ViewActivity.Click += new System.EventHandler(this.bt_ViewActivity_Click);
            // 
            // lbFilesShared
            // 
            this.lbFilesShared.Location = new System.Drawing.Point(5, 192);
            this.lbFilesShared.Name = "lbFilesShared";
            this.lbFilesShared.Size = new System.Drawing.Size(98, 13);
            this.lbFilesShared.TabIndex = 2;
            this.lbFilesShared.Text = "Downloads Available";
            // 
            // lb_FilesAvailable
            // 
            this.lb_FilesAvailable.Location = new System.Drawing.Point(109, 192);
            this.lb_FilesAvailable.Name = "lb_FilesAvailable";
            this.lb_FilesAvailable.Size = new System.Drawing.Size(6, 13);
            this.lb_FilesAvailable.TabIndex = 3;
            this.lb_FilesAvailable.Text = "0";
            // 
            // pb_ActivityImage
            // 
            this.pb_ActivityImage.Location = new System.Drawing.Point(5, 32);
            this.pb_ActivityImage.Name = "pb_ActivityImage";
            this.pb_ActivityImage.Size = new System.Drawing.Size(145, 146);
            this.pb_ActivityImage.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pb_ActivityImage.TabIndex = 6;
            this.pb_ActivityImage.TabStop = false;
            // 
            // gc_Activity
            // 
            this.gc_Activity.AppearanceCaption.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.gc_Activity.AppearanceCaption.Options.UseFont = true;
            this.gc_Activity.Controls.Add(this.tb_Description);
            this.gc_Activity.Controls.Add(this.bt_ViewActivity);
            this.gc_Activity.Controls.Add(this.lb_FilesAvailable);
            this.gc_Activity.Controls.Add(this.lbFilesShared);
            this.gc_Activity.Controls.Add(this.pb_ActivityImage);
            this.gc_Activity.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gc_Activity.Location = new System.Drawing.Point(0, 0);
            this.gc_Activity.Name = "gc_Activity";
            this.gc_Activity.Size = new System.Drawing.Size(541, 214);
            this.gc_Activity.TabIndex = 7;
            this.gc_Activity.Text = "Title";
            // 
            // tb_Description
            // 
            this.tb_Description.Location = new System.Drawing.Point(163, 32);
            this.tb_Description.Name = "tb_Description";
            this.tb_Description.Properties.ReadOnly = true;
            this.tb_Description.Size = new System.Drawing.Size(371, 146);
            this.tb_Description.TabIndex = 7;
            // 
            // ucActivityPreviewsControl
            // 
            this.Appearance.BackColor = System.Drawing.SystemColors.Control;
            this.Appearance.Options.UseBackColor = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.gc_Activity);
            this.Name = "ucActivityPreviewsControl";
            this.Size = new System.Drawing.Size(541, 214);
            this.Load += new System.EventHandler(this.ActivityPreviewsControl_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pb_ActivityImage)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gc_Activity)).EndInit();
            this.gc_Activity.ResumeLayout(false);
            this.gc_Activity.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tb_Description.Properties)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        public ucActivityPreviewsControl(cActivityPreview ap)
        {
            // Must run first, as it creates the child controls and wires the Load and Click
            // handlers.
            InitializeComponent();
            _activitypreview = ap;

        }

        /// <summary>
        /// Fields are filled on Load, not in the constructor, so they hold the preview's values
        /// from when the control is first shown. An image that cannot be loaded throws here.
        /// </summary>
        private void ActivityPreviewsControl_Load(object sender, EventArgs e)
        {
            
            gc_Activity.Text = _activitypreview.SName;
            tb_Description.Text = _activitypreview.SDescription;
            // Replaces the designer's placeholder "0", so a preview with 3 files shows "3".
            lb_FilesAvailable.Text = _activitypreview.INumberofFiles.ToString();
            
            // SImageLocation is a path or URL that PictureBox.Load reads synchronously.
            pb_ActivityImage.Load(_activitypreview.SImageLocation);
            
        }
        
        private void bt_ViewActivity_Click(object sender, EventArgs e)
        {
            // The node id is passed as the sender, boxed as an int, so the handler must read it
            // from there. The handler must be assigned before the button is clicked.
            nid = _activitypreview.INodeId;
            //Send Back To Main Form
            bt_NodeIDViewActivity(nid, e);
        }
    }
}
