/*
 * Holds five strings that describe one file entry: a page number kept as text, a file name, a
 * display label, a file location and a browse location. Both constructors and the property setters
 * write to the same private fields. Nothing here checks or changes the values.
 */
using System.Windows.Forms;

using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.BandedGrid;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraEditors.Repository;
using ShareLINK.Properties;
using ShareLINK;

namespace ShareLINK
{
    public class cTitleFile
    {
        /// <summary>
        /// Copies each argument into its field unchanged. The fileLocation argument is stored in
        /// file_location, which the FileLocation property exposes.
        /// </summary>
        public cTitleFile(string sPageNumber, string filename, string fileLabel, string fileLocation, string browseLocation)
        {
            this.sPageNumber = sPageNumber;
            this.filename = filename;
            this.fileLabel = fileLabel;
            this.file_location = fileLocation;
            this.browseLocation = browseLocation;
            
        }
        /// <summary>
        /// Leaves every field null until the matching property is set.
        /// </summary>
        public cTitleFile()
        { 
        
        }

        /// <summary>
        /// The page number is stored as a string, so it is never parsed or range-checked.
        /// </summary>
        private string sPageNumber;
        private string filename;
        private string fileLabel;
        private string file_location;
        private string browseLocation;

        #region GETTERS&SETTERS
        public string BrowseLocation
        {
            get { return browseLocation; }
            set { browseLocation = value; }
        }
        public string SPageNumber
        {
            get { return sPageNumber; }
            set { sPageNumber = value; }
        }

        public string Filename
        {
            get { return filename; }
            set { filename = value; }
        }

        public string FileLabel
        {
            get { return fileLabel; }
            set { fileLabel = value; }
        }

        public string FileLocation
        {
            get { return file_location; }
            set { file_location = value; }
        }

        #endregion GETTERS&SETTERS

     
    }
}
