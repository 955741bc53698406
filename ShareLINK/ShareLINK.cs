/*
 * Builds the main window and fills it from the portal. At start it reads the category list and
 * then each category's activities, keeping them per category and in one list of all activities.
 * Choosing a category shows its activities as cards and reads its activity packs. A card's view
 * button hands the node id to the account part. Every portal read is caught, so a failed read
 * leaves that part empty with a message in the status bar.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace ShareLINK
{
    /// <summary>
    /// Main window. At start it reads the portal's categories and the activities of each; choosing a
    /// category shows its activities as preview cards and its activity packs. The account and pen parts
    /// add their own tab pages (ShareLINK.Account.cs, ShareLINK.Pen.cs).
    /// </summary>
    public partial class ShareLINK : Form
    {
        /// <summary>
        /// The one helper that all three parts use for the portal, zips and files.
        /// </summary>
        internal cHelper m_Helper = new cHelper();
        internal TabControl tabMain;
        internal Dictionary<string, cCategories> m_Categories = new Dictionary<string, cCategories>();
        /// <summary>
        /// All activities of every category, keyed by name; the pen part looks its folders up in
        /// here.
        /// </summary>
        internal Dictionary<string, cActivityPreview> m_Activities = new Dictionary<string, cActivityPreview>();
        /// <summary>
        /// Each category's activities, keyed by category name, for showing its cards.
        /// </summary>
        private Dictionary<string, Dictionary<string, cActivityPreview>> m_CategoryActivities = new Dictionary<string, Dictionary<string, cActivityPreview>>();
        private ListBox lb_Categories;
        private Label lb_Description;
        private FlowLayoutPanel fp_Activities;
        private ListView lv_Packs;
        private ToolStripStatusLabel sl_Status;

        public ShareLINK()
        {
            // The steps run in this order because LoadCategories fills controls made here, and the
            // pen part needs m_Activities filled before it lists recordings.
            InitializeComponent();
            LoadCategories();
            InitializeAccount();
            InitializePen();
        }

        partial void InitializeAccount();
        partial void InitializePen();
        partial void ViewActivity(int nid);

        internal string CategoryActivitiesUrl(cCategories c)
        {
            // A category whose SWebUrl is "science" gives "/activities.xml/science".
            return "/activities.xml/" + c.SWebUrl;
        }

        private void InitializeComponent()
        {
            this.tabMain = new TabControl();
            this.lb_Categories = new ListBox();
            this.lb_Description = new Label();
            this.fp_Activities = new FlowLayoutPanel();
            this.lv_Packs = new ListView();
            this.sl_Status = new ToolStripStatusLabel();
            TabPage tpActivities = new TabPage("Activities");
            Panel pnCategory = new Panel();
            Label lbPacks = new Label();
            StatusStrip ssMain = new StatusStrip();

            this.lb_Categories.Dock = DockStyle.Left;
            this.lb_Categories.Width = 200;
            this.lb_Categories.IntegralHeight = false;
            this.lb_Categories.DisplayMember = "SCategoryName";
            this.lb_Categories.SelectedIndexChanged += new EventHandler(this.lb_Categories_SelectedIndexChanged);

            this.lb_Description.Dock = DockStyle.Top;
            this.lb_Description.Height = 40;
            this.lb_Description.Padding = new Padding(6);

            this.fp_Activities.Dock = DockStyle.Fill;
            this.fp_Activities.AutoScroll = true;
            this.fp_Activities.FlowDirection = FlowDirection.TopDown;
            this.fp_Activities.WrapContents = false;

            lbPacks.Dock = DockStyle.Bottom;
            lbPacks.Height = 20;
            lbPacks.Text = "Activity packs";
            this.lv_Packs.Dock = DockStyle.Bottom;
            this.lv_Packs.Height = 120;
            this.lv_Packs.View = View.Details;
            this.lv_Packs.FullRowSelect = true;
            this.lv_Packs.Columns.Add("Activity", 220);
            this.lv_Packs.Columns.Add("File", 220);
            this.lv_Packs.Columns.Add("Location", 300);

            pnCategory.Dock = DockStyle.Fill;
            pnCategory.Controls.Add(this.fp_Activities);
            pnCategory.Controls.Add(this.lb_Description);
            pnCategory.Controls.Add(lbPacks);
            pnCategory.Controls.Add(this.lv_Packs);
            tpActivities.Controls.Add(pnCategory);
            tpActivities.Controls.Add(new Splitter { Dock = DockStyle.Left });
            tpActivities.Controls.Add(this.lb_Categories);

            this.tabMain.Dock = DockStyle.Fill;
            this.tabMain.TabPages.Add(tpActivities);
            ssMain.Items.Add(this.sl_Status);

            this.ClientSize = new Size(1000, 700);
            this.Controls.Add(this.tabMain);
            this.Controls.Add(ssMain);
            this.Text = "ShareLINK";
        }

        /// <summary>
        /// Reads the categories and each category's activities. A portal that cannot be reached or sends
        /// no list leaves them empty and says so in the status bar.
        /// </summary>
        private void LoadCategories()
        {
            try
            {
                m_Categories = m_Helper.XMLToCategories(m_Helper.getXML("/categories.xml"));
            }
            catch (Exception ex)
            {
                sl_Status.Text = "The portal could not be read: " + ex.Message;
                return;
            }
            // A category whose activities cannot be read is still listed, but shows no cards.
            foreach (cCategories c in m_Categories.Values)
            {
                try
                {
                    Dictionary<string, cActivityPreview> activities = m_Helper.XMLToActivityList(m_Helper.getXML(CategoryActivitiesUrl(c)));
                    m_CategoryActivities[c.SCategoryName] = activities;
                    foreach (cActivityPreview ap in activities.Values)
                        m_Activities[ap.SName] = ap;
                }
                catch (Exception ex)
                {
                    sl_Status.Text = "The activities of " + c.SCategoryName + " could not be read: " + ex.Message;
                }
                lb_Categories.Items.Add(c);
            }
            // Selecting the first category raises SelectedIndexChanged, which shows its cards and
            // reads its packs.
            if (lb_Categories.Items.Count > 0)
                lb_Categories.SelectedIndex = 0;
        }

        private void lb_Categories_SelectedIndexChanged(object sender, EventArgs e)
        {
            cCategories c = lb_Categories.SelectedItem as cCategories;
            if (c == null)
                return;
            lb_Description.Text = c.Sdescription;

            fp_Activities.SuspendLayout();
            // Disposing a card removes it from the panel, so the loop ends once the panel is
            // empty.
            while (fp_Activities.Controls.Count > 0)
                fp_Activities.Controls[0].Dispose();
            Dictionary<string, cActivityPreview> activities;
            if (m_CategoryActivities.TryGetValue(c.SCategoryName, out activities))
            {
                foreach (cActivityPreview ap in activities.Values)
                {
                    ucActivityPreviewsControl card = new ucActivityPreviewsControl(ap);
                    // The card gives the node id as an object, which is cast to int for
                    // ViewActivity.
                    card.bt_NodeIDViewActivity = (nid, ev) => ViewActivity((int)nid);
                    fp_Activities.Controls.Add(card);
                }
            }
            fp_Activities.ResumeLayout();

            lv_Packs.Items.Clear();
            // The packs are read from the portal again on each selection; a failure leaves the
            // list empty.
            try
            {
                foreach (cAp4File pack in m_Helper.XMLToAp4(m_Helper.getXML("/ap4files.xml/" + c.SWebUrl)).Values)
                    lv_Packs.Items.Add(new ListViewItem(new string[] { pack.SActivityName, pack.SFileName, pack.SFileLocation }));
            }
            catch (Exception ex)
            {
                sl_Status.Text = "The packs of " + c.SCategoryName + " could not be read: " + ex.Message;
            }
        }
    }
}
