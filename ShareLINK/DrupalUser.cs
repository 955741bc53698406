namespace ShareLINK
{
    /// <summary>
    /// The user part of a Drupal session: user id, mail address and user name.
    /// </summary>
    public struct DrupalUser
    {
        public string uid;
        public string mail;
        public string name;
    }
}
