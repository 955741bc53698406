using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using DevExpress.XtraEditors;
using Mantra.Shared.General;

namespace ShareLINK
{
    /// <summary>
    /// The pen part of the main window: the "My Recordings" tab finds the pen, lists its recordings per
    /// activity, and backs a project up from the pen or restores one onto it. Plugging the pen in or out is
    /// noticed through USBWatcher, fed from WndProc.
    /// </summary>
    public partial class ShareLINK
    {
        internal Dictionary<cActivityPreview, List<cTitleFile>> m_PenFiles = new Dictionary<cActivityPreview, List<cTitleFile>>();
        internal string m_PenDrive;
        private USBWatcher m_USBWatcher;
        private Label lb_PenStatus;
        private TextBox tb_ProjectName, tb_ProjectNotes;
        private Button bt_Backup, bt_Restore;
        private FlowLayoutPanel fp_Recordings;

        partial void InitializePen()
        {
            TabPage tpPen = new TabPage("My Recordings");
            FlowLayoutPanel fpTools = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 64 };
            Button btRefresh = new Button { Text = "Refresh", AutoSize = true };
            this.lb_PenStatus = new Label { AutoSize = true, Margin = new Padding(6, 8, 6, 0) };
            this.tb_ProjectName = new TextBox { Width = 160 };
            this.tb_ProjectNotes = new TextBox { Width = 300 };
            this.bt_Backup = new Button { Text = "Back up...", AutoSize = true };
            this.bt_Restore = new Button { Text = "Restore...", AutoSize = true };
            this.fp_Recordings = new FlowLayoutPanel { Dock = DockStyle.Fill, AutoScroll = true, FlowDirection = FlowDirection.TopDown, WrapContents = false };
            btRefresh.Click += (s, e) => FindPen();
            this.bt_Backup.Click += new EventHandler(this.bt_Backup_Click);
            this.bt_Restore.Click += new EventHandler(this.bt_Restore_Click);
            fpTools.Controls.Add(btRefresh);
            fpTools.Controls.Add(this.lb_PenStatus);
            fpTools.SetFlowBreak(this.lb_PenStatus, true);
            fpTools.Controls.Add(new Label { Text = "Project name", AutoSize = true, Margin = new Padding(3, 8, 0, 0) });
            fpTools.Controls.Add(this.tb_ProjectName);
            fpTools.Controls.Add(new Label { Text = "Notes", AutoSize = true, Margin = new Padding(3, 8, 0, 0) });
            fpTools.Controls.Add(this.tb_ProjectNotes);
            fpTools.Controls.Add(this.bt_Backup);
            fpTools.Controls.Add(this.bt_Restore);
            tpPen.Controls.Add(this.fp_Recordings);
            tpPen.Controls.Add(fpTools);
            this.tabMain.TabPages.Add(tpPen);

            // The watcher registers the window handle, so it is made again whenever the handle is.
            this.HandleCreated += (s, e) => CreateUSBWatcher();
            if (this.IsHandleCreated)
                CreateUSBWatcher();
            FindPen();
        }

        private void CreateUSBWatcher()
        {
            m_USBWatcher = new USBWatcher(this);
            m_USBWatcher.DeviceInserted += sHardwareKey => FindPen();
            m_USBWatcher.DeviceRemoved += sHardwareKey => FindPen();
        }

        protected override void WndProc(ref Message m)
        {
            if (m_USBWatcher != null)
                m_USBWatcher.ProcessWndProc(ref m);
            base.WndProc(ref m);
        }

        /// <summary>
        /// The root of the first USB mass-storage device's volume, ending in a backslash: its drive letter
        /// where it has one, else its volume name. Null when there is none.
        /// </summary>
        internal static string FindPenDrive()
        {
            USBScan cScan = new USBScan();
            DiskDeviceDriverKeys dDisks = new DiskDeviceDriverKeys();
            DiskVolumeDeviceIDs dVolumes = new DiskVolumeDeviceIDs();
            DOSDrivesByDeviceID dDrives = new DOSDrivesByDeviceID();
            DiskDeviceDriverKeys.DiskDevice disk;
            foreach (string sHardwareKey in new DeviceScan(Win32.GUID_DEVINTERFACE_USB_DEVICE).Keys)
            {
                if (cScan.Contains(sHardwareKey) && cScan[sHardwareKey] is USBMassStorageDevice
                    && dDisks.TryGetValue(cScan[sHardwareKey].SoftwareKey, out disk) && disk._sDevNumId != null)
                {
                    if (dDrives.ContainsKey(disk._sDevNumId))
                        return dDrives[disk._sDevNumId] + ":\\";
                    if (dVolumes.ContainsKey(disk._sDevNumId))
                        return dVolumes[disk._sDevNumId];
                }
            }
            return null;
        }

        private void FindPen()
        {
            m_PenDrive = FindPenDrive();
            ListRecordings();
        }

