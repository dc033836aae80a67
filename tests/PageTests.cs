/*
 * Starts the task edit page on its real server once for the class and drives it over HTTP. A GET
 * shows a task, and a postback carrying the page's hidden fields saves or completes it. The farm's
 * Tasks list is then read back to check the stored comments and status.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace Backend.Tests
{
    /// <summary>
    /// The page's real host: the start script's nginx and fastcgi-mono-server4 on loopback, over a
    /// farm where the Multistage host example left one task completed and one open.
    /// </summary>
    public sealed class PageServer : IDisposable
    {
        public const string Tasks = "2f6a9c1d-7b3e-4d5f-8a90-1b2c3d4e5f02";
        private readonly Process script;
        /// <summary>
        /// Redirects are not followed so the tests can read the Location header that a postback
        /// answers with.
        /// </summary>
        public readonly HttpClient Client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }) { Timeout = TimeSpan.FromSeconds(60) };

        public PageServer()
        {
            TestFarm.Copy();
            TestFarm.Main("WorkflowHost", TestFarm.Team, "Multistage", "Shared Documents", "Tasks", "1", TestFarm.Example("workflow", "stages.xml"), "#");
            var start = new ProcessStartInfo("bash", Path.Combine(TestFarm.Root, "TaskWFCT", "start-page.sh")) { UseShellExecute = false };
            start.EnvironmentVariables["SHAREPOINT_FARM"] = Environment.GetEnvironmentVariable("SHAREPOINT_FARM");
            script = Process.Start(start);
            // Polls about once a second for up to a minute until task 2's page answers 200; a
            // refused connection surfaces through Result as an AggregateException and only means
            // the server is not up yet.
            for (int tries = 0; tries < 60; tries++)
            {
                try
                {
                    if (Client.GetAsync(Url(2)).Result.StatusCode == HttpStatusCode.OK) return;
                }
                catch (AggregateException) { }
                Thread.Sleep(1000);
            }
            throw new TimeoutException("the page did not start");
        }

        public static string Url(int id, string list = Tasks)
        {
            return TestFarm.Team + "/_layouts/TaskWFCT.aspx?List=" + list + "&ID=" + id;
        }

        public void Dispose()
        {
            // Sends SIGTERM to the start script through kill, then gives it up to ten seconds to
            // exit.
            Process.Start("kill", "-TERM " + script.Id).WaitForExit();
            script.WaitForExit(10000);
        }
    }

    /// <summary>
    /// xUnit creates one PageServer for all tests of this class and disposes it after them, so the
    /// tests share one farm, and the save and complete steps change task 2 for any test that runs
    /// later.
    /// </summary>
    public class PageTests : IClassFixture<PageServer>
    {
        private readonly PageServer server;

        public PageTests(PageServer server)
        {
            this.server = server;
        }

        private HttpResponseMessage Click(string url, string button, string comments)
        {
            string page = server.Client.GetStringAsync(url).Result;
            // Sends back the page's hidden fields whose names begin with two underscores,
            // HTML-decoded, as a WebForms postback needs; the pattern expects name, id and value
            // in that order.
            var form = Regex.Matches(page, "name=\"(__\\w+)\" id=\"\\w+\" value=\"([^\"]*)\"").Cast<Match>()
                .Select(m => new KeyValuePair<string, string>(m.Groups[1].Value, WebUtility.HtmlDecode(m.Groups[2].Value))).ToList();
            form.Add(new KeyValuePair<string, string>("Comments", comments));
            // Posting the button's name is what makes WebForms raise its click; the value does not
            // matter.
            form.Add(new KeyValuePair<string, string>(button, "x"));
            return server.Client.PostAsync(url, new FormUrlEncodedContent(form)).Result;
        }

        private static System.Xml.Linq.XElement Task(int id)
        {
            return TestFarm.Load().List(TestFarm.Team, "Tasks").Elements("Item").Single(i => (int)i.Attribute("Id") == id);
        }

        [Fact]
        public void ThePageShowsATaskAndSavesOrCompletesIt()
        {
            string open = server.Client.GetStringAsync(PageServer.Url(2)).Result;
            Assert.Contains("Please review the budget plan.</textarea>", open);
            Assert.DoesNotContain("disabled", open);
            Assert.Contains("disabled=\"disabled\" id=\"btnSave\"", server.Client.GetStringAsync(PageServer.Url(1)).Result);

            var saved = Click(PageServer.Url(2), "btnSave", "Looks fine");
            Assert.Equal("/sites/team/Lists/Tasks/AllItems.aspx", saved.Headers.Location.OriginalString);
            Assert.Equal("Looks fine", Task(2).Value("Comments"));
            Assert.Equal("inProgress", Task(2).Value("TaskStatus"));

            // With a Source parameter the page redirects there instead of to the list's AllItems
            // view.
            var completed = Click(PageServer.Url(2) + "&Source=/back", "btnFeedback", "Done");
            Assert.Equal("/back", completed.Headers.Location.OriginalString);
            Assert.Equal("Done", Task(2).Value("Comments"));
            Assert.Equal("complete", Task(2).Value("TaskStatus"));
        }

        [Fact]
        public void AnItemNoWorkflowMadeGivesThePagesOwnError()
        {
            string page = server.Client.GetAsync(PageServer.Url(1, "2f6a9c1d-7b3e-4d5f-8a90-1b2c3d4e5f01")).Result.Content.ReadAsStringAsync().Result;

            Assert.Contains("This list Item is has not beeing created by a workflow.", page);
        }
    }
}
