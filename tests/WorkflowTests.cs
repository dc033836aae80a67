/*
 * Runs the Multistage and Signatures workflows through the WorkflowHost program on the team site,
 * then checks the Tasks list and the console output. The first command-line argument is always the
 * site URL, followed by the workflow, the document library, the task list, the item id and the
 * initiation form. Any extra arguments are outcomes, passed in order after the form. A separate
 * test calls SignatureLineHelper directly on a stored document to check how signature lines are
 * read.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Office.Samples.ECM.Workflow;
using Xunit;

namespace Backend.Tests
{
    public class WorkflowTests
    {
        /// <summary>
        /// Copies a fresh farm on every call, so when one test hosts twice, the Tasks list read
        /// afterwards reflects only the second run.
        /// </summary>
        private static string Host(string workflow, int item, string form, params string[] outcomes)
        {
            TestFarm.Copy();
            return TestFarm.Main("WorkflowHost", new[] { TestFarm.Team, workflow, "Shared Documents", "Tasks", item.ToString(), form }.Concat(outcomes).ToArray());
        }

        private static XElement[] Tasks()
        {
            return TestFarm.Load().List(TestFarm.Team, "Tasks").Elements("Item").ToArray();
        }

        /// <summary>An initiation form with one single-participant stage per "duration units" entry.</summary>
        private static string Stages(params string[] durations)
        {
            XNamespace my = "http://schemas.microsoft.com/office/infopath/2003/myXSD/2006-04-28T22:44:03";
            // Form files go to a temporary path that is not deleted here.
            string path = Path.GetTempFileName();
            // Each duration string is split on a space: the first part becomes Duration and the
            // second DurationUnits, and the whole string is used as the stage name. For example,
            // "2 Weeks" gives a Duration of 2 and units of Weeks. A string with no space throws.
            // Both stop flags are false, so every stage runs.
            new XElement(my + "WorkflowStages", new XElement(my + "StopOnRejected", "false"), new XElement(my + "StopOnDeleted", "false"),
                durations.Select(d => new XElement(my + "Stages", new XElement(my + "StageName", d),
                    new XElement(my + "Duration", d.Split(' ')[0]), new XElement(my + "DurationUnits", d.Split(' ')[1]),
                    new XElement(my + "Tasks", new XElement(my + "TaskTitle", "Check"),
                        new XElement(my + "Participants", new XElement(my + "Person", new XElement(my + "AccountId", "CONTOSO\\bob"))))))).Save(path);
            return path;
        }

        [Fact]
        public void MultistageRunsEachStageWithOneTaskPerParticipantThenMailsCompletion()
        {
            string output = Host("Multistage", 1, TestFarm.Example("workflow", "stages.xml"), "#", "#", "#");

            // Each IndexOf call returns -1 when its text is missing, and 0 <= review rules that
            // out. The chained comparisons then require the two stages and the completion message
            // to appear in that order.
            int review = output.IndexOf("begun stage: Review"), approval = output.IndexOf("begun stage: Approval"), done = output.IndexOf("has completed");
            Assert.True(0 <= review && review < approval && approval < done, output);
            Assert.Contains("There are 2 task(s) in this stage.", output);
            Assert.Contains("There are 1 task(s) in this stage.", output);
            var tasks = Tasks();
            // Tasks appear in creation order: the two participants of the first stage, then the
            // single participant of the second.
            Assert.Equal(new[] { "CONTOSO\\bob", "CONTOSO\\carol", "CONTOSO\\alice" }, tasks.Select(t => t.Value("AssignedTo")));
            // Due dates are rounded to whole days from now, so the first stage's tasks are due in
            // 7 days and the second stage's in 2.
            Assert.Equal(new[] { 7, 7, 2 }, tasks.Select(t => (int)Math.Round((DateTime.Parse(t.Value("DueDate"), CultureInfo.InvariantCulture) - DateTime.Now).TotalDays)));
            Assert.All(tasks, t => Assert.Equal("Completed", t.Value("Status")));
        }

        [Theory]
        [InlineData("@")]
        [InlineData("delete")]
        public void ARejectedOrDeletedTaskEndsTheWorkflowWhenItsStopFlagIsSet(string outcome)
        {
            string output = Host("Multistage", 1, TestFarm.Example("workflow", "stages.xml"), outcome);

            // The single outcome must stop the run before the second stage begins, while the
            // completion message still prints.
            Assert.DoesNotContain("begun stage: Approval", output);
            Assert.Contains("has completed", output);
            Assert.Contains(": Completed", output);
        }

        [Fact]
        public void StageDurationsCountWeeksAsSevenDaysAndUnparsableAsNoDueDate()
        {
            // "3 DAYS" checks that units are matched without regard to case, and "soon" cannot be
            // parsed as a number. Three outcomes are given, one for each single-task stage.
            Host("Multistage", 1, Stages("2 Weeks", "3 DAYS", "soon Days"), "#", "#", "#");

            var due = Tasks().Select(t => DateTime.Parse(t.Value("DueDate"), CultureInfo.InvariantCulture)).ToArray();
            // 2 weeks counts as 2 × 7 = 14 days.
            Assert.Equal(14, (int)Math.Round((due[0] - DateTime.Now).TotalDays));
            Assert.Equal(3, (int)Math.Round((due[1] - DateTime.Now).TotalDays));
            // A duration that cannot be parsed leaves the due date at DateTime.MinValue.
            Assert.Equal(DateTime.MinValue, due[2]);
        }

        [Fact]
        public void SignaturesMakesOneTaskPerUnsignedLineOneAtATimeWhenSerial()
        {
            string serial = TestFarm.Example("workflow", "signatures-serial.xml");
            // When run with no outcomes, the serial form creates only the first task, because each
            // later task waits for the one before it.
            Host("SignaturesWorkflow", 4, serial);
            Assert.Single(Tasks());

            string output = Host("SignaturesWorkflow", 4, serial, "#", "#");

            var tasks = Tasks();
            // The second line's suggested signer cannot be resolved, so its task gets the fallback
            // title and a different assignee.
            Assert.Equal(new[] { "Please sign the document", "Suggested signer could not be found.  Please assign." }, tasks.Select(t => t.Value("Title")));
            Assert.Equal(new[] { "CONTOSO\\bob", "CONTOSO\\alice" }, tasks.Select(t => t.Value("AssignedTo")));
            // The task stores the line id in upper case inside braces. GetSigLines, below, yields
            // Guid.ToString(), which is lower case with no braces.
            Assert.Equal("{6A1F3C2E-8B4D-4E0A-9C11-2B7D5E3F4A01}", tasks[0].Value("SigSpotId"));
            Assert.Equal("Sign", tasks[0].Value("BBarBtnTitle"));
            Assert.Contains("To: alice@contoso.com", output);
            Assert.Contains("Subject: Signature workflow - Completed", output);
        }

        [Fact]
        public void SignatureLinesSkipTheSignedLineAndReadMissingAttributesAsEmpty()
        {
            // The document bytes are copied into a MemoryStream before being parsed.
            var lines = new SignatureLineHelper().GetSigLines(new MemoryStream(File.ReadAllBytes(TestFarm.Example("farm", "Shared Documents", "Contract.docx"))));

            // The signed line does not appear in the result; only the two unsigned lines remain.
            Assert.Equal(new[] { "6a1f3c2e-8b4d-4e0a-9c11-2b7d5e3f4a01", "6a1f3c2e-8b4d-4e0a-9c11-2b7d5e3f4a02" }, lines.Select(l => l.ID.ToString()));
            Assert.Equal("Outside Counsel", lines[1].SuggestedSigner);
            // Attributes missing from the line come back as empty strings, not null.
            Assert.Equal("", lines[1].SuggestedSignerTitle);
            Assert.Equal("", lines[1].SuggestedSignerEmail);
        }

        [Fact]
        public void ADeletedSignatureTaskIsReportedInTheFinalMail()
        {
            // The first outcome deletes a task under the parallel form, and the second finishes
            // the other task.
            string output = Host("SignaturesWorkflow", 4, TestFarm.Example("workflow", "signatures-parallel.xml"), "delete", "#");

            Assert.Contains("Subject: Signature workflow - Some tasks have been deleted", output);
        }

        [Fact]
        public void ADocumentWithNoUnsignedLineEndsAtOnce()
        {
            // Item 5 has no unsigned line, so no outcomes are passed and no task may be created.
            string output = Host("SignaturesWorkflow", 5, TestFarm.Example("workflow", "signatures-serial.xml"));

            Assert.Contains("Subject: Signature workflow - No unsigned signature lines found", output);
            Assert.Empty(Tasks());
        }
    }
}
