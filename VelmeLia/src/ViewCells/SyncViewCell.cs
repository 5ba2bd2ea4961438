/*
 * Builds the row in code, binding its two labels and a tap recognizer to the cell's own bindable
 * properties, with the cell as the source. Values that the list binds onto the cell therefore flow
 * into the view, and a tap anywhere on the row executes SyncCommand.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace VelmeLia.ViewCells
{
    /// <summary>
    /// A row of the sync page: the name of the data and its last sync date; a tap runs its sync.
    /// </summary>
    public class SyncViewCell : ViewCell
    {
        public static BindableProperty SyncCommandProperty =
            BindableProperty.Create(nameof(SyncCommand), typeof(ICommand), typeof(SyncViewCell));

        public static BindableProperty SyncDateProperty =
            BindableProperty.Create(nameof(SyncDate), typeof(DateTime), typeof(SyncViewCell), default(DateTime));

        public static BindableProperty SyncNameProperty =
            BindableProperty.Create(nameof(SyncName), typeof(string), typeof(SyncViewCell));

        /// <summary>
        /// ViewCell has no IsVisible of its own, so this one forwards each change to the content
        /// view, which the constructor has already built by the time any binding changes the value.
        /// </summary>
        public static BindableProperty IsVisibleProperty =
            BindableProperty.Create(nameof(IsVisible), typeof(bool), typeof(SyncViewCell), true,
                propertyChanged: (cell, oldValue, newValue) => ((SyncViewCell)cell).View.IsVisible = (bool)newValue);

        public ICommand SyncCommand
        {
            get { return (ICommand)GetValue(SyncCommandProperty); }
            set { SetValue(SyncCommandProperty, value); }
        }

        public DateTime SyncDate
        {
            get { return (DateTime)GetValue(SyncDateProperty); }
            set { SetValue(SyncDateProperty, value); }
        }

        public string SyncName
        {
            get { return (string)GetValue(SyncNameProperty); }
            set { SetValue(SyncNameProperty, value); }
        }

        public bool IsVisible
        {
            get { return (bool)GetValue(IsVisibleProperty); }
            set { SetValue(IsVisibleProperty, value); }
        }

        public SyncViewCell()
        {
            var nome = new Label { FontAttributes = FontAttributes.Bold };
            nome.SetBinding(Label.TextProperty, new Binding(nameof(SyncName), source: this));

            var data = new Label();
            // With no date bound, the default DateTime is shown, dated in the year 0001.
            data.SetBinding(Label.TextProperty, new Binding(nameof(SyncDate), stringFormat: "Última sincronização: {0:dd/MM/yyyy HH:mm}", source: this));

            var tap = new TapGestureRecognizer();
            // No command parameter is bound, so SyncCommand receives null.
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(nameof(SyncCommand), source: this));

            View = new StackLayout
            {
                Padding = 10,
                Children = { nome, data },
                GestureRecognizers = { tap }
            };
        }
    }
}
