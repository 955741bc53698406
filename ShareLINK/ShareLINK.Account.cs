/*
 * Builds two tab pages of the main window and handles their buttons. The Activity tab is filled by
 * ViewActivity when a card asks for one. The Account tab logs in, registers a portal user and
 * uploads recordings. Each action goes through the shared m_Helper. The upload lists read
 * m_PenFiles, which the pen part rebuilds whenever the pen is found again. Portal failures are
 * caught and shown to the user rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace ShareLINK
{
    /// <summary>
    /// The account part of the main window: the "Activity" tab shows the activity a card's "View Activity"
    /// asked for (LoadActivity: title, body, image and the shared files with their authors); the "Account" tab
    /// logs in (s_UserName, s_Password on the helper), registers a new portal user and uploads recordings of one
    /// activity from the pen (ZipFiles, UploadToSite, SendMail).
    /// </summary>
    public partial class ShareLINK
    {
        private TabPage tp_Activity, tp_Account;
        private Label lb_ActivityTitle, lb_LoggedIn;
        private TextBox tb_ActivityBody, tb_RegisterAnswer, tb_LoginName, tb_LoginPassword, tb_UploadDescription;
        private PictureBox pb_ActivityImage;
        private ListView lv_ActivityFiles;
        /// <summary>
        /// One text box per register field, keyed by the field name the portal is sent.
        /// </summary>
        private Dictionary<string, TextBox> d_RegisterFields = new Dictionary<string, TextBox>();
        private ComboBox cb_RegisterRole, cb_UploadActivity, cb_UploadLanguage;
        private CheckedListBox clb_UploadRecordings;

        partial void InitializeAccount()
        {
            this.tp_Activity = new TabPage("Activity");
            this.lb_ActivityTitle = new Label { Dock = DockStyle.Top, Height = 36, Font = new Font(this.Font.FontFamily, 14f, FontStyle.Bold), Padding = new Padding(6, 6, 6, 0) };
            this.pb_ActivityImage = new PictureBox { Dock = DockStyle.Left, Width = 160, SizeMode = PictureBoxSizeMode.Zoom };
            this.tb_ActivityBody = new TextBox { Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical };
            this.lv_ActivityFiles = new ListView { Dock = DockStyle.Bottom, Height = 260, View = View.Details, FullRowSelect = true };
            // File and Description get 220 pixels, the four other columns 130.
            foreach (string sColumn in new string[] { "File", "Description", "Author", "Institution", "Country", "Size" })
                this.lv_ActivityFiles.Columns.Add(sColumn, sColumn == "File" || sColumn == "Description" ? 220 : 130);
            // Docking is laid out from the last added control back, so the Fill panel is added
            // first and takes what the bottom list and top title leave.
            Panel pnTop = new Panel { Dock = DockStyle.Fill };
            pnTop.Controls.Add(this.tb_ActivityBody);
            pnTop.Controls.Add(this.pb_ActivityImage);
            this.tp_Activity.Controls.Add(pnTop);
            this.tp_Activity.Controls.Add(this.lv_ActivityFiles);
            this.tp_Activity.Controls.Add(this.lb_ActivityTitle);

            this.tp_Account = new TabPage("Account");
            FlowLayoutPanel fpAccount = new FlowLayoutPanel { Dock = DockStyle.Fill, AutoScroll = true };
            this.tb_LoginName = new TextBox { Width = 200 };
            this.tb_LoginPassword = new TextBox { Width = 200, UseSystemPasswordChar = true };
            this.lb_LoggedIn = new Label { AutoSize = true, Text = "Not logged in." };
            // Group pairs labels with controls by position, so the two empty labels sit beside the
            // button and the status label.
            fpAccount.Controls.Add(Group("Log in", new Control[] { this.tb_LoginName, this.tb_LoginPassword, Action("Log in", this.bt_Login_Click), this.lb_LoggedIn },
                "User name", "Password", "", ""));

            // Only the password box hides its text.
            foreach (string sField in new string[] { "username", "password", "email", "fullname", "instituition" })
                d_RegisterFields[sField] = new TextBox { Width = 200, UseSystemPasswordChar = sField == "password" };
            this.cb_RegisterRole = new ComboBox { Width = 200, DropDownStyle = ComboBoxStyle.DropDownList };
            this.cb_RegisterRole.Items.AddRange(new object[] { "teacher", "student" });
            this.cb_RegisterRole.SelectedIndex = 0;
            this.tb_RegisterAnswer = new TextBox { Size = new Size(200, 80), Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical };
            // Labels are matched by position, so their order must follow d_RegisterFields.Values,
            // then the role box, the button and the answer box.
            fpAccount.Controls.Add(Group("Register", d_RegisterFields.Values.Cast<Control>().Concat(new Control[] { this.cb_RegisterRole, Action("Register", this.bt_Register_Click), this.tb_RegisterAnswer }).ToArray(),
                "User name", "Password", "E-mail", "Full name", "Institution", "Role", "", "Answer"));

            // The items are cActivityPreview objects from m_PenFiles, shown by their SName.
            this.cb_UploadActivity = new ComboBox { Width = 200, DropDownStyle = ComboBoxStyle.DropDownList, DisplayMember = "SName" };
            this.cb_UploadActivity.SelectedIndexChanged += new EventHandler(this.cb_UploadActivity_SelectedIndexChanged);
            // The items are cTitleFile recordings, shown by FileLabel; one click checks or
            // unchecks them.
            this.clb_UploadRecordings = new CheckedListBox { Width = 200, Height = 100, DisplayMember = "FileLabel", CheckOnClick = true };
            this.tb_UploadDescription = new TextBox { Width = 200 };
            this.cb_UploadLanguage = new ComboBox { Width = 200 };
            this.cb_UploadLanguage.Items.AddRange(new object[] { "English", "Portuguese", "Spanish", "French", "German" });
            this.cb_UploadLanguage.SelectedIndex = 0;
            fpAccount.Controls.Add(Group("Upload recordings", new Control[] { this.cb_UploadActivity, this.clb_UploadRecordings, this.tb_UploadDescription, this.cb_UploadLanguage, Action("Upload", this.bt_Upload_Click) },
                "Activity", "Recordings", "Description", "Language", ""));
            this.tp_Account.Controls.Add(fpAccount);

            this.tabMain.TabPages.Add(this.tp_Activity);
            this.tabMain.TabPages.Add(this.tp_Account);
            // The activity list is rebuilt each time the Account tab is opened, since m_PenFiles
            // changes whenever the pen is plugged in or out.
            this.tabMain.SelectedIndexChanged += (s, e) => { if (tabMain.SelectedTab == tp_Account) FillUploadActivities(); };
        }

        private static Button Action(string sText, EventHandler click)
        {
            Button bt = new Button { Text = sText, AutoSize = true };
            bt.Click += click;
            return bt;
        }

        /// <summary>A group box holding one labelled row per control.</summary>
        private static GroupBox Group(string sTitle, Control[] controls, params string[] labels)
        {
            // Two columns: the label in column 0 and the control in column 1 of the same row.
            TableLayoutPanel tl = new TableLayoutPanel { Location = new Point(8, 20), ColumnCount = 2, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink };
            for (int i = 0; i < controls.Length; i++)
            {
                // labels must have at least as many entries as controls, or this index runs past
                // its end.
                tl.Controls.Add(new Label { Text = labels[i], AutoSize = true, Anchor = AnchorStyles.Left }, 0, i);
                tl.Controls.Add(controls[i], 1, i);
            }
            GroupBox gb = new GroupBox { Text = sTitle, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, Margin = new Padding(8) };
            gb.Controls.Add(tl);
            return gb;
        }

        partial void ViewActivity(int nid)
        {
            try
            {
                // Asks the portal for the node with this id; a failure is shown in the catch below
                // and leaves the tab as it was.
                cActivityDetails activity = m_Helper.LoadActivity(nid);
                lb_ActivityTitle.Text = activity.STitle;
                tb_ActivityBody.Text = activity.SBody;
                // Clears the old picture first, so an activity with an empty image location shows
                // none.
                pb_ActivityImage.Image = null;
                if (activity.SImageLocation != "")
                    pb_ActivityImage.Load(activity.SImageLocation);
                lv_ActivityFiles.Items.Clear();
                // Descriptions store their parts joined by " LguSeperatr ", which is shown here as
                // " - ".
                foreach (cFile file in activity.DFiles.Values)
                    lv_ActivityFiles.Items.Add(new ListViewItem(new string[] { file.SFileName, file.SFileDescription.Replace(" LguSeperatr ", " - "), file.SUserName, file.Instituition1, file.SCountry, file.SFilesize }));
                // Switches to the Activity tab only once all of it has been filled.
                tabMain.SelectedTab = tp_Activity;
            }
            catch (Exception ex)
            {
                XtraMessageBox.Show("The activity could not be loaded: " + ex.Message, "View activity", MessageBoxButtons.OK);
            }
        }

        private void bt_Login_Click(object sender, EventArgs e)
        {
            // The helper keeps these credentials and uses them for its portal calls.
            m_Helper.s_UserName = tb_LoginName.Text;
            m_Helper.s_Password = tb_LoginPassword.Text;
            try
            {
                IDrupalServices drupal;
                // The helper connects and logs in; the proxy it hands back is not used here.
                Drupal user = m_Helper.DrupalServices(out drupal);
                // A null sessid means the portal turned the login down, while an exception means
                // it could not be reached.
                lb_LoggedIn.Text = user.sessid == null ? "Not logged in." : "Logged in as " + user.user.name + ".";
                if (user.sessid == null)
                    XtraMessageBox.Show("The portal did not accept this user name and password.", "Log in", MessageBoxButtons.OK);
            }
            catch (Exception ex)
            {
                XtraMessageBox.Show("The portal could not be reached: " + ex.Message, "Log in", MessageBoxButtons.OK);
            }
        }

        private void bt_Register_Click(object sender, EventArgs e)
        {
            // Turns the field boxes into field name and text pairs, e.g. "username" and "email",
            // the form that Register sends.
            Dictionary<string, string> d_Values = d_RegisterFields.ToDictionary(kv => kv.Key, kv => kv.Value.Text);
            // The role goes as user_roles with the text "teacher" or "student".
            d_Values["user_roles"] = cb_RegisterRole.Text;
            try
            {
                tb_RegisterAnswer.Text = "Portal's answer: " + m_Helper.Register(d_Values);
            }
            catch (Exception ex)
            {
                tb_RegisterAnswer.Text = "The portal could not be reached: " + ex.Message;
            }
        }

        /// <summary>The activities that have recordings on the pen (the pen part's m_PenFiles).</summary>
        private void FillUploadActivities()
        {
            // Remembers the chosen activity, so it can stay selected if the pen still has it after
            // the list is filled again.
            object selected = cb_UploadActivity.SelectedItem;
            cb_UploadActivity.Items.Clear();
            // Only activities with a folder on the pen are listed, including any with no
            // recordings found.
            cb_UploadActivity.Items.AddRange(m_PenFiles.Keys.ToArray());
            // Setting SelectedItem again raises SelectedIndexChanged, which fills the recordings
            // list anew.
            if (selected != null && cb_UploadActivity.Items.Contains(selected))
                cb_UploadActivity.SelectedItem = selected;
        }

        private void cb_UploadActivity_SelectedIndexChanged(object sender, EventArgs e)
        {
            clb_UploadRecordings.Items.Clear();
            // A null selection leaves the recordings list empty.
            cActivityPreview ap = cb_UploadActivity.SelectedItem as cActivityPreview;
            if (ap != null)
                clb_UploadRecordings.Items.AddRange(m_PenFiles[ap].ToArray());
            // All recordings start checked, so an upload takes every one unless the user unchecks
            // some.
            for (int i = 0; i < clb_UploadRecordings.Items.Count; i++)
                clb_UploadRecordings.SetItemChecked(i, true);
        }

        private void bt_Upload_Click(object sender, EventArgs e)
        {
            cActivityPreview ap = cb_UploadActivity.SelectedItem as cActivityPreview;
            List<cTitleFile> lChosen = clb_UploadRecordings.CheckedItems.Cast<cTitleFile>().ToList();
            // Both an activity and at least one checked recording are needed; otherwise nothing is
            // written or sent.
            if (ap == null || lChosen.Count == 0)
            {
                XtraMessageBox.Show("Choose an activity and at least one of its recordings.", "Upload", MessageBoxButtons.OK);
                return;
            }
            // The name is the activity's folder name plus a 14-digit local time stamp down to the
            // second, so two uploads of one activity in the same second get the same name.
            string sName = ap.SFolderName + "_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".zip";
            string sZip = Path.Combine(Path.GetTempPath(), sName);
            KeyValuePair<cActivityPreview, List<cTitleFile>> pair = new KeyValuePair<cActivityPreview, List<cTitleFile>>(ap, lChosen);
            try
            {
                // The zip is written to the temp folder first, then uploaded under sName to the
                // activity's node with the description and language text.
                m_Helper.ZipFiles(sZip, pair);
                m_Helper.UploadToSite(ap.INodeId, sZip, sName, tb_UploadDescription.Text, cb_UploadLanguage.Text);
                // SendMail takes a dictionary, so the one chosen activity goes as a single entry.
                m_Helper.SendMail(new Dictionary<cActivityPreview, List<cTitleFile>> { { pair.Key, pair.Value } });
                XtraMessageBox.Show(sName + " was uploaded to " + ap.SName + ".", "Upload", MessageBoxButtons.OK);
            }
            catch (Exception ex)
            {
                XtraMessageBox.Show("The upload failed: " + ex.Message, "Upload", MessageBoxButtons.OK);
            }
            finally
            {
                // Runs whether the upload worked or not; if the zip was never written, File.Delete
                // finds nothing and does nothing.
                File.Delete(sZip);
            }
        }
    }
}
