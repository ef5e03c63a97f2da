using System;
using System.IO;
using Ustation;
using Xunit;

namespace Bentley.APModeling.Info.Tests
{
    // the MicroStation stand-in on a copy of the sample design, with the user preferences in a folder of the test's own
    public sealed class TestHost : IDisposable
    {
        public readonly string Folder;
        public readonly Session Session;

        public TestHost(string prefsFolder = null)
        {
            Folder = Path.Combine(Path.GetTempPath(), "apm-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            string sample = Path.Combine(Folder, "sample.dgn");
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sample.dgn"), sample);
            System.Environment.SetEnvironmentVariable("MS_USERPREF", Path.Combine(prefsFolder ?? Folder, "personal.upf"));
            Session = new Session(sample);
        }

        public void Keyin(string text)
        {
            bool done = Session.Keyin(text);
            Assert.True(done && null == Session.LastError, string.Join("\n", Session.Messages));
        }

        public void Dispose()
        {
            Session.Exit();
            Directory.Delete(Folder, true);
        }
    }
}
