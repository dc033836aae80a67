/*
 * Opens the SharePoint site at the URL given as the first argument and, on its root web, runs the
 * held-items provision or unprovision step named by the second argument.
 */
using System;
using Microsoft.SharePoint;

namespace Microsoft.Office.Samples.ECM.RecordsManagement
{
    class Program
    {
        static void Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.WriteLine("Usage: provision <URL of records repository> <provision/unprovision>");
                return;
            }

            using (SPSite siteCollection = new SPSite(args[0]))
            using (SPWeb web = siteCollection.OpenWeb())
            {
                // Lowercasing makes the action case-insensitive; any other word matches no case,
                // so the program exits without doing anything.
                switch(args[1].ToLower())
                {
                    case "provision": HeldItems.Provision(web); break;
                    case "unprovision": HeldItems.unProvision(web); break;
                }
            }
        }
    }
}
