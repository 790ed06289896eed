/*
 * Carries the fields parsed from update.xml from the check methods to StartUpdate.
 */
using System;
using System.Linq;

namespace ApplicationUpdater
{
    [Serializable]
    public class UpdateInfo
    {
        private string _desc;
        public string AppName { get; set; }
        public Version AppVersion { get; set; }
        public Version RequiredMinVersion { get; set; }
        public Guid MD5 { get; set; }
        public string Desc
        {
            get { return _desc; }
            // Drops blank lines and normalises line endings, so "a\r\n\r\nb" becomes a, NewLine,
            // b; a null value makes Split throw.
            set { _desc = string.Join(System.Environment.NewLine, value.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)); }
        }
    }
}