        /// <summary>
        /// One ucMyRecording per activity that has a folder under the pen's Rec folder, listing the
        /// activity's labels whose recording is on the pen.
        /// </summary>
        internal void ListRecordings()
        {
            m_PenFiles = new Dictionary<cActivityPreview, List<cTitleFile>>();
            fp_Recordings.SuspendLayout();
            while (fp_Recordings.Controls.Count > 0)
                fp_Recordings.Controls[0].Dispose();
            bt_Backup.Enabled = bt_Restore.Enabled = m_PenDrive != null;
            lb_PenStatus.Text = m_PenDrive == null ? "No pen found." : "Pen: " + m_PenDrive;
            if (m_PenDrive != null)
            {
                Dictionary<string, List<string>> dFolders = m_Helper.IndexDirectories(m_PenDrive);
                List<cActivityPreview> lOnPen = new List<cActivityPreview>();
                foreach (cActivityPreview ap in m_Activities.Values)
                {
                    if (ap.SFolderName != null && dFolders.ContainsKey(ap.SFolderName))
                        lOnPen.Add(ap);
                }
                int iNumber = 1;
                foreach (KeyValuePair<cActivityPreview, List<cTitleFile>> kv in m_Helper.GetActivityfiles(lOnPen, m_PenDrive))
                {
                    List<cTitleFile> lFound = kv.Value.FindAll(t => File.Exists(t.FileLocation));
                    m_PenFiles.Add(kv.Key, lFound);
                    ucMyRecording uc = new ucMyRecording(kv.Key, lFound, iNumber++);
                    // Raised from the control's own click handler, so the list is rebuilt after it returns.
                    uc.RefreshTitles += (s, e) => BeginInvoke((MethodInvoker)ListRecordings);
                    fp_Recordings.Controls.Add(uc);
                }
                lb_PenStatus.Text += "  (" + m_PenFiles.Values.Count(l => l.Count > 0) + " activities with recordings)";
            }
            fp_Recordings.ResumeLayout();
        }

        /// <summary>
        /// Zips the pen's listed recordings into the zip beside sFile and saves the project's description
        /// to sFile.
        /// </summary>
        internal void BackupPen(string sFile, string sName, string sNotes)
        {
            string sZip = Path.ChangeExtension(sFile, ".zip");
            cBackupRestore cBackup = new cBackupRestore(sName, m_PenFiles, DateTime.Now.ToShortDateString(), sNotes,
                Path.GetFileName(sZip), DateTime.Now.ToShortTimeString());
            m_Helper.ZipFiles(sZip, cBackup);
            m_Helper.ClassToXml(cBackup).Save(sFile);
        }

        /// <summary>
        /// Reads a back-up saved by BackupPen, unzips its zip and copies each recording back to its place
        /// on the pen.
        /// </summary>
        internal void RestorePen(string sFile)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(sFile);
            foreach (cBackupRestore cBackup in m_Helper.XMLToClass(doc))
            {
                string sDir = m_Helper.UnZipFiles(Path.Combine(Path.GetDirectoryName(Path.GetFullPath(sFile)), cBackup.SSaveFile), Path.GetTempPath());
                foreach (List<cTitleFile> lFiles in cBackup.ActivityFiles1.Values)
                {
                    foreach (cTitleFile t in lFiles)
                    {
                        // The zip keeps each file under its full path less the root; BrowseLocation is its place on the pen.
                        string sFrom = Array.Find(Directory.GetFiles(sDir, t.Filename, SearchOption.AllDirectories),
                            f => f.Replace('\\', '/').EndsWith(t.BrowseLocation.Replace('\\', '/'), StringComparison.OrdinalIgnoreCase));
                        string sTo = (m_PenDrive + t.BrowseLocation).Replace('\\', Path.DirectorySeparatorChar);
                        Directory.CreateDirectory(Path.GetDirectoryName(sTo));
                        File.Copy(sFrom, sTo, true);
                    }
                }
                Directory.Delete(sDir, true);
            }
            ListRecordings();
        }

        private void bt_Backup_Click(object sender, EventArgs e)
        {
            using (SaveFileDialog dlg = new SaveFileDialog { Filter = "ShareLINK back-up (*.xml)|*.xml", FileName = tb_ProjectName.Text })
            {
                if (dlg.ShowDialog(this) != DialogResult.OK)
                    return;
                try
                {
                    BackupPen(dlg.FileName, tb_ProjectName.Text, tb_ProjectNotes.Text);
                }
                catch (Exception ex)
                {
                    XtraMessageBox.Show("The back-up failed: " + ex.Message, "Back up", MessageBoxButtons.OK);
                }
            }
        }

        private void bt_Restore_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dlg = new OpenFileDialog { Filter = "ShareLINK back-up (*.xml)|*.xml" })
            {
                if (dlg.ShowDialog(this) != DialogResult.OK)
                    return;
                try
                {
                    RestorePen(dlg.FileName);
                }
                catch (Exception ex)
                {
                    XtraMessageBox.Show("The back-up could not be restored: " + ex.Message, "Restore", MessageBoxButtons.OK);
                }
            }
        }
    }
}
