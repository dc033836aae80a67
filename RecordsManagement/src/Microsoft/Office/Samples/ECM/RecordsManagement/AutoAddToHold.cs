namespace Microsoft.Office.Samples.ECM.RecordsManagement
{
     using Microsoft.SharePoint;
     using Microsoft.Office.RecordsManagement.Holds;

    public class AutoAddToHold: SPItemEventReceiver
    {
        public const string sItemHeldComments = "Item collected and added to hold";

        public override void ItemUpdated(SPItemEventProperties properties)
        {
            // check the hold field on this item and move it to the hold
            SPListItem item = properties.ListItem;
            // Event firing is turned off before the item is saved below, so that save does not run
            // this handler again, and turned back on however the handler ends.
            base.DisableEventFiring();
            try
            {
                // The hold field must hold an integer hold ID; an empty or non-numeric value makes
                // Parse throw.
                int iHoldID = int.Parse((string)item.Properties["Hold"]);

                // check that the item is not on hold before setting it again
                if (Hold.IsItemOnHold(item, iHoldID) == false)
                    Hold.SetHold(iHoldID, item, sItemHeldComments);

                item.Properties["Hold"] = null;
                item.Update();
            }
            finally
            {
                base.EnableEventFiring();
            }
        }

    }

    
}
