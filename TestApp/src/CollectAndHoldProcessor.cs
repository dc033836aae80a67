namespace Microsoft.Office.Samples.ECM.RecordsManagement.Common
{
    using System;
    using Microsoft.Office.RecordsManagement.SearchAndProcess;
    using Microsoft.SharePoint;

    /// <summary>
    /// Copies a hit's document into the records centre's collection library, then sets its Hold
    /// field so that the AutoAddToHold receiver puts the copy on that hold.
    /// Arguments: 0 is the records centre URL, 1 the hold ID.
    /// </summary>
    public class CollectAndHoldProcessor : IProcess
    {
        public bool ProcessItem(SPListItem item, string[] args, out string message)
        {
            try
            {
                using (SPSite site = new SPSite(args[0]))
                using (SPWeb web = site.OpenWeb())
                {
                    SPList collection = web.Lists[HeldItems.sCollectionListName];
                    SPListItem copy = collection.RootFolder.Files.Add(item.File.Name, item.File.OpenBinary(), true).Item;
                    copy[HeldItems.sHoldFieldName] = args[1];
                    copy.Update();
                }
                message = "collected and held on hold " + args[1];
                return true;
            }
            catch (Exception e)
            {
                message = e.Message;
                return false;
            }
        }
    }
}
