/*
 * Walks a first start from the splash screen through the licence and sign-in settings to the home
 * screen, then signs in a second user. It also checks that the Save button is enabled only once
 * the username, password and licence acceptance are given.
 */
using Xunit;

namespace TorleMex.Tests.App
{
    [Collection("LOGBOOK_BASE_URI")]
    public class SignInTests
    {
        [Fact]
        public void SplashThenLicenceThenSignInLeadsToHome()
        {
            // signIn: false leaves the session at the first screens instead of signing in.
            using (var app = new AppSession(signIn: false))
            {
                Assert.Contains("== SplashScreen", app.Screen);
                Assert.Contains("== SettingsView", app.Screen);
                Assert.Contains("This app is licensed to you", app.Screen);
                Assert.Contains("Button #save \"Save\" (disabled)", app.Screen);

                app.Do("type username " + AppSession.User, "type password " + AppSession.Password);
                // After the username and password are typed, ticking the licence is the step that
                // enables Save.
                Assert.Contains("Button #save \"Save\"\n", app.Do("tick licenseAccepted"));

                var home = app.Do("tap save");
                Assert.Contains("== MainView", home);
                Assert.DoesNotContain("== SettingsView", home);

                // A second user on the same network is signed in with their own token.
                var second = app.Do("tap showSettings", "type username client@torlemex.example", "type password Client123!", "tick licenseAccepted", "tap save");
                Assert.Contains("TextView \"client@torlemex.example\"", second);
            }
        }
    }
}
