namespace ShareLINK
{
    /// <summary>
    /// The portal's answer to system.connect and user.login: the session id and the user it belongs to.
    /// </summary>
    public struct Drupal
    {
        public string sessid;
        public DrupalUser user;
    }
}
