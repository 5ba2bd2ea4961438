/*
 * Shows modal popups through Rg.Plugins.Popup and waits for the user's pick. ItemOption and
 * Pesquisar share one static flag. While either dialog is waiting for an answer, any further call
 * returns at once with null or default instead of stacking a second popup.
 */
using VelmeLia.Core.Models;
using VelmeLia.Database.Collections;
using VelmeLia.Dialogs;
using VelmeLia.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VelmeLia.Helpers
{
    static class DialogsHelper
    {
        /// <summary>
        /// Shared by both methods, so an open search dialog also blocks item options, and the
        /// reverse.
        /// </summary>
        static bool _itemOptionOpen = false;
        public static Task<Itens> ItemOption(
            ProdutosPedido produto)
        {
            // Starts from a fresh Itens holding only the order line's product, and passes the line
            // itself on as context.
            return ItemOption(
                new Itens { Produto = produto.Produto },
                produto);
        }

        public static async Task<Itens> ItemOption(
            Itens item,
            ProdutosPedido produto = null)
        {
            Itens itens = null;
            if (!_itemOptionOpen)
            {
                _itemOptionOpen = true;
                PedidoItemOptions view = new PedidoItemOptions(item, produto);
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(view);
                itens = await view.GetItem();
                // The flag stays set until the user has chosen, as in Pesquisar.
                _itemOptionOpen = false;
            }
            // Null when another dialog was already pending.
            return itens;
        }

        public static async Task<T> Pesquisar<T>(List<Pesquisar<T>> item)
        {
            T resultado = default;
            if (!_itemOptionOpen)
            {
                _itemOptionOpen = true;
                PesquisarDialog<T> view = new PesquisarDialog<T>(item);
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(view);
                resultado = await view.GetItem();
                _itemOptionOpen = false;
            }

            // default of T, for example null or 0, when another dialog was already pending.
            return resultado;
        }
    }
}
