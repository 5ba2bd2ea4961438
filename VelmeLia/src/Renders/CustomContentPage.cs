/*
 * Extends ContentPage with a bindable boolean flag, false by default, and a settable parameterless
 * action; this class only stores both and never reads the flag or invokes the action.
 */
using System;
using Xamarin.Forms;

namespace VelmeLia.Renders
{
    public class CustomContentPage : ContentPage
    {
        public static readonly BindableProperty EnableBackButtonOverrideProperty =
         BindableProperty.Create("EnableBackButtonOverride", typeof(bool), typeof(CustomContentPage), false);
        public bool EnableBackButtonOverride
        {
            get { return (bool)GetValue(EnableBackButtonOverrideProperty); }
            set { SetValue(EnableBackButtonOverrideProperty, value); }
        }

        /// <summary>
        /// Null unless a caller assigns it, so any code invoking it must check for null first.
        /// </summary>
        public Action CustomBackButtonAction { get; set; }

        public CustomContentPage()
        {
        }
    }
}
