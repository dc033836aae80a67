using System;
using System.Collections.Generic;
using System.Text;
using System.Reflection;

using Microsoft.SharePoint;
using Microsoft.Office;
using Microsoft.Office.RecordsManagement;
using Microsoft.Office.RecordsManagement.RecordsRepository;
using Microsoft.Office.RecordsManagement.Holds;

namespace CollectedHeldItems
{
    /// <summary>
    /// Define programme wide variables used to provision hols in a compatible way.
    /// </summary>
    public class HeldItems
    {

        public const string sCollectionListName = "Collected Held Items";
        public const string sCollectionListDesc = "List used to store items collected for hold from other locations";

        public const string sHoldLookupFieldName = "Hold";
        public const string sCollectionRSDesc = "Use this record series to send items that are responsive to the a particular set of holds";

        /// <summary>
        /// Provision records repository - install the collection library, its hold lookup field, event receiver and record series
        /// </summary>
        public static void Provision(SPWeb wRR)
        {

            //Create a colleciton "holding area" list type and attach handlers
            SPList CollectionList = wRR.Lists[wRR.Lists.Add(sCollectionListName, sCollectionListDesc, SPListTemplateType.DocumentLibrary)];

            //Add RM feature to the list - declare lookup field for holds.
            SPList HoldList = wRR.Lists["Holds"];
            StringBuilder sbHoldLookupField = new StringBuilder();
            // The Name and StaticName "Hold" in this XML must match sHoldLookupFieldName and the
            // AfterProperties key the receiver reads.
            sbHoldLookupField.Append("<Field Type=\"LookupMulti\" DisplayName=\"Hold\" Required=\"TRUE\" List=\"");
            sbHoldLookupField.Append(HoldList.ID.ToString("B"));
            sbHoldLookupField.Append("\" WebId=\"");
            sbHoldLookupField.Append(wRR.ID);
            sbHoldLookupField.Append("\" ShowField=\"Title\" ID=\"{7d7fca2b-e197-42b6-98e4-0006202a685d}\" ");
            sbHoldLookupField.Append(" SourceID=\"");
            // The SourceID is taken from the live Holds list, so that list must exist before
            // provisioning runs.
            sbHoldLookupField.Append (HoldList.ID);
            sbHoldLookupField.Append ("\" StaticName=\"Hold\" Name=\"Hold\" ColName=\"int1\" RowOrdinal=\"0\" Group=\"\" Mult=\"TRUE\" Sortable=\"FALSE\" Version=\"2\" Description=\"This is the description of the hold column\"/>");
            CollectionList.Fields.AddFieldAsXml (sbHoldLookupField.ToString());
            CollectionList.Update();

            //Add event handler to the list on Updated event - used to assocaite item that are being updated with holds
            Assembly asCurrent = Assembly.GetExecutingAssembly();
            // The receiver is found by its full class name in this assembly, so this string must
            // match the AutoAddToHold class and its namespace.
            CollectionList.EventReceivers.Add(SPEventReceiverType.ItemUpdated, asCurrent.FullName, "CollectedHeldItems.AutoAddToHold");
            CollectionList.Update();

            //Create a record series for collected items
            RecordSeriesCollection rsCollection = new RecordSeriesCollection(wRR);
            // The record series reuses the list name, which keeps the two linked by one shared
            // title.
            rsCollection.Add(sCollectionListName, sCollectionListName, sCollectionRSDesc,  null, null, false);

        }

        public static void unProvision(SPWeb wRR)
        {

        }
    }

    /// <summary>
    /// Class to handle event receiver that auto adds to collection list to hold.
    /// </summary>
    public class AutoAddToHold : SPItemEventReceiver
    {
        public const String sItemHeldComments = "Item collected and added to hold";

        public override void ItemUpdated(SPItemEventProperties properties)
        {
            base.ItemUpdated(properties);

            //Get the selected hold from the model
            SPFieldLookupValueCollection heldLookupCollection = new SPFieldLookupValueCollection((string)properties.AfterProperties["Hold"]);

            //Start from the end of the hold collection
            SPListItem liItem = properties.ListItem;
            SPFieldLookupValue vHold;

            //Loop through the colleciton backwards so that we dont mess up as we remove
            for (int i = heldLookupCollection.Count - 1; i >= 0; i--)
            {
                vHold = heldLookupCollection[i];
                // Only holds the item is not already under get a new SetHold call, so repeated
                // updates do not place it on the same hold twice.
                if (!Hold.IsItemOnHold(liItem, vHold.LookupId))
                {
                    Hold.SetHold(vHold.LookupId, liItem, sItemHeldComments);
                }
                // The value is removed whether or not a hold was set, so the collection is empty
                // when the loop ends.
                heldLookupCollection.Remove(vHold);
            }


        }
    }
}
