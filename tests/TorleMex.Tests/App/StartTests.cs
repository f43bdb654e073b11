/*
 * Checks what happens at app start. A crash report left in Documents is uploaded to the store and
 * then deleted. The server's version data decides whether the upgrade notice or the server's
 * message is shown; each case is set through the session's seed callback.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace TorleMex.Tests.App
{
    [Collection("LOGBOOK_BASE_URI")]
    public class StartTests
    {
        [Fact]
        public void ACrashReportSavedEarlierIsUploadedAtTheNextStart()
        {
            using (var app = new AppSession())
            {
                // Saved as the logger saves a report it could not send: a form body in an RTEX_ file.
                var file = Path.Combine(app.Phone.DataDirectory, "Documents", "RTEX_20261201_010203");
                File.WriteAllText(file, "ErrorMessage=Unhandled%20Exception&UserEmail=auditor%40torlemex.example&Ex=none"
                    + "&DeviceModel=sdk&DevicePlatform=Android&DeviceVersion=1&ProgramVersion=1.0");

                // Launch restarts the app, and this start is what triggers the upload.
                Assert.Contains("== MainView", app.Phone.Launch());

                lock (app.Store.Sync)
                    Assert.Contains(app.Store.ErrorLog, r => r["ErrorMessage"] == "Unhandled Exception" && r["UserEmail"] == AppSession.User);
                // The file is deleted once the upload succeeds.
                Assert.False(File.Exists(file));
            }
        }

        [Fact]
        public void ANewerVersionOnTheServerShowsTheUpgradeNotice()
        {
            // A server version of 1.5 is expected to count as newer than the app's.
            using (var app = new AppSession(seed: s => s.Data.Versions.AndroidVersion = 1.5))
                Assert.Contains("A new version of the app is available. Please upgrade!", app.Screen);
        }

        [Fact]
        public void WhenNotBehindTheServersMessageIsShownInstead()
        {
            // A server version of 1.0 does not count as newer, so the server's message is shown
            // instead of the upgrade notice.
            using (var app = new AppSession(seed: s => { s.Data.Versions.AndroidVersion = 1.0; s.Data.Versions.AndroidMessage = "Service window Sunday 2am"; }))
            {
                Assert.Contains("Service window Sunday 2am", app.Screen);
                Assert.DoesNotContain("Please upgrade!", app.Screen);
            }
        }
    }
}
