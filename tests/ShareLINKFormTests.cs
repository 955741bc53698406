/*
 * Drives the main form against a local portal server serving a temporary folder with the Site XML
 * and an image. It then checks the categories, cards and packs the form lists and the activity tab
 * it opens, and tests the helper's XML readers on small inline documents. OnPortal owns the
 * server's lifetime and the folder around each check, and Find and Shown reach controls nested
 * inside panels and cards.
 */
using System;
using System.Configuration;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ShareLINK;
using Xunit;
using MainForm = ShareLINK.ShareLINK;

/// <summary>The main form against the portal stand-in, and the readers of the portal's XML pages.</summary>
public class ShareLINKFormTests
{
    /// <summary>
    /// Three activities, two in arts and one in music; only Paper birds has files, two of them,
    /// although its count attribute says 3, and the one pack belongs to arts. Every image path
    /// points at images/a.png, which OnPortal writes, and the &amp;amp; entity makes the first
    /// category's name Arts &amp; Crafts.
    /// </summary>
    const string Site = @"<site><users><user uid='1' name='ana' fullname='Ana Reis' institution='Escola Sul' country='Portugal' /></users>
  <categories>
    <category slug='arts' name='Arts &amp; Crafts' image='images/a.png' description='Make things, say how' />
    <category slug='music' name='Music' image='images/a.png' description='Sing and play' />
  </categories>
  <nodes>
    <node nid='5' category='arts' title='Paper birds' body='Fold a bird, then name its colour' image='images/a.png' rating='4' recfolder='ART01' start='1' end='4' count='3'>
      <file fid='1' uid='1' filename='a.zip' filepath='files/a.zip' filesize='1' description='x' />
      <file fid='2' uid='1' filename='b.zip' filepath='files/b.zip' filesize='1' description='y' />
    </node>
    <node nid='6' category='arts' title='Clay pots' body='Tell how the pot was made' image='images/a.png' rating='3' recfolder='ART02' start='5' end='8' count='3' />
    <node nid='7' category='music' title='Songs' body='Sing the song of the label' image='images/a.png' rating='5' recfolder='MUS01' start='9' end='12' count='3' />
  </nodes>
  <packs><pack category='arts' name='Arts pack 1' filepath='packs/arts 1.ap4' /></packs>
  <uploads /></site>";

    /// <summary>
    /// Searches depth first: a child is returned if it is a T, otherwise its own descendants are
    /// searched before the next sibling, so the first match in that order wins and null means none
    /// at any depth.
    /// </summary>
    internal static T Find<T>(Control parent) where T : Control
    {
        foreach (Control c in parent.Controls)
        {
            T found = c as T ?? Find<T>(c);
            if (found != null)
                return found;
        }
        return null;
    }

    static string Shown(Control card, string name)
    {
        // Controls.Find with true searches all descendants by control name; taking [0] makes a
        // missing control fail the test with an index exception.
        return card.Controls.Find(name, true)[0].Text;
    }

    // Starts the portal stand-in with Site on the PortalUri setting's port and shows a main form that reads it.
    static void OnPortal(Action<MainForm> check)
    {
        // A random folder under the temp path keeps runs apart.
        string data = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        Directory.CreateDirectory(Path.Combine(data, "images"));
        File.WriteAllText(Path.Combine(data, "site.xml"), Site);
        using (Bitmap image = new Bitmap(8, 8))
            image.Save(Path.Combine(data, "images", "a.png"), System.Drawing.Imaging.ImageFormat.Png);
        Portal.Portal portal = new Portal.Portal(data, "ShareLINKDomainName", "YOUR_API_KEY");
        // The port comes from the PortalUri setting, so the server listens where the form reads.
        portal.Start(new Uri(ConfigurationManager.AppSettings["PortalUri"]).Port);
        try
        {
            using (MainForm form = new MainForm())
            {
                form.Show();
                // DoEvents lets the shown form handle its pending messages before the checks run.
                Application.DoEvents();
                check(form);
            }
        }
        finally
        {
            // In finally, so the portal stops and the folder is deleted even when a check throws.
            portal.Stop();
            Directory.Delete(data, true);
        }
    }

    [Fact]
    public void MainForm_ListsThePortalsCategoriesAndTheChosenCategorysCardsAndPacks()
    {
        OnPortal(form =>
        {
            TabPage page = form.tabMain.TabPages[0];
            ListBox categories = Find<ListBox>(page);
            Assert.Equal(new[] { "Arts & Crafts", "Music" }, categories.Items.Cast<cCategories>().Select(c => c.SCategoryName));
            // m_Activities holds every activity in document order, not only the selected
            // category's.
            Assert.Equal(new[] { "Paper birds", "Clay pots", "Songs" }, form.m_Activities.Keys);

            Control[] cards = Find<FlowLayoutPanel>(page).Controls.Cast<Control>().ToArray();
            Assert.Equal(new[] { "Paper birds", "Clay pots" }, cards.Select(c => Shown(c, "gc_Activity")));
            Assert.Equal("Fold a bird, then name its colour", Shown(cards[0], "tb_Description"));
            // Paper birds shows 2, the number of its file elements, not its count attribute of 3.
            Assert.Equal("2", Shown(cards[0], "lb_FilesAvailable"));
            Assert.NotNull(((PictureBox)cards[0].Controls.Find("pb_ActivityImage", true)[0]).Image);
            ListViewItem pack = Find<ListView>(page).Items.Cast<ListViewItem>().Single();
            Assert.Equal(new[] { "Arts pack 1", "arts 1.ap4" }, new[] { pack.SubItems[0].Text, pack.SubItems[1].Text });

            // Choosing Music replaces the cards with its one activity and leaves no packs, since
            // no pack names music.
            categories.SelectedIndex = 1;
            Application.DoEvents();
            Assert.Equal(new[] { "Songs" }, Find<FlowLayoutPanel>(page).Controls.Cast<Control>().Select(c => Shown(c, "gc_Activity")));
            Assert.Empty(Find<ListView>(page).Items);
        });
    }

