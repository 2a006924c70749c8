/*
 * FTP or SFTP connection settings: URL, user name and password, products file name, directory, the
 * integer FtpSftpUseEnum and an automatic sync flag.
 */
namespace TalroRo.Models.Settings
{
    public class ZenveTraQRParameters
    {
        public string FtpSftpUrl { get; set; }
        public string FtpSftpUserName { get; set; }
        public string FtpSftpUserPassword { get; set; }
        public string FtpSftpProductsFileName { get; set; }
        public string FtpSftpDirectory { get; set; }
        public int FtpSftpUseEnum { get; set; }
        public bool FtpSftpAutomaticSync { get; set; }
    }
}
