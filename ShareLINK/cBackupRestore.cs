using System.Collections.Generic;

namespace ShareLINK
{
    /// <summary>
    /// One back-up of a project: its name, the recordings of each activity, when it was made, notes, and
    /// the zip file that holds the recordings.
    /// </summary>
    public class cBackupRestore
    {
        string name;                                                    // project name
        Dictionary<cActivityPreview, List<cTitleFile>> activityFiles;   // recordings backed up, per activity
        string sDate;                                                   // date of the back-up
        string notes;                                                   // the user's notes
        string sSaveFile;                                               // the zip file of the recordings
        string time;                                                    // time of the back-up

        public cBackupRestore(string name, Dictionary<cActivityPreview, List<cTitleFile>> activityFiles, string sDate, string notes, string sSaveFile, string time)
        {
            this.name = name;
            this.activityFiles = activityFiles;
            this.sDate = sDate;
            this.notes = notes;
            this.sSaveFile = sSaveFile;
            this.time = time;
        }

        public string Name1
        {
            get { return name; }
        }

        public Dictionary<cActivityPreview, List<cTitleFile>> ActivityFiles1
        {
            get { return activityFiles; }
        }

        public string SDate
        {
            get { return sDate; }
        }

        public string Notes1
        {
            get { return notes; }
        }

        public string SSaveFile
        {
            get { return sSaveFile; }
        }

        public string Time1
        {
            get { return time; }
        }
    }
}
