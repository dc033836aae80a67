/*
 * Tests the search-and-collect timer job end to end. Each test provisions the records site,
 * schedules a collect job for the query "budget" with a given hold id and result limit, and runs
 * the timer. It then checks the Collected Held Items list, the mailed report and the job's status.
 */
using System;
using System.Linq;
using Microsoft.Office.Samples.ECM.RecordsManagement.Common;
using Microsoft.SharePoint;
using Xunit;

namespace Backend.Tests
{
    public class CollectTests
    {
        private const string Processor = "Microsoft.Office.Samples.ECM.RecordsManagement.Common.CollectAndHoldProcessor";

        /// <summary>Schedules the job as TestApp does, but already due, and runs the timer.</summary>
        private static string CollectNow(int holdId, int resultsRequested)
        {
            TestFarm.Copy();
            TestFarm.Main("provision", TestFarm.Records, "provision");
            // The job is scheduled one second in the past, so the timer's wait until the due time
            // is not positive and it runs the job without sleeping.
            new JobHelper("TestApp", Processor).ScheduleSearchAndCollectJob(new SPSite(TestFarm.Records).OpenWeb(), "budget",
                DateTime.Now.AddSeconds(-1), holdId, "Budget audit", "legal@contoso.com", resultsRequested);
            return TestFarm.Main("timer");
        }

        private static System.Collections.Generic.List<System.Xml.Linq.XElement> Collected()
        {
            return TestFarm.Load().List(TestFarm.Records, "Collected Held Items").Elements("Item").ToList();
        }

        [Fact]
        public void TheTimerCollectsEachMatchingDocumentOntoTheHoldAndMailsTheReport()
        {
            string mail = CollectNow(2, 10);

            var items = Collected();
            Assert.Equal(new[] { "Collected Held Items/Budget 2027.txt", "Collected Held Items/Budget review.txt" }, items.Select(i => (string)i.Attribute("File")));
            Assert.All(items, i => Assert.Equal("2", (string)i.Elements("Hold").Single().Attribute("Id")));
            Assert.All(items, i => Assert.Null(i.Value("Hold")));
            // Carriage returns are removed first so the header check holds whichever line ending
            // the mail uses.
            Assert.StartsWith("To: legal@contoso.com\nSubject: Budget audit\n", mail.Replace("\r", ""));
            Assert.Contains("Shared Documents/Budget 2027.txt: done", mail);
            Assert.Contains("Shared Documents/Budget review.txt: done", mail);
            Assert.Equal("Done", (string)TestFarm.Load().Element("Job").Attribute("Status"));
        }

        [Fact]
        public void NoMoreThanTheResultsRequestedAreCollected()
        {
            // Two documents match, but the limit of one reaches the search as ResultsRequested, so
            // only one is collected.
            CollectNow(2, 1);

            Assert.Single(Collected());
        }

        [Fact]
        public void WithAnUnknownHoldNothingIsHeldAndTheCopiesKeepTheirHoldValue()
        {
            // With hold 99 both matches are still copied, but the processor reports them as failed
            // and the copies keep 99 as their own Hold value.
            string mail = CollectNow(99, 10);

            var items = Collected();
            Assert.Equal(2, items.Count);
            Assert.All(items, i => Assert.Empty(i.Elements("Hold")));
            Assert.All(items, i => Assert.Equal("99", i.Value("Hold")));
            Assert.Contains("Budget 2027.txt: failed", mail);
        }
    }
}
