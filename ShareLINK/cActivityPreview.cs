/*
 * Holds preview details for one activity: its name, node ID, description, image location, rating,
 * category, folder name, and several file counts and numbers. Each field has a read-write property
 * named after it with a capital first letter, for example sName and SName.
 */
namespace ShareLINK
{
    public class cActivityPreview
    {
        /// <summary>
        /// sName is public as well, so setting it directly or through SName has the same effect.
        /// </summary>
        public string sName;
        int iNodeID;
        string sDescription;
        int iNumberofFiles;
        string sImageLocation;
        string sRating;
        string sCategory;
        string sFolderName;
        int iStartFile;
        /// <summary>
        /// These three and iNumberofFiles are set separately; the class keeps no relation between
        /// the counts or the range.
        /// </summary>
        int iStartingNumber,iEndingNumbers,iNoofFiles;
        


        /// <summary>
        /// The empty constructor leaves every string null and every number zero.
        /// </summary>
        public cActivityPreview() { }
        /// <summary>
        /// Copies each argument unchanged; the parameter iNodeId fills the field iNodeID.
        /// </summary>
        public cActivityPreview(string sName, int iNodeId, string sDescription, int iNumberofFiles, string sImageLocation, string sRating, string sCategory, string sFolderName, int iStartFile, int iStartingNumber, int iEndingNumbers, int iNoofFiles)
        {

            this.sName = sName;
            this.iNodeID = iNodeId;
            this.sDescription = sDescription;
            this.iNumberofFiles = iNumberofFiles;
            this.sImageLocation = sImageLocation;
            this.sRating = sRating;
            this.sCategory = sCategory;
            this.sFolderName = sFolderName;


            this.iStartFile = iStartFile;
            this.iStartingNumber = iStartingNumber;
            this.iEndingNumbers = iEndingNumbers;
            this.iNoofFiles = iNoofFiles;
        }

        public string SName
        {
            get { return sName; }
            set { sName = value; }
        }
        public int INodeId
        {
            get { return iNodeID; }
            set { iNodeID = value; }
        }

        public string SDescription
        {
            get { return sDescription; }
            set { sDescription = value; }
        }
        public int INumberofFiles
        {
            get { return iNumberofFiles; }
            set { iNumberofFiles = value; }
        }
        public string SImageLocation
        {
            get { return sImageLocation; }
            set { sImageLocation = value; }
        }
        public string SRating
        {
            get { return sRating; }
            set { sRating = value; }
        }
        public string SCategory
        {
            get { return sCategory; }
            set { sCategory = value; }
        }
        public string SFolderName
        {
            get { return sFolderName; }
            set { sFolderName = value; }
        }

        public int IStartFile
        {
            get { return iStartFile; }
            set { iStartFile = value; }
        }
        public int IStartingNumber
        {
            get { return iStartingNumber; }
            set { iStartingNumber = value; }
        }
        public int IEndingNumbers
        {
            get { return iEndingNumbers; }
            set { iEndingNumbers = value; }
        }
        public int INoofFiles
        {
            get { return iNoofFiles; }
            set { iNoofFiles = value; }
        }
    }
   
}
