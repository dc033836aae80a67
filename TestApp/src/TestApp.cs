/*
 * Console entry point that opens a SharePoint site and web from the first argument and schedules a
 * search-and-collect job to start one minute after launch, with every other setting read from
 * positional command-line arguments.
 */
namespace Microsoft.Office.Samples.ECM.RecordsManagement
{
    using System;
    using Microsoft.Office.Samples.ECM.RecordsManagement.Common;
    using Microsoft.SharePoint;

    class TestApp
    {
        static void Main(string[] args)
        {
            SearchAndCollectAndHoldNow(args);
        }

        #region Test Harness for Schedule time

        private static void SearchAndCollectAndHoldNow(string[] args)
        {
            var helper = new JobHelper(args[2],  args[3]);
            using (var site = new SPSite(args[0]))
            using (var web = site.OpenWeb())
            {
                // Needs at least eight arguments; int.Parse throws on non-numeric values in
                // args[4] or args[7].
                helper.ScheduleSearchAndCollectJob(web, args[1], 
                    DateTime.Now.AddMinutes(1.0),int.Parse(args[4]), 
                    args[5], args[6], int.Parse(args[7]));
            }
        }

        #endregion
        
    }



}
