/*
 * Runs the test farm's ApprovalForm command on its example form.xml and checks that the printed
 * output names the task, both reviewers and the final approver, each with account and type.
 */
using Xunit;

namespace Backend.Tests
{
    public class ApprovalFormTests
    {
        [Fact]
        public void TheExampleFormReadsIntoInitForm()
        {
            string output = TestFarm.Main("ApprovalForm", TestFarm.Example("ApprovalForm", "form.xml"));

            Assert.Contains("Task name: Approve the supplier contract", output);
            Assert.Contains("Reviewer: Bob Smith (CONTOSO\\bob, User)", output);
            Assert.Contains("Reviewer: Carol Jones (CONTOSO\\carol, User)", output);
            Assert.Contains("Final approver: Alice Admin (CONTOSO\\alice, User)", output);
        }
    }
}
