namespace Microsoft.Office.Samples.ECM.RecordsManagement.Common
{
    using System;
    using System.Globalization;
    using Microsoft.Office.RecordsManagement.SearchAndProcess;
    using Microsoft.SharePoint;

    /// <summary>Schedules search-and-process jobs whose hits are handed to the named processor class.</summary>
    public class JobHelper
    {
        private readonly string assemblyName;
        private readonly string className;

        public JobHelper(string assemblyName, string className)
        {
            this.assemblyName = assemblyName;
            this.className = className;
        }

        /// <summary>
        /// Adds a job on the records centre web to the timer for schedule; the processor gets the
        /// records centre URL and the hold ID.
        /// </summary>
        public void ScheduleSearchAndCollectJob(SPWeb web, string keywordQuery, DateTime schedule, int holdId, string displayName, string usersToNotify, int resultsRequested)
        {
            SearchAndProcessItem job = new SearchAndProcessItem(keywordQuery, null, assemblyName, className);
            job.DisplayName = displayName;
            job.UsersToNotify = usersToNotify;
            job.ResultsRequested = resultsRequested;
            job.MethodArgs = new string[] { web.Url, holdId.ToString(CultureInfo.InvariantCulture) };
            job.Add(web, schedule);
        }
    }
}
