using System;
using System.IO;
using RevitHost;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Revit2GFC.Tests
{
    /// <summary>Starts the add-in in the runner, as the README does, and captures what it prints.</summary>
    public static class HostFixture
    {
        public static string BaseDir => AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>The add-in folder: the manifest, the data files and the samples.</summary>
        public static string AddinDir => Path.GetFullPath(Path.Combine(BaseDir, ".."));

        public static string Sample(string name) => Path.Combine(AddinDir, "samples", name);

        /// <summary>Copies a sample model to a fresh temporary file, so a save does not touch the original.</summary>
        public static string CopyOfSample(string name)
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + "-" + name);
            File.Copy(Sample(name), path);
            return path;
        }

        public static Host StartHost(string model, StringWriter output)
        {
            Console.SetOut(output);
            var host = new Host(Path.Combine(AddinDir, "Revit2GFC.addin"));
            host.Start();
            host.Open(model);
            return host;
        }
    }
}
