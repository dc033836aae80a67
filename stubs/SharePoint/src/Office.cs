// Stand-in for the records-management and workflow-form pieces of the server
// (Microsoft.Office.*), kept in the same farm file as the rest of the SharePoint stand-in.
namespace Microsoft.Office.RecordsManagement.Holds
{
    using System.Linq;
    using System.Xml.Linq;
    using Microsoft.SharePoint;

    /// <summary>Holds are kept on the item; a hold ID must be an item of the site's "Holds" list.</summary>
    public class Hold
    {
        public static void SetHold(int holdId, SPListItem item, string comments)
        {
            item.ParentList.ParentWeb.Lists["Holds"].GetItemById(holdId);
            item.El.Add(new XElement("Hold", new XAttribute("Id", holdId), new XAttribute("Comment", comments ?? "")));
            Farm.Save(item.El.Document);
        }

        public static bool IsItemOnHold(SPListItem item, int holdId)
        {
            return item.El.Elements("Hold").Any(h => (int)h.Attribute("Id") == holdId);
        }
    }
}

namespace Microsoft.Office.RecordsManagement.RecordsRepository
{
    using Microsoft.SharePoint;

    public class RecordSeriesCollection
    {
        private readonly SPWeb web;

        public RecordSeriesCollection(SPWeb web)
        {
            this.web = web;
        }

        /// <summary>Adds the series' routing entry to "Record Routing".</summary>
        public void Add(string name, string location, string description, string aliases, string mappings, bool isDefault)
        {
            SPListItem entry = web.Lists["Record Routing"].Items.Add();
            entry["Title"] = name;
            entry["Location"] = location;
            entry["Description"] = description;
            entry["Aliases"] = aliases;
            entry["Default"] = isDefault;
            entry.Update();
        }
    }
}

namespace Microsoft.Office.RecordsManagement.SearchAndProcess
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Xml.Linq;
    using Microsoft.SharePoint;

    /// <summary>Run by the timer on each search hit.</summary>
    public interface IProcess
    {
        bool ProcessItem(SPListItem item, string[] args, out string message);
    }

    /// <summary>A search-and-process job, stored in the farm until the timer runs it.</summary>
    public class SearchAndProcessItem
    {
        public SearchAndProcessItem(string keywordQuery, string searchApplication, string assemblyName, string className)
        {
            KeywordQuery = keywordQuery;
            AssemblyName = assemblyName;
            ClassName = className;
        }

        public string KeywordQuery { get; private set; }
        public string AssemblyName { get; private set; }
        public string ClassName { get; private set; }
        public string DisplayName { get; set; }
        public string UsersToNotify { get; set; }
        public string[] MethodArgs { get; set; }
        public int ResultsRequested { get; set; }

        public void Add(SPWeb web, DateTime schedule)
        {
            web.El.Document.Root.Add(new XElement("Job", new XAttribute("Site", web.Url), new XAttribute("Query", KeywordQuery),
                new XAttribute("Assembly", AssemblyName), new XAttribute("Class", ClassName),
                new XAttribute("DisplayName", DisplayName ?? ""), new XAttribute("UsersToNotify", UsersToNotify ?? ""),
                new XAttribute("ResultsRequested", ResultsRequested), new XAttribute("Schedule", schedule.ToUniversalTime().ToString("o")),
                new XAttribute("Status", "Pending"), (MethodArgs ?? new string[0]).Select(a => new XElement("Arg", a))));
            Farm.Save(web.El.Document);
        }

        /// <summary>The farm's items whose title, file name or text values hold every word of the query.</summary>
        internal static List<SPListItem> Search(XDocument farm, string keywordQuery, int resultsRequested)
        {
            string[] words = keywordQuery.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            var hits = new List<SPListItem>();
            foreach (XElement site in farm.Root.Elements("Site"))
                foreach (SPList list in new SPSite(Farm.Attr(site, "Url")).OpenWeb().Lists)
                    foreach (SPListItem item in list.Items)
                    {
                        string text = (item.File != null ? item.File.Name : "") + " " + string.Join(" ", item.Values.Select(v => v.Value));
                        if (hits.Count < resultsRequested && words.All(w => CultureInfo.InvariantCulture.CompareInfo.IndexOf(text, w, CompareOptions.IgnoreCase) >= 0))
                            hits.Add(item);
                    }
            return hits;
        }
    }
}

namespace Microsoft.Office.Workflow.Utility
{
    using System.Collections;
    using System.Xml.Linq;

    public class Form
    {
        /// <summary>Each child element of the form's root, by local name, to its text.</summary>
        public static Hashtable XmlToHashtable(string xml)
        {
            Hashtable table = new Hashtable();
            foreach (XElement e in XElement.Parse(xml).Elements()) table[e.Name.LocalName] = e.Value;
            return table;
        }
    }
}
