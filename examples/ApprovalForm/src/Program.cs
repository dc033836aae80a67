// Example: reads an approval initiation form into InitForm and prints it.
namespace Microsoft.Office.Samples.ECM.Workflow.StateMachineApproval
{
    using System;
    using System.IO;
    using System.Xml.Serialization;

    /// <summary>
    /// Reads the initiation form XML file named by the only argument into InitForm through
    /// XmlSerializer, then prints its task name, instruction and one line per reviewer and final
    /// approver.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.WriteLine("Usage: ApprovalForm <initiation form XML file>");
                return;
            }

            InitForm form;
            // The reader is closed once Deserialize returns; a file that doesn't match InitForm
            // throws here.
            using (StreamReader reader = new StreamReader(args[0]))
                form = (InitForm)new XmlSerializer(typeof(InitForm)).Deserialize(reader);

            Console.WriteLine("Task name: " + form.TaskName);
            Console.WriteLine("Instruction: " + form.Instruction);
            Print("Reviewer", form.Reviewer);
            Print("Final approver", form.FinalApprover);
        }

        private static void Print(string role, Person[] people)
        {
            // A null or empty array prints "none", so each role always gets at least one line.
            if (people == null || people.Length == 0) Console.WriteLine(role + ": none");
            else foreach (Person p in people) Console.WriteLine(role + ": " + p.DisplayName + " (" + p.AccountId + ", " + p.AccountType + ")");
        }
    }
}
