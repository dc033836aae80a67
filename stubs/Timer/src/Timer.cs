// Stand-in for the farm's timer service: runs the farm's pending search-and-process jobs when
// each falls due (waiting for them), e-mails each job's report, marks it done, then exits.
namespace Microsoft.SharePoint.Timer
{
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Reflection;
    using System.Text;
    using System.Threading;
    using System.Xml.Linq;
    using Microsoft.Office.RecordsManagement.SearchAndProcess;
    using Microsoft.SharePoint.Utilities;

    public static class Program
    {
        public static void Main()
        {
            while (true)
            {
                XElement job = Farm.Open().Root.Elements("Job").Where(j => Farm.Attr(j, "Status") == "Pending")
                    .OrderBy(j => Due(j)).FirstOrDefault();
                // Returns once no job is pending, whereas SharePoint's timer service keeps running
                // as a Windows service and picks up jobs scheduled later.
                if (job == null) return;
                TimeSpan wait = Due(job) - DateTime.UtcNow;
                if (wait > TimeSpan.Zero) Thread.Sleep(wait);
                Run(job);
            }
        }

        private static DateTime Due(XElement job)
        {
            return DateTime.Parse(Farm.Attr(job, "Schedule"), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind).ToUniversalTime();
        }

        private static void Run(XElement job)
        {
            SPWeb web = new SPSite(Farm.Attr(job, "Site")).OpenWeb();
            IProcess processor = (IProcess)Activator.CreateInstance(Assembly.Load(Farm.Attr(job, "Assembly")).GetType(Farm.Attr(job, "Class"), true));
            string[] args = job.Elements("Arg").Select(a => a.Value).ToArray();
            StringBuilder report = new StringBuilder(Farm.Attr(job, "DisplayName")).AppendLine();
            foreach (SPListItem hit in SearchAndProcessItem.Search(job.Document, Farm.Attr(job, "Query"), (int)job.Attribute("ResultsRequested")))
            {
                string message;
                bool done = processor.ProcessItem(hit, args, out message);
                report.AppendLine(hit.ParentList.Title + "/" + hit.Name + ": " + (done ? "done" : "failed") + " - " + message);
            }
            SPUtility.SendEmail(web, false, false, Farm.Attr(job, "UsersToNotify"), Farm.Attr(job, "DisplayName"), report.ToString());
            job.SetAttributeValue("Status", "Done");
            Farm.Save(job.Document);
        }
    }
}
