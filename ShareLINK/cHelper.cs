/*
 * Helpers for a desktop client that turn numbered WAV recordings on a drive into labelled activity
 * file lists, talk to a web portal over XML-RPC and plain XML URLs, and pack recordings into zip
 * archives for backup, restore and upload. Every authenticated portal call follows the same path:
 * DrupalServices opens a fresh session and logs in with s_UserName and s_Password. The call then
 * signs "timestamp;domain;nonce;method" with GetHMAC and passes all four values together with the
 * session id. An upload chains UploadFile, GetNode, GetFileData and LinkToNode, and each step logs
 * in on its own. Backups leave through ClassToXml with URL-encoded text and come back through
 * XMLToClass, where CheckXml decodes it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.IO;
using System.Security.Cryptography;
using System.Xml;
using System.Xml.Serialization;
using XmlRpc = CookComputing.XmlRpc;

namespace ShareLINK
{
    internal class cHelper
    {
        /// <summary>
        /// Login credentials read by DrupalServices on every authenticated call, so both must be
        /// set before NodeLoad, UploadToSite, SendMail or any other method that logs in.
        /// </summary>
        internal string s_UserName, s_Password;


        #region Public_Methods
        /// <summary>
        /// Builds the expected recording list for one activity from its start file number and file
        /// count, placing each REC&lt;n&gt;.WAV in a three-level folder tree derived from n.
        /// </summary>
        public List<cTitleFile> LabelNumbers(cActivityPreview cp, string DriveName)
        {
            int StartNumber = Convert.ToInt32(cp.IStartFile);
            int iNoofFiles = cp.INoofFiles;
            int INumber = Convert.ToInt32(cp.IStartFile);
            string prefix = "Label ";
            string sFolderName = cp.SFolderName;

            List<cTitleFile> titlefiles = new List<cTitleFile>();

            // The loop bound is inclusive, so the list holds INoofFiles + 1 entries. For example,
            // start 100 with 3 files yields REC100 to REC103, which is four entries.
            int iLastWord = StartNumber + iNoofFiles;
            int Value = 1;
            for (int i = StartNumber; i <= iLastWord; i++)
            {
                string number;
                // The first entry is always labelled "Introduction" and the following ones "Label
                // 2", "Label 3" and so on, because Value keeps counting from 1 across all entries.
                if (prefix != null && Value == 1)
                {
                    number = "Introduction";
                }
                else
                {
                    if (prefix != null)
                        number = prefix + Value.ToString();
                    else
                        number = i.ToString();
                }

                string FileName = "REC" + INumber.ToString() + ".WAV";
                int FirstPath = INumber;
                // Each folder level rounds the file number down to a multiple of 16, 256 and 4096
                // in turn. For n = 4660: 4660 becomes 4656, then 4608, then 4096, giving
                // Rec4096\Rec4608\Rec4656\REC4660.WAV.
                int DivisiblebyFirst = upperDivisible(FirstPath, 16);
                int DivisiblebySecond = upperDivisible(DivisiblebyFirst, 256);
                int DivisiblebyThird = upperDivisible(DivisiblebySecond, 4096);

                // fullpath is prefixed with DriveName, while FileLocation stays relative to it.
                // ZipFiles adds FileLocation, so the archive keeps the Rec\... folder structure.
                string fullpath = DriveName + "Rec\\" + sFolderName + "\\Rec" + DivisiblebyThird + "\\Rec" + DivisiblebySecond + "\\Rec" + DivisiblebyFirst + "\\" + FileName;
                string FileLocation = "Rec\\" + sFolderName + "\\Rec" + DivisiblebyThird + "\\Rec" + DivisiblebySecond + "\\Rec" + DivisiblebyFirst + "\\" + FileName;

                cTitleFile titlefile = new cTitleFile("", FileName, number, fullpath, FileLocation);
                titlefiles.Add(titlefile);
                INumber = INumber + 1;
                Value += 1;
            }
            return titlefiles;
        }

        /// <summary>
        /// Returns the largest multiple of i_divisor that does not exceed i_dividend when both are
        /// positive. For example, (37, 16) gives 32 and (32, 16) gives 32. Integer division
        /// truncates toward zero, so a negative dividend rounds toward zero, and a zero divisor
        /// throws DivideByZeroException.
        /// </summary>
        public static int upperDivisible(int i_dividend, int i_divisor)
        {
            int upperdivisible = 0;

            if (i_dividend % i_divisor == 0)
            {// if divisible return the same number 
                upperdivisible = i_dividend;
            }
            else
            {   // otherwise return the multiple of the divisor just below it
                int quotient = i_dividend / i_divisor;
                upperdivisible = quotient * i_divisor;
            }
            return upperdivisible;
        }
        /// <summary>
        /// Finds the "Rec" folder directly under path and maps each of its first-level folders to
        /// the full paths of the .wav files found beneath that folder.
        /// </summary>
        public Dictionary<string, List<string>> IndexDirectories(string path)
        {
            DirectoryInfo[] firstlevel = null;
            // The shared static map is replaced on every call. Maps returned by earlier calls stay
            // intact, but the static AddFile and AddDirectory always write into the newest one.
            l_tempPenTitles = new Dictionary<string, List<string>>();

            DirectoryInfo d = new DirectoryInfo(path);
            foreach (DirectoryInfo parentdir in d.GetDirectories())
            {
                // The match ignores case. If several folders match on a case-sensitive file
                // system, the last one enumerated wins. If none matches, an empty map is returned.
                if (String.Equals(parentdir.Name, "Rec", StringComparison.OrdinalIgnoreCase))
                {
                    firstlevel = parentdir.GetDirectories();
                }
            }
            if (firstlevel != null)
            {
                foreach (DirectoryInfo di in firstlevel)
                {
                    // The first-level folder name is the map key that every file found deeper in
                    // that folder is filed under.
                    cHelper.AddDirectory(di, di.Name);
                }
            }

            return l_tempPenTitles;
        }



        /// <summary>
        /// Appends each .wav file in dir (any letter case) to the masterfolder entry. The entry is
        /// created only when the first file is found, so folders without recordings get no key.
        /// </summary>
        public static void AddFile(DirectoryInfo dir, string masterfolder)
        {
            foreach (FileInfo file in dir.GetFiles().Where(f => string.Equals(f.Extension, ".wav", StringComparison.OrdinalIgnoreCase)))
            {
                if (l_tempPenTitles.ContainsKey(masterfolder))
                {
                    l_tempPenTitles[masterfolder].Add(file.FullName);
                }
                else
                {
                    List<string> files = new List<string>();
                    files.Add(file.FullName);
                    l_tempPenTitles.Add(masterfolder, files);
                }
            }
        }

        /// <summary>
        /// Walks every subfolder of dir at any depth. AddFile is called only for subfolders, so
        /// .wav files lying directly in the first-level folder passed by IndexDirectories are not
        /// collected.
        /// </summary>
        public static void AddDirectory(DirectoryInfo dir, string masterfolder)
        {
            foreach (DirectoryInfo subDir in dir.GetDirectories())
            {
                AddFile(subDir, masterfolder);
                AddDirectory(subDir, masterfolder);
            }
        }

        public string getXML(string URL)
        {
            // URL is appended to the configured portal base address with no separator, so it must
            // begin with "/" when the base lacks a trailing slash.
            string sFullUrl = sUri + URL;
            XmlDocument doc = new XmlDocument();
            try
            {
                XmlReaderSettings settings = new XmlReaderSettings();
                // With DtdProcessing.Ignore, any DOCTYPE in the fetched document is skipped
                // instead of being processed or rejected.
                settings.DtdProcessing = DtdProcessing.Ignore;
                using (XmlReader reader = XmlReader.Create(sFullUrl, settings))
                {
                    doc.Load(reader);
                }
            }
            catch (XmlException ex)
            {
                System.Console.WriteLine(ex.Message);
                // Parse errors are written to the console and then rethrown unchanged. Network
                // errors are not caught here.
                throw;
            }
            // The loaded document is written back out as a string, so callers get the portal's XML
            // as text for the XMLTo* parsers.
            StringWriter sw = new StringWriter();
            XmlTextWriter xw = new XmlTextWriter(sw);
            doc.WriteTo(xw);
            return sw.ToString();
        }

        /// <summary>
        /// Builds one cCategories per "Category" element anywhere in the document, keyed by its
        /// Name child. Missing children become empty strings through CheckXml.
        /// </summary>
        public Dictionary<string, cCategories> XMLToCategories(string XML)
        {
            Dictionary<string, cCategories> categories = new Dictionary<string, cCategories>();
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(XML);
            XmlNodeList nodeList = doc.GetElementsByTagName("Category");
            foreach (XmlNode xNode in nodeList)
            {
                string Name = CheckXml(xNode, "Name");
                string Image = CheckXml(xNode, "Image");
                string WebUrl = CheckXml(xNode, "weburl");
                string Description = CheckXml(xNode, "description");
                // Dictionary.Add throws ArgumentException when two categories share a Name,
                // including two with an empty name.
                categories.Add(Name, new cCategories(Name, Image, WebUrl, Description));
            }
            return categories;
        }

        public Dictionary<string, cAp4File> XMLToAp4(string XML)
        {
            Dictionary<string, cAp4File> ap4Files = new Dictionary<string, cAp4File>();
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(XML);
            XmlNodeList nodeList = doc.GetElementsByTagName("Categories");
            foreach (XmlNode xNode in nodeList)
            {
                string Category = CheckXml(xNode, "Category");
                string FileLocation = CheckXml(xNode, "FileLocation");
                string FileName = CheckXml(xNode, "FileName");
                // Keyed by the Category child, so a repeated category value throws on Add.
                ap4Files.Add(Category, new cAp4File(Category, FileName, FileLocation));
            }
            return ap4Files;
        }

        /// <summary>
        /// Parses every "node" element into a cActivityPreview keyed by Title. Numeric children go
        /// through Convert.ToInt32, which throws FormatException on the empty string CheckXml
        /// returns for a missing or blank element.
        /// </summary>
        public Dictionary<string, cActivityPreview> XMLToActivityList(string XML)
        {
            Dictionary<string, cActivityPreview> activities = new Dictionary<string, cActivityPreview>();
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(XML);
            XmlNodeList nodeList = doc.GetElementsByTagName("node");
            foreach (XmlNode xNode in nodeList)
            {
                string Title = CheckXml(xNode, "Title");
                string Body = CheckXml(xNode, "Body");
                int Nid = Convert.ToInt32(CheckXml(xNode, "Nid"));
                string FileUploads = CheckXml(xNode, "FileUploads");
                int NoofUploads = 0;
                // The upload count is the number of comma-separated parts. "a.wav,b.wav" gives 2,
                // and an empty value gives 0.
                if (!string.IsNullOrEmpty(FileUploads))
                {
                    string[] uploads = FileUploads.Split(new char[] { ',' });
                    NoofUploads = uploads.Length;
                }
                string Term = CheckXml(xNode, "Term");
                string Value = CheckXml(xNode, "Value");
                string AttachedImages = CheckXml(xNode, "AttachedImages");
                string Recfolder = CheckXml(xNode, "Recfolder");
                int StartingValue = Convert.ToInt32(CheckXml(xNode, "Starting_Value"));
                int EndingNumber = Convert.ToInt32(CheckXml(xNode, "Ending_Number"));
                int NumberofFiles = Convert.ToInt32(CheckXml(xNode, "NumberofFiles"));
                // When titles repeat, only the first node is kept and later ones are ignored.
                if (!activities.ContainsKey(Title))
                {
                    activities.Add(Title, new cActivityPreview(Title, Nid, Body, NoofUploads, AttachedImages, Value, Term, Recfolder, StartingValue, 1, EndingNumber, NumberofFiles));
                }
            }
            return activities;
        }

        /// <summary>
        /// Returns the URL-decoded text of the first child matching sElementName, or "" when none
        /// exists. For example, "Hello+World%21" comes back as "Hello World!".
        /// </summary>
        public string CheckXml(XmlNode xNode, string sElementName)
        {
            object element = xNode.SelectSingleNode(sElementName);
            return element != null ? System.Web.HttpUtility.UrlDecode(xNode.SelectSingleNode(sElementName).InnerText) : "";
        }

        public string GetUnixTimestamp()
        {
            // Whole seconds since 1970-01-01. Convert.ToUInt64 rounds the fractional seconds to
            // the nearest integer. This value is both signed into the HMAC and sent alongside it,
            // so the two must come from the same call.
            return Convert.ToString(Convert.ToUInt64((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0)).TotalSeconds));
        }

        /// <summary>
        /// Builds a random string of length characters for request signing. A length of zero or
        /// less gives an empty string.
        /// </summary>
        public string GetNonce(int length)
        {
            string allowedChars = "abcdefghijkmnopqrstuvwxyzABCDEFGHJKLMNPQRSTUVWXYZ23456789";
            StringBuilder nonce = new StringBuilder();
            byte[] randomBytes = new byte[4];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                for (int i = 0; i < length; i++)
                {
                    rng.GetBytes(randomBytes);
                    uint randomValue = BitConverter.ToUInt32(randomBytes, 0);
                    // Each character takes four fresh random bytes as an unsigned integer and uses
                    // the remainder modulo 57 as its index.
                    nonce.Append(allowedChars[(int)(randomValue % (uint)allowedChars.Length)]);
                }
            }
            return nonce.ToString();
        }

        /// <summary>
        /// Returns HMAC-SHA256 of message under key as 64 lowercase hex characters.
        /// </summary>
        public string GetHMAC(string message, string key)
        {
            // ASCII encoding turns any non-ASCII character into '?' before hashing, so the message
            // and key must be plain ASCII to match another party's signature.
            ASCIIEncoding encoding = new ASCIIEncoding();
            byte[] keyBytes = encoding.GetBytes(key);
            byte[] messageBytes = encoding.GetBytes(message);
            HMACSHA256 hmac = new HMACSHA256(keyBytes);
            byte[] hashBytes = hmac.ComputeHash(messageBytes);
            string hash = string.Empty;
            for (int i = 0; i < hashBytes.Length; i++)
            {
                // "x2" keeps leading zeros, so byte 0x0A becomes "0a" and the result is always two
                // characters per byte.
                hash += hashBytes[i].ToString("x2");
            }
            return hash;
        }

        /// <summary>
        /// Loads the portal node with NodeLoad, which logs in first, and converts it with
        /// CreateActivity.
        /// </summary>
        public cActivityDetails LoadActivity(int Nid)
        {
            XmlRpc.XmlRpcStruct node = GetNode(Nid);
            return CreateActivity(node);
        }

        /// <summary>
        /// Maps a node struct to cActivityDetails, turning relative "filepath" values into absolute
        /// URLs under the portal base address.
        /// </summary>
        public cActivityDetails CreateActivity(XmlRpc.XmlRpcStruct xNode)
        {
            string Title = xNode["title"].ToString();
            string Body = xNode["body"].ToString();
            string ImagePath = "";
            Dictionary<string, cFile> files = new Dictionary<string, cFile>();

            object[] images = (object[])xNode["field_activityimage"];
            // Only the last entry in field_activityimage is kept. If the array is empty, ImagePath
            // stays "".
            foreach (object image in images)
            {
                XmlRpc.XmlRpcStruct imageData = (XmlRpc.XmlRpcStruct)image;
                ImagePath = sUri + "/" + imageData["filepath"];
            }

            XmlRpc.XmlRpcStruct xMLFiles = xNode["files"] as XmlRpc.XmlRpcStruct;
            if (xMLFiles != null)
            {
                foreach (object item in xMLFiles.Values)
                {
                    XmlRpc.XmlRpcStruct fileData = (XmlRpc.XmlRpcStruct)item;
                    string FilePath = sUri + "/" + fileData["filepath"];
                    string Description = fileData["description"].ToString();
                    string Uid = fileData["uid"].ToString();
                    string FileSize = fileData["filesize"].ToString();
                    string FileName = fileData["filename"].ToString();

                    // Author details are fetched with a separate HTTP request for every attached
                    // file, so a node with many files costs as many requests.
                    string sAuthorUrl = sUri + sAuthorDetails + Uid;
                    Dictionary<string, string> author = NamesandInstituitions(sAuthorUrl);
                    string FullName = "";
                    string Country = "";
                    string Instituition = "";
                    // NamesandInstituitions always adds all three keys, so these lookups find a
                    // value, which is "" when the author page has no matching element.
                    author.TryGetValue("FullName", out FullName);
                    author.TryGetValue("Country", out Country);
                    author.TryGetValue("Instituition", out Instituition);
                    // Files are keyed by file name, and two attachments with the same name make
                    // Add throw.
                    files.Add(FileName, new cFile(FileName, FilePath, Description, Uid, FullName, FileSize, Instituition, Country));
                }
            }

            return new cActivityDetails(Title, ImagePath, Body, files);
        }

        #endregion

        #region Activity_Things


        /// <summary>
        /// Portal base address from the application settings key "PortalUri". Every XML-RPC
        /// endpoint and file URL is built on it.
        /// </summary>
        private string sUri = System.Configuration.ConfigurationManager.AppSettings["PortalUri"];
        private string sAuthorDetails = "/getuserdetails.xml/";

        /// <summary>
        /// sDomain and sKey feed every signature: sDomain is both signed and sent, while sKey is
        /// only the HMAC key.
        /// </summary>
        private string sDomain = "ShareLINKDomainName";
        private string sKey = "YOUR_API_KEY";
        /// <summary>
        /// Prefix for the server-side path in UploadFile. The uploaded file's name is appended to
        /// it.
        /// </summary>
        private string sSavePath = "sites/portal.example/files/";

        /// <summary>
        /// Creates a portal account without logging in. It returns the server's answer or an
        /// exception's text as a string, and the proxy handed back by AnonDrupalServices is
        /// discarded.
        /// </summary>
        public string Register(Dictionary<string, string> d_CollectedValues)
        {
            IDrupalServices drupal = null;
            return AnonDrupalServices(d_CollectedValues, out drupal);
        }

        /// <summary>
        /// Opens an anonymous session and calls the signed user.save method with an account struct
        /// built from d_Values.
        /// </summary>
        public string AnonDrupalServices(Dictionary<string, string> d_Values, out IDrupalServices drupal)
        {
            drupal = XmlRpc.XmlRpcProxyGen.Create<IDrupalServices>();
            drupal.Url = sUri + "/services/xmlrpc";
            // Routes the call through the system web proxy, authenticated as the current Windows
            // user. The logged-in calls in DrupalServices set no proxy.
            System.Net.IWebProxy proxy = System.Net.WebRequest.GetSystemWebProxy();
            //select the default crednentials
            proxy.Credentials = System.Net.CredentialCache.DefaultCredentials;

            drupal.Proxy = proxy;
            // Connect runs outside the try, so a connection failure propagates to the caller
            // instead of being returned as text.
            Drupal connection = drupal.Connect();

            object answer;
            try
            {
                string time_stamp = this.GetUnixTimestamp();
                string nonce = this.GetNonce(10);
                string hash = this.GetHMAC(time_stamp + ";" + sDomain + ";" + nonce + ";user.save", sKey);

                XmlRpc.XmlRpcStruct account = new XmlRpc.XmlRpcStruct();
                // d_Values must hold username, password, email, fullname, instituition and
                // user_roles. A missing key throws KeyNotFoundException inside the try, and its
                // text becomes the return value.
                account.Add("name", d_Values["username"].ToString());
                account.Add("pass", d_Values["password"].ToString());
                account.Add("mail", d_Values["email"].ToString());
                account.Add("profile_fullname", d_Values["fullname"].ToString());
                account.Add("profile_instituition", d_Values["instituition"].ToString());
                account.Add("profile_country", "United Kingdom");
                account.Add("user_roles", d_Values["user_roles"].ToString());
                account.Add("profile_registerdetails", "Software - ShareLINK");
                answer = drupal.Newuser(hash, sDomain, time_stamp, nonce, connection.sessid, account);
            }
            catch (Exception ex)
            {
                // Any failure is turned into text, so callers must inspect the returned string to
                // tell the server's answer from an error.
                answer = ex.ToString();
            }
            return answer.ToString();
        }


        /// <summary>
        /// Logs in and retrieves one node through the signed node_resource.retrieve method.
        /// </summary>
        public object NodeLoad(int nid)
        {
            IDrupalServices drupal = null;
            var user = this.DrupalServices(out drupal);
            object node;
            try
            {
                string time_stamp = this.GetUnixTimestamp();
                string nonce = this.GetNonce(10);
                string hash = this.GetHMAC(time_stamp + ";" + sDomain + ";" + nonce + ";node_resource.retrieve", sKey);
                // An empty field list is sent, leaving the choice of returned fields to the
                // server.
                string[] fields = new string[]
				{

				};
                node = drupal.NodeLoad(hash, sDomain, time_stamp, nonce, user.sessid, nid, fields);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return node;
        }

        #region Authentication
        /// <summary>
        /// Creates a new XML-RPC proxy, opens a session and logs in with s_UserName and s_Password.
        /// Every authenticated method calls this afresh rather than reusing a session.
        /// </summary>
        internal Drupal DrupalServices(out IDrupalServices drupal)
        {
            drupal = XmlRpc.XmlRpcProxyGen.Create<IDrupalServices>();
            drupal.Url = sUri + "/services/xmlrpc";
            Drupal connection = drupal.Connect();
            Drupal user = default(Drupal);
            try
            {
                string time_stamp = this.GetUnixTimestamp();
                string nonce = this.GetNonce(10);
                string hash = this.GetHMAC(time_stamp + ";" + sDomain + ";" + nonce + ";user.login", sKey);

                // The login is signed with the method name user.login and uses the session id from
                // Connect.
                user = drupal.Login(hash, sDomain, time_stamp, nonce, connection.sessid, s_UserName, s_Password);
            }
            catch (Exception)
            {
            }
            return user;
        }
        #endregion

        /// <summary>
        /// Builds the expected file list for each activity with LabelNumbers, keyed by the activity
        /// object. This is the map shape that ClassToXml and ZipFiles read through cBackupRestore.
        /// </summary>
        public Dictionary<cActivityPreview, List<cTitleFile>> GetActivityfiles(List<cActivityPreview> _ap, string sDrive)
        {
            Dictionary<cActivityPreview, List<cTitleFile>> actFiles = new Dictionary<cActivityPreview, List<cTitleFile>>();
            foreach (cActivityPreview AC in _ap)
            {
                List<cTitleFile> ActivityFiles = LabelNumbers(AC, sDrive);
                actFiles.Add(AC, ActivityFiles);
            }
            return actFiles;
        }

        /// <summary>
        /// Writes a backup as Project, then the URL-encoded header fields, then Activities,
        /// Activity and Files, embedding each activity and file as its XmlSerializer form.
        /// XMLToClass reads exactly this layout back.
        /// </summary>
        public System.Xml.XmlDocument ClassToXml(cBackupRestore _cBackupRestore)
        {
            // URL-encoding here is undone by CheckXml's UrlDecode on restore. Values therefore
            // round-trip, and characters such as '<' or spaces come back intact.
            string pName = System.Web.HttpUtility.UrlEncode(_cBackupRestore.Name1);
            string Cdate = System.Web.HttpUtility.UrlEncode(_cBackupRestore.SDate);
            string notes = System.Web.HttpUtility.UrlEncode(_cBackupRestore.Notes1);
            string bfile = System.Web.HttpUtility.UrlEncode(_cBackupRestore.SSaveFile);
            string times = System.Web.HttpUtility.UrlEncode(_cBackupRestore.Time1);
            XmlDocument doc = new XmlDocument();

            XmlNode projectNode = doc.CreateElement("Project");
            doc.AppendChild(projectNode);
            XmlNode nameNode = doc.CreateElement("ProjectName");
            nameNode.AppendChild(doc.CreateTextNode(pName));
            projectNode.AppendChild(nameNode);

            XmlNode dateNode = doc.CreateElement("Created_Date");
            dateNode.AppendChild(doc.CreateTextNode(Cdate));
            projectNode.AppendChild(dateNode);

            XmlNode notesNode = doc.CreateElement("Notes");
            notesNode.AppendChild(doc.CreateTextNode(notes));
            projectNode.AppendChild(notesNode);

            XmlNode backFileNode = doc.CreateElement("BackFile");
            backFileNode.AppendChild(doc.CreateTextNode(bfile));
            projectNode.AppendChild(backFileNode);

            XmlNode timeNode = doc.CreateElement("Time");
            timeNode.AppendChild(doc.CreateTextNode(times));
            projectNode.AppendChild(timeNode);

            XmlNode activitiesNode = doc.CreateElement("Activities");
            projectNode.AppendChild(activitiesNode);
            foreach (KeyValuePair<cActivityPreview, List<cTitleFile>> kd in _cBackupRestore.ActivityFiles1)
            {
                XmlNode activityNode = doc.CreateElement("Activity");
                activitiesNode.AppendChild(activityNode);

                XmlNode outer1 = ClassSerializer(kd.Key);
                // Setting InnerXml replaces all children of the Activity element, so Files must be
                // appended after this line or it would be wiped out.
                activityNode.InnerXml = outer1.InnerXml;

                XmlNode filesNode = doc.CreateElement("Files");
                activityNode.AppendChild(filesNode);
                foreach (var item in kd.Value)
                {
                    XmlNode fileNode = doc.CreateElement("File");
                    filesNode.AppendChild(fileNode);

                    XmlNode outer2 = ClassSerializer(item);
                    fileNode.InnerXml = outer2.InnerXml;
                }
            }
            return doc;
        }

        /// <summary>
        /// Serializes o by its runtime type into a new XmlDocument, which is returned as the node.
        /// The serialized element is the document's root.
        /// </summary>
        public System.Xml.XmlNode ClassSerializer(Object o)
        {
            System.Xml.XmlNode xmlNode = new System.Xml.XmlDocument();
            {
                System.Xml.XPath.XPathNavigator nav = xmlNode.CreateNavigator();
                // The serialized content is committed to the document when the writer is disposed
                // at the end of the using block.
                using (System.Xml.XmlWriter wr = nav.AppendChild())
                {
                    System.Xml.Serialization.XmlSerializer ser = new System.Xml.Serialization.XmlSerializer(o.GetType());
                    ser.Serialize(wr, o);
                }
            }
            return xmlNode;
        }

        /// <summary>
        /// Fetches an author page and returns exactly three keys, FullName, Instituition and
        /// Country, defaulting each to "".
        /// </summary>
        public Dictionary<string, string> NamesandInstituitions(string sUrl)
        {
            Dictionary<string, string> nI = new Dictionary<string, string>();

            XmlDocument doc = new XmlDocument();
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.DtdProcessing = DtdProcessing.Ignore;
            using (XmlReader reader = XmlReader.Create(sUrl, settings))
            {
                doc.Load(reader);
            }

            string Fullname = "";
            string Instituition = "";
            string Country = "";

            XmlNodeList nodeList = doc.GetElementsByTagName("node");

            // When the page holds several "node" elements, the values from the last one win.
            foreach (XmlNode xNode in nodeList)
            {
                Fullname = CheckXml(xNode, "FullName");
                Instituition = CheckXml(xNode, "Instituition");
                Country = CheckXml(xNode, "Country");

            }
            nI.Add("FullName", Fullname);
            nI.Add("Instituition", Instituition);
            nI.Add("Country", Country);
            return nI;
        }

        //back up and restore

        public List<cBackupRestore> XMLToClass(XmlDocument xmlDocument)
        {
            // Restores backups written by ClassToXml. Each Activities element under a Project
            // becomes its own cBackupRestore with that project's header fields, so two Activities
            // blocks give two entries.
            List<cBackupRestore> cbr = new List<cBackupRestore>();
            XmlNodeList nodeproject = xmlDocument.GetElementsByTagName("Project");
            foreach (XmlNode xNode in nodeproject)
            {
                string Projectname = CheckXml(xNode, "ProjectName");
                string Date = CheckXml(xNode, "Created_Date");
                string Notes = CheckXml(xNode, "Notes");
                string BackupFile = CheckXml(xNode, "BackFile");
                string Time = CheckXml(xNode, "Time");

                XmlNodeList xmlActivitiesList = xNode.SelectNodes("Activities");
                foreach (XmlNode xmlActivities in xmlActivitiesList)
                {
                    Dictionary<cActivityPreview, List<cTitleFile>> actFiles = new Dictionary<cActivityPreview, List<cTitleFile>>();

                    XmlNodeList xmlActivity = xmlActivities.SelectNodes("Activity");
                    foreach (XmlNode xmlActivity1 in xmlActivity)
                    {
                        XmlNodeList xMlActivity1Preview = xmlActivity1.SelectNodes("cActivityPreview");
                        
                        cActivityPreview ap = null; 
                        // If an Activity holds several cActivityPreview elements, the last one
                        // wins. If it holds none, ap stays null, and the Add below throws
                        // ArgumentNullException.
                        foreach (XmlNode xMLCactivity in xMlActivity1Preview)
                        {
                            string activitypreview = xMLCactivity.OuterXml;
                            StringReader sr= new StringReader(activitypreview);
                            XmlSerializer xs= new XmlSerializer(typeof(cActivityPreview));
                            ap=(cActivityPreview)xs.Deserialize(sr);
                        }



                        // Every Activity must contain a Files element. Without it, SelectNodes is
                        // called on null and throws NullReferenceException.
                        XmlNode filesNode = xmlActivity1.SelectSingleNode("Files");
                        XmlNodeList files = filesNode.SelectNodes("File");
                        List<cTitleFile> listoffiles = new List<cTitleFile>();
                        
                        foreach(XmlNode file in files)
                        {
                            XmlNodeList xmlTitleFile = file.SelectNodes("cTitleFile");
                            foreach (XmlNode xmlCTitleFile in xmlTitleFile)
                            {
                                string sCTitleFile = xmlCTitleFile.OuterXml;
                                StringReader sr1 = new StringReader(sCTitleFile);
                                XmlSerializer xs1 = new XmlSerializer(typeof(cTitleFile));
                                // Each File element's serialized cTitleFile is deserialized from
                                // its own outer XML, restoring the same fields that LabelNumbers
                                // filled in.
                                cTitleFile Ctitlefile = (cTitleFile)xs1.Deserialize(sr1);
                                listoffiles.Add(Ctitlefile);
                            }
                        }

                        actFiles.Add(ap, listoffiles);

                    }
                    cBackupRestore cb = new cBackupRestore(Projectname, actFiles, Date, Notes, BackupFile, Time);
                    cbr.Add(cb);

                }


            }
            return cbr;
        }

        /// <summary>
        /// Reads a whole file saved as a serialized List&lt;cActivityPreview&gt;.
        /// </summary>
        private static List<cActivityPreview> DeserializeFromXML(string sSavedFile)
        {
            XmlSerializer ser = new XmlSerializer(typeof(List<cActivityPreview>));
            TextReader textReader = new StreamReader(sSavedFile);
            List<cActivityPreview> aps = (List<cActivityPreview>)ser.Deserialize(textReader);
            textReader.Close();
            return aps;
        }



        #endregion

        /// <summary>
        /// Working map shared by every instance. IndexDirectories replaces it, and the static
        /// AddFile and AddDirectory fill it.
        /// </summary>
        private static Dictionary<string, List<string>> l_tempPenTitles = new Dictionary<string, List<string>>();

        #region ZipFiles
        /// <summary>
        /// Zips every file of every activity in the backup into zipName. It returns true on success
        /// and otherwise passes the exception on.
        /// </summary>
        public bool ZipFiles(string zipName, cBackupRestore cBackupFiles)
        {
            try
            {
                Ionic.Zip.ZipFile zip = new Ionic.Zip.ZipFile();
                foreach (KeyValuePair<cActivityPreview, List<cTitleFile>> AC in cBackupFiles.ActivityFiles1)
                {
                    foreach (cTitleFile titleFile in AC.Value)
                    {
                        // FileLocation is relative to the drive root, so the file is resolved
                        // against the process's current directory, and the archive stores it under
                        // its Rec\... path.
                        zip.AddFile(titleFile.FileLocation.ToString());
                    }
                }
                zip.Save(zipName);
                return true;
            }
            catch (Exception exx)
            {
                throw exx;
            }
        }

        /// <summary>
        /// Same as the backup overload, but zips the files of one activity only.
        /// </summary>
        public bool ZipFiles(string sNameFile, KeyValuePair<cActivityPreview, List<cTitleFile>> dUploadFiles)
        {
            try
            {
                Ionic.Zip.ZipFile zip = new Ionic.Zip.ZipFile();
                foreach (cTitleFile titleFile in dUploadFiles.Value)
                {
                    zip.AddFile(titleFile.FileLocation.ToString());
                    // access things from the list
                }
                zip.Save(sNameFile);
                return true;
            }
            catch (Exception exx)
            {
                throw exx;
            }
        }
        #endregion
        
        #region upload_to_site
        /// <summary>
        /// Uploads a file and attaches it to node nid. The steps are: save the file to get its fid,
        /// load the node, fetch the saved file record, add attachment fields and write the node's
        /// file list back. It returns true or throws.
        /// </summary>
        public bool UploadToSite(int nid, string sPath, string sFileName, string Description, string Language)
        {
            bool b = false;
            //uploadmethod:
            string fid = this.UploadFile(sPath, sFileName);

            XmlRpc.XmlRpcStruct value = this.GetNode(nid);
            XmlRpc.XmlRpcStruct xMLFiles = new XmlRpc.XmlRpcStruct();

            // fid comes back as a string and must be numeric for Convert.ToInt32.
            XmlRpc.XmlRpcStruct file = GetFileData(Convert.ToInt32(fid));

            xMLFiles = value["files"] as XmlRpc.XmlRpcStruct;
            // Description and language are joined into one field. For example, "Intro" and
            // "English" give "Intro LguSeperatr English".
            string sDescription = Description + " LguSeperatr " + Language;
            file.Add("description", sDescription);
            file.Add("list", "1");
            file.Add("vid", nid);
            file.Add("nid", nid);
            file.Add("weight", "0");

            // The new file is added to the node's existing attachments under its fid. When the
            // node has none yet, a new struct holding only this file is created.
            if (xMLFiles != null)
            {
                xMLFiles.Add(fid, file);
            }

            if (xMLFiles == null)
            {
                xMLFiles = new XmlRpc.XmlRpcStruct();
                xMLFiles.Add(fid, file);
            }

            this.LinkToNode(nid, xMLFiles);
            b = true;
            return b;
        }

        /// <summary>
        /// Logs in and sends a node's attachment struct through the signed node.saveUploads method,
        /// tagged with the logged-in user's uid.
        /// </summary>
        public void LinkToNode(int nid, XmlRpc.XmlRpcStruct file)
        {
            IDrupalServices drupal;

            Drupal user = this.DrupalServices(out drupal);
            try
            {
                string time_stamp = this.GetUnixTimestamp();
                string nonce = this.GetNonce(10);
                string domain = sDomain;
                string key = sKey;
                string hash = this.GetHMAC(time_stamp + ";" + domain + ";" + nonce + ";node.saveUploads", key);

                file["uid"] = user.user.uid;
                drupal.AddFileToNode(hash, domain, time_stamp, nonce, user.sessid, nid, file);
            }
            catch(Exception)
            {
                // Any failure shows a blocking message box and then rethrows, so callers still see
                // the exception.
                DevExpress.XtraEditors.XtraMessageBox.Show("You are not allowed to upload material at this moment. Please contact us for more details", "Error", System.Windows.Forms.MessageBoxButtons.OK);
                throw;
            }
        }

        /// <summary>
        /// Logs in, reads the file at sPath fully into memory and saves it on the portal as base64
        /// through the signed file.save method. It returns the new file id.
        /// </summary>
        public string UploadFile(string sPath, string FileName)
        {
            IDrupalServices drupal;

            Drupal user = this.DrupalServices(out drupal);

            string fid;
            try
            {
                string time_stamp = this.GetUnixTimestamp();
                string nonce = this.GetNonce(10);
                string hash = this.GetHMAC(time_stamp + ";" + sDomain + ";" + nonce + ";file.save", sKey);
                XmlRpc.XmlRpcStruct fields = new XmlRpc.XmlRpcStruct();

                //Gets the file to load.
                byte[] buffer;
                using (System.IO.FileStream stream = new System.IO.FileStream(sPath, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                {
                    // The length is cast to int, so the file must be under 2 GB to fit in one
                    // buffer.
                    int length = (int)stream.Length;
                    buffer = new byte[length];
                    int read, sum = 0;
                    // Stream.Read may return fewer bytes than requested, so the loop continues
                    // until Read returns 0.
                    while ((read = stream.Read(buffer, sum, length - sum)) > 0)
                    {
                        sum += read;
                    }
                }
                // Base64 grows the payload by about a third. For example, 3 bytes become 4
                // characters.
                string contents = System.Convert.ToBase64String(buffer);
                fields.Add("file", contents);

                string sFilePath = sSavePath + FileName;
                fields.Add("filepath", sFilePath);
                fields.Add("uid", user.user.uid);
                System.IO.FileInfo FI = new System.IO.FileInfo(sPath);
                // filesize is the on-disk length of sPath. The timestamp is the same one used in
                // the signature.
                fields.Add("filesize", FI.Length.ToString());
                fields.Add("status", 1);
                fields.Add("timestamp", time_stamp);
                fid = drupal.FileSave(hash, sDomain, time_stamp, nonce, user.sessid, fields);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return fid;
        }

        /// <summary>
        /// Loads a node with NodeLoad and casts the result to a struct.
        /// </summary>
        public XmlRpc.XmlRpcStruct GetNode(int nid)
        {
            return (XmlRpc.XmlRpcStruct)this.NodeLoad(nid);
        }

        /// <summary>
        /// Logs in and fetches a saved file's record through the signed file.get method.
        /// </summary>
        public XmlRpc.XmlRpcStruct GetFileData(int Fid)
        {
            IDrupalServices drupal;
            Drupal user = this.DrupalServices(out drupal);
            XmlRpc.XmlRpcStruct file;
            try
            {
                string time_stamp = this.GetUnixTimestamp();
                string nonce = this.GetNonce(10);
                string hash = this.GetHMAC(time_stamp + ";" + sDomain + ";" + nonce + ";file.get", sKey);
                file = drupal.GetFileData(hash, sDomain, time_stamp, nonce, user.sessid, Fid);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return file;
        }

        #endregion

        #region unzip
        /// <summary>
        /// Extracts the archive at sFinalPath into a new randomly named folder under sExtractPath
        /// and returns that folder's full path.
        /// </summary>
        public string UnZipFiles(string sFinalPath, string sExtractPath)
        {
            // The folder is created before the try, so a failure to create it is not followed by
            // the cleanup below.
            string sTempDir = GetTempDirectory(sExtractPath);
            try
            {
                using (Ionic.Zip.ZipFile zip = Ionic.Zip.ZipFile.Read(sFinalPath))
                {
                    // A trailing separator is added so that a sibling such as "tmp2" cannot pass a
                    // prefix check against "tmp".
                    string baseDir = Path.GetFullPath(sTempDir);
                    if (!baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()))
                    {
                        baseDir += Path.DirectorySeparatorChar;
                    }
                    foreach (Ionic.Zip.ZipEntry entry in zip)
                    {
                        // Every entry is resolved to a full path before anything is written. For
                        // example, with base C:\x\tmp\ the entry "..\a.wav" resolves to C:\x\a.wav
                        // and fails the check.
                        string target = Path.GetFullPath(Path.Combine(baseDir, entry.FileName));
                        if (!target.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase))
                        {
                            throw new IOException("Archive entry lies outside the extraction folder: " + entry.FileName);
                        }
                    }
                    // Extraction runs only after every entry has passed the check, so a rejected
                    // archive writes nothing.
                    zip.ExtractAll(sTempDir);
                }
            }
            catch (Exception e)
            {
                // On any failure, the temporary folder and everything in it are deleted before
                // rethrowing.
                System.IO.Directory.Delete(sTempDir, true);
                throw e;
            }
            return sTempDir;
        }

        public string GetTempDirectory(string location)
        {
            //Get a random name for the folder:

            string filename = Path.GetRandomFileName();
            // Path.GetRandomFileName supplies a random 8.3-style name. The returned path is
            // absolute.
            return Directory.CreateDirectory(location + "\\" + filename).FullName;
        }
        #endregion unzip

        /// <summary>
        /// Logs in and sends a notification about an upload through the signed system.mail method
        /// to the logged-in user's mail address. It returns true or throws.
        /// </summary>
        public bool SendMail(Dictionary<cActivityPreview, List<cTitleFile>> dUploadFiles)
        {
            IDrupalServices drupal;
            Drupal user = this.DrupalServices(out drupal);
            bool b = false;
            try
            {
                string time_stamp = this.GetUnixTimestamp();
                string nonce = this.GetNonce(10);
                string domain = sDomain;
                string key = sKey;
                string hash = this.GetHMAC(time_stamp + ";" + domain + ";" + nonce + ";system.mail", key);

                string from = "uploads@portal.example";
                string to = user.user.mail;
                string mailkey = "YOUR_MAIL_KEY";
                string subject = "New File Upload";
                string providedDetails = "";
                foreach (KeyValuePair<cActivityPreview, List<cTitleFile>> ap in dUploadFiles)
                {
                    string sname = "Activity--" + ap.Key.SName;
                    string scategory = "Category--" + ap.Key.SCategory;
                    // Parts are joined with no separator. For example, category "Science" with
                    // activity "Sound" gives "Category--ScienceActivity--Sound".
                    providedDetails += scategory + sname;
                }
                string message = "A New Upload has been done by a  user " + user.user.name + " in Activities , Details :" + providedDetails;
                XmlRpc.XmlRpcStruct headers = new XmlRpc.XmlRpcStruct();
                headers.Add("CC", "support@portal.example");
                drupal.SendMail(hash, domain, time_stamp, nonce, user.sessid, mailkey, from, subject, message, to, headers);
                b = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return b;
        }
    }
}
