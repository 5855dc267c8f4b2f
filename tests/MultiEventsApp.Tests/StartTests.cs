/*
 * Checks which page each launch opens: the landing page on a fresh install, login on the next
 * launch, and once signed in, the menu with the profile on top.
 */
using Xamarin.Forms;
using Xunit;

namespace MultiEventsApp.Tests
{
    public class StartTests
    {
        [Fact]
        public void FirstLaunchShowsLandingThenLoginThenMenuWhenSignedIn()
        {
            TestApp.NewInstall();
            TestApp.Launch();
            Assert.IsType<BQLandingPage>(TestApp.Page);
            TestApp.Click("btnRegister");
            Assert.IsType<BQRegistrationStepOne>(TestApp.Page);

            TestApp.Launch();
            Assert.IsType<BQLoginPage>(TestApp.Page);

            TestApp.SignIn();
            TestApp.Launch();
            Assert.IsType<BQMenu>(Application.Current.MainPage);
            Assert.IsType<BQUserProfile>(TestApp.Page);
        }
    }
}
