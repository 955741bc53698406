using System.Linq;

//This file is for the file attribute
namespace ShareLINK
{
    /// <summary>
    /// Every field is a string, including the size, and nothing is validated. Fields a constructor
    /// does not set stay null until they are assigned through a property.
    /// </summary>
    public class cFile 
    {
        string sFileName;           // FIle name
        string sFileLocation;       //file location
        string sFileDescription;    //file description
        string sUid;                //the uid of owner
        string sUserName;           //the Username of owner
        string sFilesize;           //the size of file
        string Instituition;        // the institution where the file come from
        string sCountry;            // the country where the file come from

        // Default construtors
        public cFile()
        {
        }
        /// <summary>
        /// Constructor of cFile, we need the filename and the file location and the file size
        /// </summary>
        /// <param name="sFileName">the name of file</param>
        /// <param name="sFileLocation">the location of the file</param>
        /// <param name="sFileSize">the size of file</param>
        public cFile(string sFileName, string sFileLocation, 
            string sFileSize)
        {
            // This form leaves the description, uid, user name, institution and country null.
            this.sFileName = sFileName;
            this.sFileLocation = sFileLocation;
            // The parameter is spelled sFileSize and the field sFilesize. C# names are
            // case-sensitive, so this assignment reaches the field. Giving the parameter the
            // field's spelling would make it assign to itself.
            sFilesize = sFileSize;
        }
        public cFile(string sFileName, string sFileLocation, 
            string sFileDescription, string sUid, string sUserName, 
            string sFilesize, string instituition, string sCountry)
        {
            this.sFileName = sFileName;
            this.sFileLocation = sFileLocation;
            this.sFileDescription = sFileDescription;
            this.sUid = sUid;
            this.sUserName = sUserName;
            this.sFilesize = sFilesize;
            // Only the capital letter separates the field Instituition from the parameter
            // instituition.
            Instituition = instituition;
            this.sCountry = sCountry;
        }
        #region properties
        /// <summary>
        /// Property for file name
        /// </summary>
        public string SFileName
        {
            get
            {
                return sFileName;
            }
            set
            {
                sFileName = value;
                
            }
        }
        /// <summary>
        /// Property for file location
        /// </summary>
        public string SFileLocation
        {
            get
            {
                return sFileLocation;
            }
            set { sFileLocation = value; }
        }
        /// <summary>
        /// Property for file size
        /// </summary>
        public string SFilesize
        {
            get
            {
                // The size comes back as the same text it was given, with no unit or number format
                // applied here.
                return sFilesize;
            }
            set
            {
                sFilesize = value;
            }
        }
        /// <summary>
        /// Property for the file description
        /// </summary>
        public string SFileDescription
        {
            get
            {
                return sFileDescription;
            }
            set
            {
                sFileDescription = value;
                
            }
        }
         /// <summary>
        /// Property for the file owner's uid
        /// </summary>
        public string SUid
        {
            get
            {
                return sUid;
            }
            set { sUid = value; }
        }
        /// <summary>
        /// Property for the file owner's name
        /// </summary>
        public string SUserName
        {
            get
            {
                return sUserName;
            }
            set { sUserName = value; }
        }
        /// <summary>
        /// Property for the file's instituition
        /// </summary>
        public string Instituition1
        {
            // Instituition1 is the public access to the Instituition field.
            get { return Instituition; }
            set { Instituition = value; }
        }
        /// <summary>
        /// Property for the file's country information
        /// </summary>
        public string SCountry
        {
            get { return sCountry; }
            set { sCountry = value; }
        }
        #endregion
    }
}
