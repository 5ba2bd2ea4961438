/*
 * Reorders the customer list so the first customer flagged as negative comes first, followed by
 * all others in Fantasia order. ReorderListView numbers each Clientes through its Index, then
 * rebinds listClientes to the items sorted by that Index.
 */
namespace VelmeLia.Views
{
    using Acr.UserDialogs;
    using Prism.Navigation;
    using Rg.Plugins.Popup.Extensions;
    using VelmeLia.Database.Collections;
    using VelmeLia.Renders;
    using VelmeLia.Services;
    using System;
    using System.Linq;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    public partial class EscolheClientePage : CustomContentPage
    {
        #pragma warning disable 169 // "The field is never used"

        private void ReorderListView()
        {
            // Any failure, such as a null ItemsSource or an item that isn't a Clientes, is
            // swallowed, so the list keeps its order though some Index values may already be
            // rewritten.
            try
            {
                var currentIndex = 3;
                var proximoNegativado = listClientes.ItemsSource?.Cast<Clientes>()
                                                    .Select((x, i) => new { Item = x, Index = i })
                                                    .FirstOrDefault(x => x.Item.IsNegative);
                if (proximoNegativado != null)
                {
                    foreach (var cliente in listClientes.ItemsSource)
                    {
                        // The counter, starting at 3, is compared with the debtor's list position:
                        // with the debtor at position 5, positions 0 and 1 get 3 and 4, and the
                        // debtor gets 5.
                        if (currentIndex >= proximoNegativado.Index)
                        {
                            break;
                        }

                        (cliente as Clientes).Index = currentIndex;
                        currentIndex++;
                    }

                    proximoNegativado.Item.Index = currentIndex;
                }

                // Skipping one number keeps every later Index above the debtor's.
                currentIndex += 1;
                // The first loop numbers customers by list position, while this loop walks them by
                // Fantasia and overwrites any Index already given but the debtor's, so later
                // debtors are numbered with the rest.
                foreach (var cliente in listClientes.ItemsSource.Cast<Clientes>().OrderBy(x => x.Fantasia))
                {
                    if (cliente != proximoNegativado?.Item)
                    {
                        cliente.Index = currentIndex;
                        currentIndex++;
                    }
                }

                listClientes.ItemsSource = listClientes.ItemsSource.Cast<Clientes>()
                                                       .OrderBy(x => x.Index).ThenBy(x => !x.IsOrderInMonth)
                                                       .Select(x => x);
            }
            catch
            {
            }
        }

        #pragma warning restore 169 // "The field is never used"
    }
}
