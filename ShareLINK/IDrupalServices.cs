/*
 * Declares the portal's XML-RPC methods as an interface that XML-RPC.NET turns into a proxy.
 * Connect opens a session and returns its id. Every other method takes the same first five
 * arguments, which carry the caller's signature and that session id.
 */
using CookComputing.XmlRpc;

namespace ShareLINK
{
    /// <summary>
    /// The portal's XML-RPC services. Every call after Connect sends the HMAC hash, domain, time stamp,
    /// nonce and session id first; the hash is made over "timestamp;domain;nonce;method name".
    /// </summary>
    public interface IDrupalServices : IXmlRpcProxy
    {
        /// <summary>
        /// Takes no arguments; the sessid it returns is the one the later calls pass on.
        /// </summary>
        [XmlRpcMethod("system.connect")]
        Drupal Connect();

        /// <summary>
        /// On success the returned Drupal holds the logged-in session and user.
        /// </summary>
        [XmlRpcMethod("user.login")]
        Drupal Login(string hash, string domain_name, string domain_time_stamp, string nonce, string sessid, string username, string password);

        /// <summary>
        /// The new account goes as a struct of named fields and comes back as whatever the portal
        /// answers.
        /// </summary>
        [XmlRpcMethod("user.save")]
        object Newuser(string hash, string domain_name, string domain_time_stamp, string nonce, string sessid, XmlRpcStruct account);

        [XmlRpcMethod("node_resource.retrieve")]
        object NodeLoad(string hash, string domain_name, string domain_time_stamp, string nonce, string sessid, int nid, string[] fields);

        [XmlRpcMethod("file.save")]
        string FileSave(string hash, string domain_name, string domain_time_stamp, string nonce, string sessid, XmlRpcStruct file);

        [XmlRpcMethod("file.get")]
        XmlRpcStruct GetFileData(string hash, string domain_name, string domain_time_stamp, string nonce, string sessid, int fid);

        /// <summary>
        /// Attaches already saved files, given as a struct, to the node with this id.
        /// </summary>
        [XmlRpcMethod("node.saveUploads")]
        void AddFileToNode(string hash, string domain_name, string domain_time_stamp, string nonce, string sessid, int nid, XmlRpcStruct files);

        [XmlRpcMethod("system.mail")]
        void SendMail(string hash, string domain_name, string domain_time_stamp, string nonce, string sessid, string mailkey, string from, string subject, string body, string to, XmlRpcStruct headers);
    }
}
