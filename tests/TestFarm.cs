using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Xunit;

// Every test sets SHAREPOINT_FARM and captures standard output, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Backend.Tests
{
    /// <summary>A fresh copy of the example farm per test, and ways to read it and run the programs.</summary>
    internal static class TestFarm
    {
        public const string Records = "http://localhost:8080/sites/records";
        public const string Team = "http://localhost:8080/sites/team";
        public static readonly string Root = FindRoot(AppDomain.CurrentDomain.BaseDirectory);

        private static string FindRoot(string dir)
        {
            return File.Exists(Path.Combine(dir, "Backend.slnx")) ? dir : FindRoot(Path.GetDirectoryName(dir.TrimEnd('/')));
        }

        /// <summary>Copies the example farm to a new temporary folder and makes it the farm; returns farm.xml's path.</summary>
        public static string Copy()
        {
            string from = Path.Combine(Root, "examples", "farm");
            string dir = Path.Combine(Path.GetTempPath(), "farm-" + Guid.NewGuid().ToString("N"));
            foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
            {
                string to = dir + file.Substring(from.Length);
                Directory.CreateDirectory(Path.GetDirectoryName(to));
                File.Copy(file, to);
            }
            string path = Path.Combine(dir, "farm.xml");
            Environment.SetEnvironmentVariable("SHAREPOINT_FARM", path);
            return path;
        }

        public static XElement Load()
        {
            return XDocument.Load(Environment.GetEnvironmentVariable("SHAREPOINT_FARM")).Root;
        }

        public static XElement List(this XElement farm, string site, string title)
        {
            return farm.Elements("Site").First(s => (string)s.Attribute("Url") == site).Elements("List").FirstOrDefault(l => (string)l.Attribute("Title") == title);
        }

        public static string Value(this XElement item, string name)
        {
            return (string)item.Elements("Value").FirstOrDefault(v => (string)v.Attribute("Name") == name);
        }

        /// <summary>Runs a program's Main as its command line would, and returns what it printed.</summary>
        public static string Main(string assembly, params string[] args)
        {
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                MethodInfo main = Assembly.Load(assembly).EntryPoint;
                main.Invoke(null, main.GetParameters().Length == 0 ? null : new object[] { args });
            }
            finally
            {
                Console.SetOut(console);
            }
            return output.ToString();
        }

        public static string Example(params string[] path)
        {
            return Path.Combine(new[] { Root, "examples" }.Concat(path).ToArray());
        }
    }
}
