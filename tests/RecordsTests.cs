/*
 * Tests the records-repository provisioning tool and the hold receiver it installs, working
 * against a farm file on disk. Each test first calls TestFarm.Copy so it starts from a fresh farm.
 * It then drives the tool through TestFarm.Main, which takes a program name and arguments and
 * returns the console output. State is checked by reading the farm back as XML through
 * TestFarm.Load.
 */
using System.IO;
using System.Linq;
using Microsoft.SharePoint;
using Xunit;

namespace Backend.Tests
{
    public class RecordsTests
    {
        /// <summary>
        /// Title of the provisioned library; it is also the title the routing entry must carry.
        /// </summary>
        private const string Library = "Collected Held Items";

        /// <summary>
        /// Uploads a one-byte file, overwriting any earlier file of the same name, and sets its
        /// Hold field. The Update call is what fires the ItemUpdated receiver that the tests expect
        /// provisioning to register.
        /// </summary>
        private static SPListItem AddToLibrary(string hold)
        {
            SPList library = new SPSite(TestFarm.Records).OpenWeb().Lists[Library];
            SPListItem item = library.RootFolder.Files.Add("memo.txt", new byte[] { 1 }, true).Item;
            item["Hold"] = hold;
            item.Update();
            return item;
        }

        [Fact]
        public void ProvisionAddsTheLibraryReceiverAndRoutingEntryOnce()
        {
            string farm = TestFarm.Copy();
            TestFarm.Main("provision", TestFarm.Records, "provision");
            byte[] first = File.ReadAllBytes(farm);
            // The second run spells the action with a capital letter, so this checks that the
            // action is matched without regard to case and that a repeat run leaves the farm file
            // byte-for-byte unchanged.
            TestFarm.Main("provision", TestFarm.Records, "Provision");

            Assert.Equal(first, File.ReadAllBytes(farm));
            var library = TestFarm.Load().List(TestFarm.Records, Library);
            Assert.Equal("true", (string)library.Attribute("OnQuickLaunch"));
            Assert.Equal("Text", (string)library.Elements("Field").Single(f => (string)f.Attribute("Name") == "Hold").Attribute("Type"));
            var receiver = library.Elements("EventReceiver").Single();
            Assert.Equal("ItemUpdated", (string)receiver.Attribute("Type"));
            Assert.Equal("Microsoft.Office.Samples.ECM.RecordsManagement.AutoAddToHold", (string)receiver.Attribute("Class"));
            // There must be exactly one routing entry named after the library, even after two
            // provision runs.
            Assert.Single(TestFarm.Load().List(TestFarm.Records, "Record Routing").Elements("Item"), i => i.Value("Title") == Library);
        }

        [Fact]
        public void UnprovisionRemovesEveryRoutingEntryTheLibraryAndTheContentType()
        {
            TestFarm.Copy();
            TestFarm.Main("provision", TestFarm.Records, "provision");
            // Adds a second routing entry for the same library, so unprovision has to remove every
            // matching entry and not just the first.
            new Microsoft.Office.RecordsManagement.RecordsRepository.RecordSeriesCollection(new SPSite(TestFarm.Records).OpenWeb()).Add(Library, Library, "again", null, null, false);

            TestFarm.Main("provision", TestFarm.Records, "unprovision");

            var farm = TestFarm.Load();
            // Only the routing entry that was in the farm beforehand may remain.
            Assert.Equal(new[] { "Contracts" }, farm.List(TestFarm.Records, "Record Routing").Elements("Item").Select(i => i.Value("Title")));
            Assert.Null(farm.List(TestFarm.Records, Library));
            Assert.Empty(farm.List(TestFarm.Records, "Missing Properties").Elements("ContentType"));
        }

        [Fact]
        public void UnprovisionWithoutTheLibraryStillRemovesTheContentType()
        {
            TestFarm.Copy();
            // Runs unprovision on a farm that was never provisioned.
            TestFarm.Main("provision", TestFarm.Records, "unprovision");

            var farm = TestFarm.Load();
            // The farm's single existing routing entry is left untouched.
            Assert.Single(farm.List(TestFarm.Records, "Record Routing").Elements("Item"));
            Assert.Empty(farm.List(TestFarm.Records, "Missing Properties").Elements("ContentType"));
        }

        [Fact]
        public void AWrongArgumentCountPrintsUsageAndChangesNothing()
        {
            string farm = TestFarm.Copy();
            byte[] before = File.ReadAllBytes(farm);

            // Passes one argument after the program name instead of the two the tool needs.
            string output = TestFarm.Main("provision", TestFarm.Records);

            Assert.Equal("Usage: provision <URL of records repository> <provision/unprovision>", output.Trim());
            Assert.Equal(before, File.ReadAllBytes(farm));
        }

        [Fact]
        public void UpdatingAnItemWithAHoldIdPutsItOnThatHoldAndClearsHold()
        {
            TestFarm.Copy();
            TestFarm.Main("provision", TestFarm.Records, "provision");

            // A plain text hold id with no lookup prefix.
            AddToLibrary("2");

            var item = TestFarm.Load().List(TestFarm.Records, Library).Elements("Item").Single();
            Assert.Equal("2", (string)item.Elements("Hold").Single().Attribute("Id"));
            // After placing the item on the hold, the receiver empties the Hold field.
            Assert.Null(item.Value("Hold"));
        }

        [Fact]
        public void TheOtherVersionLooksUpTheLiveHoldsListAndHoldsAnUpdatedItem()
        {
            TestFarm.Copy();
            SPWeb web = new SPSite(TestFarm.Records).OpenWeb();
            // Provisions by calling the library directly, without going through the console tool.
            CollectedHeldItems.HeldItems.Provision(web);

            var field = TestFarm.Load().List(TestFarm.Records, Library).Elements("Field").Single();
            // The Hold field is a lookup bound to the live Holds list and web, matched by their
            // IDs.
            Assert.Equal(web.Lists["Holds"].ID, new System.Guid((string)field.Attribute("List")));
            Assert.Equal(web.ID, new System.Guid((string)field.Attribute("WebId")));

            // A lookup value in "id;#title" form, from which the receiver must take only the id,
            // here 2.
            AddToLibrary("2;#Finance audit 2027");

            Assert.Equal("2", (string)TestFarm.Load().List(TestFarm.Records, Library).Elements("Item").Single().Elements("Hold").Single().Attribute("Id"));
        }

        [Fact]
        public void AnItemAlreadyOnTheHoldIsNotHeldTwice()
        {
            TestFarm.Copy();
            TestFarm.Main("provision", TestFarm.Records, "provision");
            SPListItem item = AddToLibrary("1");

            // Updating again with the same hold fires the receiver a second time, but the item
            // must still end up with only one Hold element.
            item["Hold"] = "1";
            item.Update();

            Assert.Single(TestFarm.Load().List(TestFarm.Records, Library).Elements("Item").Single().Elements("Hold"));
        }
    }
}
