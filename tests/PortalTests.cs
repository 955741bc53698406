/*
 * Each test gets its own copy of the portal data folder and a portal server on a free loopback
 * port, and cHelper objects are aimed at it by writing their private address field. The tests read
 * an activity, register and log in, zip, upload and mail a recording, and check that a wrong
 * password gets no session and a 401 fault. Dispose stops the server and deletes the copy.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using CookComputing.XmlRpc;
using ShareLINK;
using Xunit;

// View an activity, register, log in and upload through cHelper against a portal stand-in started here.
public class PortalTests : IDisposable
{
    /// <summary>
    /// xUnit creates a new instance for each test, so every test gets a fresh, uniquely named data
    /// folder and its own server.
    /// </summary>
    readonly string m_Data = Path.Combine(Path.GetTempPath(), "portal-" + Guid.NewGuid().ToString("N"));
    readonly global::Portal.Portal m_Portal;
    readonly string m_Uri;

    public PortalTests()
    {
        string dir = AppDomain.CurrentDomain.BaseDirectory;
        // Walks up from the test binaries to the folder holding Project.sln; if none is found,
        // GetDirectoryName reaches null and Path.Combine throws.
        while (!File.Exists(Path.Combine(dir, "Project.sln")))
            dir = Path.GetDirectoryName(dir);
        string source = Path.Combine(dir, "stubs", "Portal", "data");
        foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
        {
            // Keeps each file's path relative to the source data folder.
            string to = m_Data + file.Substring(source.Length);
            Directory.CreateDirectory(Path.GetDirectoryName(to));
            File.Copy(file, to);
        }
        // Binding to port 0 lets the system pick a free port; the listener is stopped so the
        // portal can bind it.
        TcpListener free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        int port = ((IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();
        m_Portal = new global::Portal.Portal(m_Data, "ShareLINKDomainName", "YOUR_API_KEY");
        m_Portal.Start(port);
        m_Uri = "http://127.0.0.1:" + port;
    }

    public void Dispose()
    {
        m_Portal.Stop();
        Directory.Delete(m_Data, true);
    }

    // The program reads the portal address from its PortalUri setting; here it is pointed at this test's stand-in.
    cHelper Helper(string user, string password)
    {
        cHelper helper = new cHelper { s_UserName = user, s_Password = password };
        // If the field is renamed, GetField returns null and SetValue throws
        // NullReferenceException.
        typeof(cHelper).GetField("sUri", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(helper, m_Uri);
        return helper;
    }

    [Fact]
    public void LoadActivity_GivesTitleImageAndFilesWithAuthors()
    {
        cActivityDetails activity = Helper(null, null).LoadActivity(1);
        Assert.Equal("Plant growth", activity.STitle);
        Assert.Equal(m_Uri + "/images/plants.png", activity.SImageLocation);
        // Keys are sorted because dictionary order is not fixed.
        Assert.Equal(new[] { "plants_class5.zip", "plants_tom.zip" }, activity.DFiles.Keys.OrderBy(k => k));
        cFile tom = activity.DFiles["plants_tom.zip"];
        // The description holds the text and the language joined by " LguSeperatr ", the same form
        // the upload test expects from its two arguments.
        Assert.Equal(new[] { "Tom Hughes", "Hill Primary", "United Kingdom", "Our bean plants LguSeperatr English", m_Uri + "/files/plants_tom.zip" },
            new[] { tom.SUserName, tom.Instituition1, tom.SCountry, tom.SFileDescription, tom.SFileLocation });
    }

    [Fact]
    public void Register_ThenLogInAsTheNewUser_AndTheSameNameTwiceIsRefused()
    {
        Dictionary<string, string> values = new Dictionary<string, string> { { "username", "ana" }, { "password", "s3cret" },
            { "email", "ana@school.example" }, { "fullname", "Ana Reis" }, { "instituition", "Escola Sul" }, { "user_roles", "teacher" } };
        // Register returns the new user's id on success, 3 here, which the login must then report
        // as uid.
        Assert.Equal("3", Helper(null, null).Register(values));
        IDrupalServices drupal;
        Drupal user = Helper("ana", "s3cret").DrupalServices(out drupal);
        Assert.Equal(new[] { "3", "ana", "ana@school.example" }, new[] { user.user.uid, user.user.name, user.user.mail });
        Assert.NotNull(user.sessid);
        // A second registration with the same values gets an error message back instead of an id.
        Assert.Contains("already taken", Helper(null, null).Register(values));
    }

    [Fact]
    public void UploadToSite_ThenLoadActivityListsTheFile_AndSendMailWritesTheMail()
    {
        string wav = Path.Combine(m_Data, "REC17.WAV");
        File.WriteAllBytes(wav, new byte[] { 1, 2, 3 });
        cActivityPreview ap = new cActivityPreview("Weather diary", 2, "", 0, "", "3", "Science", "SCI02", 17, 1, 24, 7);
        KeyValuePair<cActivityPreview, List<cTitleFile>> pair = new KeyValuePair<cActivityPreview, List<cTitleFile>>(ap,
            new List<cTitleFile> { new cTitleFile("", "REC17.WAV", "Introduction", wav, "Rec\\SCI02\\REC17.WAV") });
        string zip = Path.Combine(m_Data, "weather_up.zip");
        cHelper helper = Helper("maria", "pen123");
        Assert.True(helper.ZipFiles(zip, pair));
        Assert.True(helper.UploadToSite(2, zip, "weather_up.zip", "Monday", "Portuguese"));
        // The mail lands as a file in the data copy's mail folder, where the Single call below
        // expects it to be alone.
        Assert.True(helper.SendMail(new Dictionary<cActivityPreview, List<cTitleFile>> { { pair.Key, pair.Value } }));

        cFile uploaded = Helper(null, null).LoadActivity(2).DFiles["weather_up.zip"];
        Assert.Equal(new[] { "Maria Lopes", "Escola Nova", "Monday LguSeperatr Portuguese" }, new[] { uploaded.SUserName, uploaded.Instituition1, uploaded.SFileDescription });
        // The file served at the listed location is byte for byte the zip that was uploaded.
        Assert.Equal(File.ReadAllBytes(zip), new WebClient().DownloadData(uploaded.SFileLocation));
        string mail = File.ReadAllText(Directory.GetFiles(Path.Combine(m_Data, "mail")).Single());
        Assert.Contains("To: maria@school.example", mail);
        Assert.Contains("Category--ScienceActivity--Weather diary", mail);
    }

    [Fact]
    public void WrongPassword_LogInGivesNoSession_AndTheUploadIsRefused()
    {
        string zip = Path.Combine(m_Data, "files", "plants_tom.zip");
        cHelper helper = Helper("maria", "wrong");
        IDrupalServices drupal;
        Assert.Null(helper.DrupalServices(out drupal).sessid);
        // The upload fails with an XML-RPC fault rather than returning false, and no sites folder
        // is created.
        XmlRpcFaultException fault = Assert.Throws<XmlRpcFaultException>(() => helper.UploadToSite(1, zip, "again.zip", "x", "English"));
        Assert.Equal(401, fault.FaultCode);
        Assert.False(Directory.Exists(Path.Combine(m_Data, "sites")));
    }
}
