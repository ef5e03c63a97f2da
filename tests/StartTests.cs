using System.IO;
using Xunit;

namespace Bentley.APModeling.Info.Tests
{
    public class StartTests
    {
        [Fact]
        public void LoadReadsTheKeyinTableAndUnloadKeepsTheUserPreferences()
        {
            string prefs;
            using (TestHost host = new TestHost())
            {
                host.Keyin("mdl load APModelingInfo");
                // On load, the key-in table is echoed in the messages, each line indented by two
                // spaces.
                Assert.Contains("  APModelingInfo SETTING OPEN", host.Session.Messages);
                Assert.Contains("  APModelingInfo APM FIXMONIKER", host.Session.Messages);
                APModelingInfoApp.Instance.UserPref.infoDlg.splitScale = 0.6;
                // Exit writes the preferences into the host's folder. They are copied to a folder
                // of their own for the second host.
                host.Keyin("exit");

                prefs = Path.Combine(Path.GetTempPath(), "apm-prefs-" + System.Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(prefs);
                File.Copy(Path.Combine(host.Folder, "ApmUserPref.xml"), Path.Combine(prefs, "ApmUserPref.xml"));
            }
            // The add-in named here is loaded at start, with no load key-in. It is cleared in
            // finally so later hosts start without it.
            System.Environment.SetEnvironmentVariable("MS_DGNAPPS", "APModelingInfo");
            try
            {
                using (TestHost host = new TestHost(prefs))
                    Assert.Equal(0.6, APModelingInfoApp.Instance.UserPref.infoDlg.splitScale);
            }
            finally
            {
                System.Environment.SetEnvironmentVariable("MS_DGNAPPS", null);
            }
            Directory.Delete(prefs, true);
        }

        [Fact]
        public void UserPreferencesOutOfRangeOrUnreadableGiveTheDefaults()
        {
            using (TestHost host = new TestHost())
            {
                string file = Path.Combine(host.Folder, "ApmUserPref.xml");
                // Each field out of range falls back to its own default: splitScale 5 gives 0.3,
                // dlgWidth -3 and ngDlgWidth 0 give 820, importMode 7 gives 2, and displayAngle 10
                // gives π. The in-range ngDlgHeight of 300 is kept.
                File.WriteAllText(file, "<ApmUserPref><infoDlg><splitScale>5</splitScale></infoDlg>"
                    + "<setting><dlgWidth>-3</dlgWidth><importMode>7</importMode><ngDlgWidth>0</ngDlgWidth><ngDlgHeight>300</ngDlgHeight></setting>"
                    + "<dimension><displayAngle>10</displayAngle></dimension></ApmUserPref>");
                ApmUserPref userPref = ApmUserPref.LoadFromFile();
                Assert.Equal(0.3, userPref.infoDlg.splitScale);
                Assert.Equal(820, userPref.setting.dlgWidth);
                Assert.Equal(2, userPref.setting.importMode);
                Assert.Equal(820, userPref.setting.ngDlgWidth);
                Assert.Equal(300, userPref.setting.ngDlgHeight);
                Assert.Equal(System.Math.PI, userPref.dimension.displayAngle);

                File.WriteAllText(file, "not xml");
                // A file that cannot be read gives all the defaults, 410 for ngDlgHeight.
                Assert.Equal(410, ApmUserPref.LoadFromFile().setting.ngDlgHeight);
            }
        }
    }
}
