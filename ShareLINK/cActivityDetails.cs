using System.Collections.Generic;

namespace ShareLINK
{
    /// <summary>
    /// One activity as the portal gives it when it is viewed: title, body, the address of its image and
    /// its shared files by file name.
    /// </summary>
    public class cActivityDetails
    {
        string sTitle;                      // title of the activity
        string sImageLocation;              // address of the activity's image, empty when it has none
        string sBody;                       // the activity's text
        Dictionary<string, cFile> d_Files;  // shared files, by file name

        public cActivityDetails(string sTitle, string sImageLocation, string sBody, Dictionary<string, cFile> d_Files)
        {
            this.sTitle = sTitle;
            this.sImageLocation = sImageLocation;
            this.sBody = sBody;
            this.d_Files = d_Files;
        }

        public string STitle
        {
            get { return sTitle; }
        }

        public string SImageLocation
        {
            get { return sImageLocation; }
        }

        public string SBody
        {
            get { return sBody; }
        }

        public Dictionary<string, cFile> DFiles
        {
            get { return d_Files; }
        }
    }
}
