namespace Microsoft.Office.Samples.ECM.RecordsManagement
{
    using System;
    using System.Text;
    using Microsoft.SharePoint;
    using Microsoft.Office.RecordsManagement.Holds;
    using Microsoft.Office.RecordsManagement.RecordsRepository;

    // classs to provision the Held Items list

    public class HeldItems 
    {
        public const string sCollectionListName = "Collected Held Items";
        public const string sCollectionListDesc = "List used to store items collected for hold from other locations";
        public const string sHoldFieldName = "Hold";
        public const string sCollectionRSDesc = "Use this record series to send items that are responsive to the a particular holds";

        public static void Provision(SPWeb wRR)
        {
            // create the collection list if needed
            try
            {
                // The indexer throws when no list has this title, so reaching the catch block is
                // what triggers creation; an existing list is left unchanged.
                SPList l = wRR.Lists[sCollectionListName];
                // nothing to do here, list is already created.
            }
            catch (Exception)
            {
                // create the list
                Guid idList = wRR.Lists.Add(sCollectionListName, sCollectionListDesc, SPListTemplateType.DocumentLibrary);
                SPList l = wRR.Lists[idList];
                l.OnQuickLaunch = true;

                // create the hold field on the list
                StringBuilder sb = new StringBuilder();
                sb.Append("<Field Type=\"Text\" DisplayName=\"");
                sb.Append(sHoldFieldName);
                // ColName, ID and StaticName are fixed, so the field keeps the same internal name
                // "Hold" that the update handler reads.
                sb.Append("\" Required=\"TRUE\" MaxLength=\"255\" ID=\"{6900287e-6df1-42ab-878c-2c0d2799eca5}\" SourceID=\"{f4b6b659-73de-4495-9610-64e48aa8f540}\" StaticName=\"Hold\" Name=\"Hold\" ColName=\"nvarchar13\" RowOrdinal=\"0\"/>");
                l.Fields.AddFieldAsXml(sb.ToString());
                l.Update();

                // add the event receiver
                System.Reflection.Assembly a = System.Reflection.Assembly.GetExecutingAssembly();
                // The handler is registered by assembly full name and type name, so this assembly
                // must stay deployed where the farm can load it.
                l.EventReceivers.Add(SPEventReceiverType.ItemUpdated, a.FullName,
                    "Microsoft.Office.Samples.ECM.RecordsManagement.AutoAddToHold");
                l.Update();

                // Add record series to the Record Series list
                RecordSeriesCollection rsc = new RecordSeriesCollection(wRR);
                // The record series shares the list's name; unProvision finds its routing entry by
                // that title.
                rsc.Add(sCollectionListName, sCollectionListName, sCollectionRSDesc, null, null, false);
            }

            
        }

        public static void unProvision(SPWeb wRR)
        {
            // remove the record routing entry
            SPList rr = wRR.Lists["Record Routing"];
            // Walks from the last entry back, so a deletion never shifts an entry not yet checked.
            for (int x = rr.ItemCount - 1; x >= 0; --x)
            {
                if (rr.Items[x].Title == sCollectionListName)
                    rr.Items[x].Delete();
            }

            // remove the collected item list
            try
            {
                SPList sl = wRR.Lists[sCollectionListName];
                // Deletion is switched on and saved first, so Delete is not refused for a list
                // that disallows it.
                sl.AllowDeletion = true;
                sl.Update();
                sl.Delete();
            }
            catch (Exception e)
            {
                // fine, doesn't need to exist
            }

            // remove the content type
            try
            {
                // Any failure here, including a missing list or content type, is ignored so
                // removal can run more than once.
                SPList cl = wRR.Lists["Missing Properties"];
                SPContentType ct = cl.ContentTypes[sCollectionListName];
                ct.Delete();
                cl.Update();
            }
            catch (Exception e)
            {
                //fine, doesn't need to exist
            }
        }

    }
}
