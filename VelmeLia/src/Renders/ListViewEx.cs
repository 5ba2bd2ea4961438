/*
 * Turns ListView item taps into an ICommand call. Both constructors subscribe the same handler. It
 * wraps the tapped index and item into one parameter object, runs the bound command, and then
 * clears the selection.
 */
using VelmeLia.Models;
using System.Windows.Input;
using Xamarin.Forms;

namespace VelmeLia.Renders
{
    public class ListViewEx : ListView
    {
        /// <summary>
        /// The default is null, so until a command is bound, taps only clear the selection.
        /// </summary>
        public static BindableProperty TappedCommandProperty =
        BindableProperty.Create(
            propertyName: "TappedCommand",
            returnType: typeof(ICommand),
            declaringType: typeof(ListViewEx),
            defaultValue: default(ICommand));

        public ICommand TappedCommand
        {
            get { return (ICommand)GetValue(TappedCommandProperty); }
            set { SetValue(TappedCommandProperty, value); }
        }

        public ListViewEx() : base()
        {
            ItemTapped += ListViewEx_ItemTapped;
        }

        public ListViewEx(ListViewCachingStrategy cachingStrategy) : base(cachingStrategy)
        {
            ItemTapped += ListViewEx_ItemTapped;
        }

        private void ListViewEx_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // CanExecute is asked with null while Execute receives the wrapped parameter, so a
            // command that gates on its argument sees null here.
            if (TappedCommand != null && TappedCommand.CanExecute(null))
            {
                var tappedCommnadParam = new ListViewExTappedParam()
                {
                    Index = e.ItemIndex,
                    Item = e.Item
                };
                TappedCommand.Execute(tappedCommnadParam);
            }

            // Runs whether or not the command executed, so a tapped row never stays selected.
            SelectedItem = null;
        }
    }
}
