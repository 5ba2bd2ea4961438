/*
 * Starts the app on its Welcome page under a fresh home folder and checks the page's view model,
 * its "img" image source and the resolved file manager.
 */
using System.Threading.Tasks;
using VelmeLia.ViewModels;
using VelmeLia.Views;
using Xunit;

namespace VelmeLia.Tests
{
    public class StartTests
    {
        [Fact]
        public async Task The_app_starts_on_the_Welcome_page_with_its_view_model()
        {
            // Sets VELMELIA_HOME to a new empty folder before the app starts.
            TestHome.NewHome();

            var (host, page) = await AppHost.Start<WelcomePage>();
            // Disposes the host even when an assertion fails.
            using (host)
            {
                Assert.IsType<WelcomePageViewModel>(page.BindingContext);
                Assert.NotNull(((Xamarin.Forms.Image)page.FindByName("img")).Source);
                // The platform's file manager reaches the code that looks it up in DependencyService.
                Assert.NotNull(VelmeLia.Utils.FileManagerUtil.FileManager);
            }
        }
    }
}
