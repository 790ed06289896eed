using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Milelix.PaperLibrary
{
    /// <summary>
    /// The label-stock catalogue: groups of stocks, each stock a .kpp file under
    /// PaperSync.GetPaperPath(). Its library file is XML:
    /// &lt;Papers&gt;&lt;Group Name="..."&gt;&lt;Group .../&gt;&lt;Paper Name="..."/&gt;&lt;/Group&gt;&lt;/Papers&gt;
    /// </summary>
    public class Papers
    {
        public List<Group> Groups { get; } = new List<Group>();

        /// <summary>
        /// A missing library file gives an empty catalogue.
        /// </summary>
        public static Papers Load(string file)
        {
            Papers papers = new Papers();
            if (!File.Exists(file))
                return papers;
            XmlDocument doc = new XmlDocument();
            doc.Load(file);
            foreach (XmlElement e in doc.DocumentElement.SelectNodes("Group"))
                papers.Groups.Add(Group.Read(e));
            return papers;
        }

        public void Save(string file)
        {
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("Papers");
            doc.AppendChild(root);
            foreach (Group group in Groups)
                group.Write(root);
            doc.Save(file);
        }
    }

    /// <summary>
    /// A group of label stocks, which may hold sub-groups. A stock's label type is its path under
    /// the paper folder, groups and name joined by '/', e.g. "Labels/40x30".
    /// </summary>
    public class Group
    {
        public string Name { get; set; }
        public List<Group> Groups { get; } = new List<Group>();
        /// <summary>
        /// The names of the stocks in this group, each the name of its .kpp file.
        /// </summary>
        public List<string> Papers { get; } = new List<string>();

        /// <summary>
        /// The stock's file name under the paper folder, without ".kpp"; empty for no label type.
        /// </summary>
        public static string GetPathName(string labelType)
        {
            if (string.IsNullOrEmpty(labelType))
                return "";
            return labelType.Replace('/', Path.DirectorySeparatorChar);
        }

        internal static Group Read(XmlElement e)
        {
            Group group = new Group() { Name = e.GetAttribute("Name") };
            foreach (XmlElement child in e.SelectNodes("Group"))
                group.Groups.Add(Read(child));
            foreach (XmlElement paper in e.SelectNodes("Paper"))
                group.Papers.Add(paper.GetAttribute("Name"));
            return group;
        }

        internal void Write(XmlElement parent)
        {
            XmlElement e = parent.OwnerDocument.CreateElement("Group");
            e.SetAttribute("Name", Name);
            parent.AppendChild(e);
            foreach (Group group in Groups)
                group.Write(e);
            foreach (string name in Papers)
            {
                XmlElement paper = parent.OwnerDocument.CreateElement("Paper");
                paper.SetAttribute("Name", name);
                e.AppendChild(paper);
            }
        }
    }
}
