/*
 * Implements IApplicationUtils by finishing the activity that the CurrentActivity plugin currently
 * tracks.
 */
using Plugin.CurrentActivity;
using VelmeLia.Interfaces;

namespace VelmeLia.Droid.Utils
{
    public class ApplicationUtils : IApplicationUtils
    {
        public void ExitApplication()
        {
            CrossCurrentActivity.Current.Activity.Finish();
        }
    }
}
