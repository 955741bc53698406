namespace ShareLINK
{
    /// <summary>
    /// Plain holder of four strings. No value is checked or trimmed, so null, empty or malformed
    /// text is stored and returned exactly as given.
    /// </summary>
    public class cCategories
    {
        string sCategoryName;   //Category name
        string sImageLocation;  // the location of the category image
        string sWebUrl;         // the url of website
        string sdescription;    // the description of the website

        #region constructors
        /// <summary>
        /// Constructor of the category, we need categoryName, image location, url and description
        /// </summary>
        /// <param name="sCategoryName">category name</param>
        /// <param name="sImageLocation">the location of pictures of the category</param>
        /// <param name="sWebUrl">weblink of the website</param>
        /// <param name="sdescription">the description of the website</param>
        public cCategories(string sCategoryName, string sImageLocation, string sWebUrl, string sdescription)
        {
            // The parameter names match the field names, so "this." is what sends each value to
            // the field. Without it the parameter would be assigned to itself and the field would
            // stay null.
            this.sCategoryName = sCategoryName;
            this.sImageLocation = sImageLocation;
            this.sWebUrl = sWebUrl;
            this.sdescription = sdescription;
        }
        #endregion proper
        #region Properties
        /// <summary>
        /// Property of Name of Category
        /// </summary>
        public string SCategoryName
        {
            get
            {
                return sCategoryName;
            }
            set
            {
                sCategoryName = value;
            }
        }
        /// <summary>
        /// Property of Location of category
        /// </summary>
        public string SImageLocation
        {
            get
            {
                return sImageLocation;
            }
            set
            {
                sImageLocation = value;
            }
        }
        /// <summary>
        /// Property of weburl of category
        /// </summary>
        public string SWebUrl
        {
            // The address is kept as text and never parsed, so it need not be a valid URL.
            get
            {
                return sWebUrl;
            }
            set { sWebUrl = value; }
        }
        /// <summary>
        /// Property of Description of category
        /// </summary>
        public string Sdescription
        {
            get
            {
                return sdescription;
            }
            set { sdescription = value; }
        }
        #endregion proper
    }
}
