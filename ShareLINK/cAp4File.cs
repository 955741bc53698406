/*
 * Pairs an activity name with a file's name and location, storing the three constructor arguments
 * unchanged behind read-write properties; with no parameterless constructor, all three are given
 * at creation.
 */
namespace ShareLINK
{
    class cAp4File
    {
        string s_ActivityName, s_FileName, s_FileLocation;
        public cAp4File(string sActivityName, string sFileName,string sFileLocation)
	    {
            s_ActivityName = sActivityName;
            s_FileName = sFileName;
            s_FileLocation = sFileLocation;
	    }

        public string SActivityName
        {
            get { return s_ActivityName; }
            set { s_ActivityName = value; }
        }

        public string SFileName
        {
            get { return s_FileName; }
            set { s_FileName = value; }
        }

        public string SFileLocation
        {
            get { return s_FileLocation; }
            set { s_FileLocation = value; }
        }

    }
    
}