    [Fact]
    public void ViewActivityOnACard_ShowsTheActivitysTitleBodyImageAndSharedFilesWithTheirAuthors()
    {
        OnPortal(form =>
        {
            // A failed load shows a message box: it is closed, so the test fails instead of waiting on it.
            Timer close = new Timer { Interval = 200 };
            // Every 200 ms the timer closes any modal form, so a message box raised during the
            // click cannot block the test.
            close.Tick += (s, e) => Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList().ForEach(f => f.Close());
            close.Start();
            Control card = Find<FlowLayoutPanel>(form.tabMain.TabPages[0]).Controls[0];
            ((Button)card.Controls.Find("bt_ViewActivity", true)[0]).PerformClick();
            close.Dispose();
            Application.DoEvents();
            TabPage shown = form.tabMain.SelectedTab;
            Assert.Equal("Activity", shown.Text);
            Assert.Equal("Paper birds", shown.Controls[2].Text);
            Assert.Equal("Fold a bird, then name its colour", Find<TextBox>(shown).Text);
            Assert.NotNull(Find<PictureBox>(shown).Image);
            // Each file row is joined with "|" as file name, description, uploader's full name,
            // institution, country and size, then sorted so row order does not matter.
            Assert.Equal(new[] { "a.zip|x|Ana Reis|Escola Sul|Portugal|1", "b.zip|y|Ana Reis|Escola Sul|Portugal|1" }, Find<ListView>(shown).Items.Cast<ListViewItem>()
                .Select(i => string.Join("|", i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(c => c.Text))).OrderBy(t => t));
        });
    }

    [Fact]
    public void MainForm_WithNoPortalRunning_SaysSoAndListsNothing()
    {
        // No portal is started here, and the form is built but never shown.
        using (MainForm form = new MainForm())
        {
            Assert.Empty(form.m_Categories);
            Assert.Empty(Find<ListBox>(form.tabMain.TabPages[0]).Items);
            Assert.StartsWith("The portal could not be read", Find<StatusStrip>(form).Items[0].Text);
        }
    }

    [Fact]
    public void XMLToCategories_DecodesValuesAndGivesEmptyTextForAMissingElement()
    {
        // Values are URL-encoded: "+" decodes to a space and %26 to "&", so the category is keyed
        // by Arts & Crafts; the missing description becomes "".
        cCategories c = new cHelper().XMLToCategories(
            "<Categories><Category><Name>Arts+%26+Crafts</Name><Image>http%3A%2F%2Fh%2Fa.png</Image><weburl>arts</weburl></Category></Categories>")["Arts & Crafts"];
        Assert.Equal("http://h/a.png", c.SImageLocation);
        Assert.Equal("", c.Sdescription);
    }

    [Fact]
    public void XMLToActivityList_CountsDecodedUploadsTreatsMissingOnesAsNoneAndKeepsTheFirstOfATitle()
    {
        const string numbers = "<Starting_Value>1</Starting_Value><Ending_Number>4</Ending_Number><NumberofFiles>3</NumberofFiles>";
        var activities = new cHelper().XMLToActivityList("<nodes>"
            + "<node><Title>Paper+birds</Title><Nid>5</Nid><FileUploads>a.zip%2Cb.zip</FileUploads>" + numbers + "</node>"
            + "<node><Title>Clay</Title><Nid>6</Nid>" + numbers + "</node>"
            + "<node><Title>Paper+birds</Title><Nid>9</Nid>" + numbers + "</node></nodes>");
        // The third node repeats the title Paper birds, so it is dropped and Nid 5 is kept;
        // FileUploads decodes to a.zip,b.zip and counts 2, not NumberofFiles 3, and Clay without
        // uploads counts 0.
        Assert.Equal(new[] { "Paper birds", "Clay" }, activities.Keys);
        Assert.Equal(5, activities["Paper birds"].INodeId);
        Assert.Equal(2, activities["Paper birds"].INumberofFiles);
        Assert.Equal(0, activities["Clay"].INumberofFiles);
        Assert.Equal("", activities["Clay"].SDescription);
    }

    [Fact]
    public void XMLToAp4_DecodesValuesAndGivesEmptyTextForAMissingElement()
    {
        var packs = new cHelper().XMLToAp4("<nodes><Categories><Category>Arts+pack</Category><FileName>arts%201.ap4</FileName></Categories></nodes>");
        // Keyed by the decoded category; %20 in the file name becomes a space and the missing
        // location becomes "".
        Assert.Equal("arts 1.ap4", packs["Arts pack"].SFileName);
        Assert.Equal("", packs["Arts pack"].SFileLocation);
    }
}
