// Stand-in for the SharePoint server object model (Microsoft.SharePoint): a farm kept in one
// readable XML file (SHAREPOINT_FARM, default farm.xml in the current folder), written back on
// every change; document contents are files beside it. Only the members the project calls.
namespace Microsoft.SharePoint
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Xml.Linq;
    using Microsoft.SharePoint.Workflow;

    internal static class Farm
    {
        private static readonly Dictionary<string, XDocument> docs = new Dictionary<string, XDocument>();
        private static readonly Dictionary<string, DateTime> stamps = new Dictionary<string, DateTime>();

        /// <summary>The farm file, read again only when another process has written it.</summary>
        internal static XDocument Open()
        {
            string path = Path.GetFullPath(Environment.GetEnvironmentVariable("SHAREPOINT_FARM") ?? "farm.xml");
            lock (docs)
            {
                XDocument doc;
                if (!docs.TryGetValue(path, out doc) || stamps[path] != File.GetLastWriteTimeUtc(path))
                {
                    docs[path] = doc = XDocument.Load(path);
                    doc.AddAnnotation(path);
                    stamps[path] = File.GetLastWriteTimeUtc(path);
                }
                return doc;
            }
        }

        internal static void Save(XDocument doc)
        {
            lock (docs)
            {
                string path = doc.Annotation<string>();
                doc.Save(path);
                stamps[path] = File.GetLastWriteTimeUtc(path);
            }
        }

        internal static string Folder(XDocument doc)
        {
            return Path.GetDirectoryName(doc.Annotation<string>());
        }

        internal static string Attr(XElement e, string name, string fallback = null)
        {
            return (string)e.Attribute(name) ?? fallback;
        }
    }

    public class SPException : Exception
    {
        public SPException(string message) : base(message) { }
    }

    /// <summary>Like SPWeb, holds nothing open: the farm file is read and written whole, so Dispose has nothing to release.</summary>
    public class SPSite : IDisposable
    {
        private readonly XElement site;

        public SPSite(string requestUrl)
        {
            site = Farm.Open().Root.Elements("Site").FirstOrDefault(s => string.Equals(Farm.Attr(s, "Url").TrimEnd('/'), requestUrl.TrimEnd('/'), StringComparison.OrdinalIgnoreCase));
            if (site == null) throw new FileNotFoundException("The farm has no site at " + requestUrl);
        }

        public SPWeb OpenWeb()
        {
            return new SPWeb(site);
        }

        public SPWorkflowManager WorkflowManager
        {
            get { return new SPWorkflowManager(OpenWeb()); }
        }

        public void Dispose()
        {
        }
    }

    public class SPWeb : IDisposable
    {
        internal readonly XElement El;

        internal SPWeb(XElement site)
        {
            El = site;
        }

        public string Url { get { return Farm.Attr(El, "Url"); } }

        public Guid ID
        {
            get
            {
                // A web without an Id attribute gets a new GUID on first read, held only in memory
                // until something saves the farm file, so an unsaved web can show another ID after
                // the file is read again; a SharePoint web's ID is fixed when the web is created.
                if (El.Attribute("Id") == null) El.SetAttributeValue("Id", Guid.NewGuid());
                return new Guid(Farm.Attr(El, "Id"));
            }
        }

        public SPListCollection Lists { get { return new SPListCollection(this); } }
        public SPUserCollection SiteUsers { get { return new SPUserCollection(this); } }
        public SPUser CurrentUser { get { return SiteUsers[Farm.Attr(El, "CurrentUser")]; } }
        public SPWorkflowTemplateCollection WorkflowTemplates { get { return new SPWorkflowTemplateCollection(El.Document); } }

        public void Dispose()
        {
        }
    }

    public class SPUser
    {
        internal SPUser(XElement user)
        {
            LoginName = Farm.Attr(user, "Login");
            Email = Farm.Attr(user, "Email");
        }

        public string LoginName { get; private set; }
        public string Email { get; private set; }
    }

    public class SPUserCollection : IEnumerable<SPUser>
    {
        private readonly SPWeb web;

        internal SPUserCollection(SPWeb web)
        {
            this.web = web;
        }

        public SPUser this[string loginName]
        {
            get
            {
                SPUser user = this.FirstOrDefault(u => string.Equals(u.LoginName, loginName, StringComparison.OrdinalIgnoreCase));
                if (user == null) throw new SPException("User cannot be found: " + loginName);
                return user;
            }
        }

        public IEnumerator<SPUser> GetEnumerator()
        {
            return web.El.Elements("User").Select(u => new SPUser(u)).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public enum SPListTemplateType { GenericList = 100, DocumentLibrary = 101, Tasks = 107 }

    public class SPListCollection : IEnumerable<SPList>
    {
        private readonly SPWeb web;

        internal SPListCollection(SPWeb web)
        {
            this.web = web;
        }

        public SPList this[string strListName]
        {
            get { return Find(l => l.Title == strListName, strListName); }
        }

        public SPList this[Guid uniqueID]
        {
            get { return Find(l => l.ID == uniqueID, uniqueID.ToString()); }
        }

        private SPList Find(Func<SPList, bool> match, string name)
        {
            SPList list = this.FirstOrDefault(match);
            if (list == null) throw new ArgumentException("List does not exist: " + name);
            return list;
        }

        public Guid Add(string title, string description, SPListTemplateType templateType)
        {
            Guid id = Guid.NewGuid();
            web.El.Add(new XElement("List", new XAttribute("Id", id), new XAttribute("Title", title),
                new XAttribute("Description", description), new XAttribute("Template", templateType)));
            Farm.Save(web.El.Document);
            return id;
        }

        public IEnumerator<SPList> GetEnumerator()
        {
            return web.El.Elements("List").Select(l => new SPList(web, l)).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class SPList
    {
        internal readonly XElement El;

        internal SPList(SPWeb web, XElement list)
        {
            ParentWeb = web;
            El = list;
            // As with SPWeb.ID, a list without an Id gets one in memory only, until the next save
            // writes it.
            if (El.Attribute("Id") == null) El.SetAttributeValue("Id", Guid.NewGuid());
            OnQuickLaunch = bool.Parse(Farm.Attr(El, "OnQuickLaunch", "false"));
            AllowDeletion = bool.Parse(Farm.Attr(El, "AllowDeletion", "true"));
        }

        public SPWeb ParentWeb { get; private set; }
        public Guid ID { get { return new Guid(Farm.Attr(El, "Id")); } }
        public string Title { get { return Farm.Attr(El, "Title"); } }
        public bool OnQuickLaunch { get; set; }
        public bool AllowDeletion { get; set; }
        public int ItemCount { get { return El.Elements("Item").Count(); } }
        public SPListItemCollection Items { get { return new SPListItemCollection(this); } }
        public SPFieldCollection Fields { get { return new SPFieldCollection(this); } }
        public SPEventReceiverDefinitionCollection EventReceivers { get { return new SPEventReceiverDefinitionCollection(this); } }
        public SPContentTypeCollection ContentTypes { get { return new SPContentTypeCollection(this); } }
        public SPFolder RootFolder { get { return new SPFolder(this); } }
        public SPWorkflowAssociationCollection WorkflowAssociations { get { return new SPWorkflowAssociationCollection(this); } }

        public string DefaultViewUrl
        {
            get { return new Uri(ParentWeb.Url).AbsolutePath.TrimEnd('/') + "/Lists/" + Title + "/AllItems.aspx"; }
        }

        public SPListItem GetItemById(int id)
        {
            XElement item = El.Elements("Item").FirstOrDefault(i => (int)i.Attribute("Id") == id);
            if (item == null) throw new ArgumentException("Item does not exist: " + id);
            return new SPListItem(this, item);
        }

        public void AddWorkflowAssociation(SPWorkflowAssociation association)
        {
            El.Elements("Association").Where(a => Farm.Attr(a, "Name") == association.Name).Remove();
            El.Add(new XElement("Association", new XAttribute("Id", association.Id), new XAttribute("Name", association.Name),
                new XAttribute("TemplateId", association.BaseId), new XAttribute("TaskListId", association.TaskListId)));
            Farm.Save(El.Document);
        }

        public void Update()
        {
            El.SetAttributeValue("OnQuickLaunch", OnQuickLaunch);
            El.SetAttributeValue("AllowDeletion", AllowDeletion);
            Farm.Save(El.Document);
        }

        public void Delete()
        {
            if (!AllowDeletion) throw new SPException("List cannot be deleted: " + Title);
            XDocument doc = El.Document;
            El.Remove();
            Farm.Save(doc);
        }
    }

    public class SPFieldCollection
    {
        private readonly SPList list;

        internal SPFieldCollection(SPList list)
        {
            this.list = list;
        }

        /// <summary>Keeps the attributes of the field's schema XML.</summary>
        public string AddFieldAsXml(string strXml)
        {
            XElement field = XElement.Parse(strXml);
            string name = Farm.Attr(field, "Name");
            list.El.Add(new XElement("Field", field.Attributes()));
            Farm.Save(list.El.Document);
            return name;
        }
    }

    public class SPContentType
    {
        private readonly XElement el;

        internal SPContentType(XElement el)
        {
            this.el = el;
        }

        public void Delete()
        {
            XDocument doc = el.Document;
            el.Remove();
            Farm.Save(doc);
        }
    }

    public class SPContentTypeCollection
    {
        private readonly SPList list;

        internal SPContentTypeCollection(SPList list)
        {
            this.list = list;
        }

        public SPContentType this[string name]
        {
            get
            {
                XElement ct = list.El.Elements("ContentType").FirstOrDefault(c => Farm.Attr(c, "Name") == name);
                return ct == null ? null : new SPContentType(ct);
            }
        }
    }

    public class SPListItemCollection : IEnumerable<SPListItem>
    {
        private readonly SPList list;

        internal SPListItemCollection(SPList list)
        {
            this.list = list;
        }

        public SPListItem this[int index]
        {
            get { return new SPListItem(list, list.El.Elements("Item").ElementAt(index)); }
        }

        /// <summary>A new item, stored by its first Update.</summary>
        public SPListItem Add()
        {
            return new SPListItem(list, new XElement("Item"));
        }

        public IEnumerator<SPListItem> GetEnumerator()
        {
            return list.El.Elements("Item").Select(i => new SPListItem(list, i)).ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>An item's values: item.Properties is the same store as item["Field"].</summary>
    public class SPPropertyBag : Hashtable
    {
        private readonly SPListItem item;

        internal SPPropertyBag(SPListItem item)
        {
            this.item = item;
        }

        public override object this[object key]
        {
            get { return item[(string)key]; }
            set { item[(string)key] = value; }
        }
    }

    public class SPListItem
    {
        internal readonly XElement El;

        internal SPListItem(SPList list, XElement item)
        {
            ParentList = list;
            El = item;
        }

        public SPList ParentList { get; private set; }
        public int ID { get { return (int?)El.Attribute("Id") ?? 0; } }
        public string Title { get { return (string)this["Title"]; } }
        public Hashtable Properties { get { return new SPPropertyBag(this); } }
        public SPFile File { get { return El.Attribute("File") == null ? null : new SPFile(this); } }
        public string Name { get { return File != null ? File.Name : Title; } }

        public object this[string fieldName]
        {
            // A field with no stored value, or no such field at all, gives null, and every value
            // reads back as the invariant-culture text it was stored as; SharePoint returns typed
            // values, such as a DateTime for a date field, and throws ArgumentException for a
            // field the list does not have.
            get { return (string)El.Elements("Value").FirstOrDefault(v => Farm.Attr(v, "Name") == fieldName); }
            set
            {
                El.Elements("Value").Where(v => Farm.Attr(v, "Name") == fieldName).Remove();
                if (value != null) El.Add(new XElement("Value", new XAttribute("Name", fieldName), Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture)));
            }
        }

        internal IEnumerable<KeyValuePair<string, string>> Values
        {
            get { return El.Elements("Value").Select(v => new KeyValuePair<string, string>(Farm.Attr(v, "Name"), v.Value)); }
        }

        /// <summary>
        /// Saves the item. A new item gets its ID; an update of an existing one fires the list's
        /// ItemUpdated receivers (unless a receiver disabled event firing) and tells a running
        /// workflow that its task changed.
        /// </summary>
        public void Update()
        {
            if (El.Parent == null)
            {
                El.SetAttributeValue("Id", ParentList.El.Elements("Item").Select(i => (int)i.Attribute("Id")).DefaultIfEmpty(0).Max() + 1);
                ParentList.El.Add(El);
                Farm.Save(El.Document);
                return;
            }
            Farm.Save(El.Document);
            if (!SPItemEventReceiver.FiringDisabled)
            {
                // Receivers run here on the calling thread, one by one in the order they were
                // added, before Update returns, and a receiver's exception reaches the caller;
                // SharePoint runs ItemUpdated, an after event, asynchronously by default.
                foreach (XElement r in ParentList.El.Elements("EventReceiver").Where(r => Farm.Attr(r, "Type") == SPEventReceiverType.ItemUpdated.ToString()).ToList())
                {
                    Type type = Assembly.Load(Farm.Attr(r, "Assembly")).GetType(Farm.Attr(r, "Class"), true);
                    ((SPItemEventReceiver)Activator.CreateInstance(type)).Fire(new SPItemEventProperties(this));
                }
            }
            SPWorkflowTask.Deliver(this, false);
        }

        public void Delete()
        {
            XDocument doc = El.Document;
            El.Remove();
            Farm.Save(doc);
            SPWorkflowTask.Deliver(this, true);
        }
    }

    public class SPFolder
    {
        private readonly SPList list;

        internal SPFolder(SPList list)
        {
            this.list = list;
        }

        public SPFileCollection Files { get { return new SPFileCollection(list); } }
    }

    public class SPFileCollection
    {
        private readonly SPList list;

        internal SPFileCollection(SPList list)
        {
            this.list = list;
        }

        /// <summary>Writes the document beside the farm file, in a folder named after the list, and adds its item.</summary>
        public SPFile Add(string urlOfFile, byte[] file, bool overwrite)
        {
            string relative = Path.Combine(list.Title, Path.GetFileName(urlOfFile));
            string path = Path.Combine(Farm.Folder(list.El.Document), relative);
            if (!overwrite && System.IO.File.Exists(path)) throw new SPException("A file already exists: " + relative);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            System.IO.File.WriteAllBytes(path, file);
            SPListItem item = list.Items.Add();
            item.El.SetAttributeValue("File", relative);
            item.Update();
            return item.File;
        }
    }

    public class SPFile
    {
        internal SPFile(SPListItem item)
        {
            Item = item;
        }

        public SPListItem Item { get; private set; }
        public string Name { get { return Path.GetFileName(Farm.Attr(Item.El, "File")); } }

        public byte[] OpenBinary()
        {
            return System.IO.File.ReadAllBytes(Path.Combine(Farm.Folder(Item.ParentList.El.Document), Farm.Attr(Item.El, "File")));
        }
    }

    public enum SPEventReceiverType { ItemUpdated = 10002 }

    public class SPEventReceiverDefinitionCollection
    {
        private readonly SPList list;

        internal SPEventReceiverDefinitionCollection(SPList list)
        {
            this.list = list;
        }

        public void Add(SPEventReceiverType receiverType, string assembly, string className)
        {
            list.El.Add(new XElement("EventReceiver", new XAttribute("Type", receiverType), new XAttribute("Assembly", assembly), new XAttribute("Class", className)));
            Farm.Save(list.El.Document);
        }
    }

    public class SPItemEventProperties
    {
        internal SPItemEventProperties(SPListItem item)
        {
            ListItem = item;
            AfterProperties = new Hashtable();
            foreach (var value in item.Values) AfterProperties[value.Key] = value.Value;
        }

        public SPListItem ListItem { get; private set; }
        public Hashtable AfterProperties { get; private set; }
    }

    public class SPItemEventReceiver
    {
        [ThreadStatic]
        internal static bool FiringDisabled;

        public virtual void ItemUpdated(SPItemEventProperties properties)
        {
        }

        /// <summary>Keeps the item saves of this receiver's run from firing receivers again.</summary>
        protected void DisableEventFiring()
        {
            FiringDisabled = true;
        }

        protected void EnableEventFiring()
        {
            FiringDisabled = false;
        }

        internal void Fire(SPItemEventProperties properties)
        {
            bool before = FiringDisabled;
            try
            {
                ItemUpdated(properties);
            }
            finally
            {
                FiringDisabled = before;
            }
        }
    }

    public class SPFieldLookupValue
    {
        public int LookupId { get; set; }
    }

    public class SPFieldLookupValueCollection : List<SPFieldLookupValue>
    {
        /// <summary>Reads a lookup field's value: "id;#title" pairs joined by ";#".</summary>
        public SPFieldLookupValueCollection(string fieldValue)
        {
            string[] parts = (fieldValue ?? "").Split(new[] { ";#" }, StringSplitOptions.None);
            // Only the ids at even positions are kept and the titles after them are skipped;
            // SharePoint's SPFieldLookupValue also exposes the title as LookupValue.
            for (int i = 0; i < parts.Length; i += 2)
                if (parts[i] != "") Add(new SPFieldLookupValue { LookupId = int.Parse(parts[i]) });
        }
    }
}
