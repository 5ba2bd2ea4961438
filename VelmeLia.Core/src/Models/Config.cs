/*
 * Exposes persisted app settings as static properties that read and write Xamarin.Essentials
 * Preferences directly, so each get queries the platform key-value store and each set stores the
 * value at once, with no in-memory copy kept here. Each property owns one key string, and a key
 * that was never stored returns the default given to Get: false, 0, string.Empty, a built-in
 * lookup address, or new DateTime(), which is DateTime.MinValue. Renaming a key string leaves the
 * old stored value under the old key, so the property reads its default again.
 */
using System;

using Xamarin.Essentials;

namespace VelmeLia.Core.Models
{
    public class Config
    {
        #region Updatable Preferences

        /// <summary>
        /// False until something stores true under "preference_migration".
        /// </summary>
        public static bool PreferenceMigration
        {
            get => Preferences.Get("preference_migration", false);
            set => Preferences.Set("preference_migration", value);
        }

        /// <summary>
        /// Both version numbers default to 0, so a stored 0 and a never-stored value read the same.
        /// </summary>
        public static int VersionApp
        {
            get => Preferences.Get("new_version_app", 0);
            set => Preferences.Set("new_version_app", value);
        }

        public static int DbVersion
        {
            get => Preferences.Get("new_db_version", 0);
            set => Preferences.Set("new_db_version", value);
        }

        /// <summary>
        /// Defaults to 0 before the first set.
        /// </summary>
        public static int LastIdPedido
        {
            get => Preferences.Get("last_id_pedido", 0);
            set => Preferences.Set("last_id_pedido", value);
        }

        /// <summary>
        /// Returns string.Empty, not null, until an address is stored.
        /// </summary>
        public static string WebServiceUrl
        {
            get => Preferences.Get("new_webservice_url", string.Empty);
            set => Preferences.Set("new_webservice_url", value);
        }

        /// <summary>
        /// Address of the CNPJ lookup; the CNPJ is appended to it.
        /// </summary>
        public static string CnpjServiceUrl
        {
            // The literal is only the fallback for an absent key, so changing it affects only
            // installs that never set this key, and the CNPJ is appended with no separator added.
            get => Preferences.Get("cnpj_service_url", "https://receitaws.com.br/v1/cnpj/");
            set => Preferences.Set("cnpj_service_url", value);
        }

        /// <summary>
        /// Address of the CEP lookup; "/{cep}/" and the app keys follow it.
        /// </summary>
        public static string CepServiceUrl
        {
            // Like the CNPJ address, this default applies only while the key is absent.
            get => Preferences.Get("cep_service_url", "https://webmaniabr.com/api/1/cep");
            set => Preferences.Set("cep_service_url", value);
        }

        public static DateTime LastSyncVendedor
        {
            // new DateTime() is DateTime.MinValue, so every LastSync timestamp reads as MinValue
            // until its first set.
            get => Preferences.Get("new_lastSync_vendedor", new DateTime());
            set => Preferences.Set("new_lastSync_vendedor", value);
        }

        public static DateTime LastSyncPromocao
        {
            // The key is nameof(Promocao), the compile-time string "Promocao" taken from the class
            // name, so renaming the Promocao class changes the key and the stored timestamp is no
            // longer found.
            get => Preferences.Get(nameof(Promocao), new DateTime());
            set => Preferences.Set(nameof(Promocao), value);
        }

        public static DateTime LastSyncCidade
        {
            get => Preferences.Get("new_lastSync_cidade", new DateTime());
            set => Preferences.Set("new_lastSync_cidade", value);
        }

        public static DateTime LastSyncCliente
        {
            get => Preferences.Get("new_lastSync_cliente", new DateTime());
            set => Preferences.Set("new_lastSync_cliente", value);
        }

        public static DateTime LastSyncFormaPagamento
        {
            get => Preferences.Get("new_lastSync_formaPagamento", new DateTime());
            set => Preferences.Set("new_lastSync_formaPagamento", value);
        }

        public static DateTime LastSyncProduto
        {
            get => Preferences.Get("new_lastSync_produto", new DateTime());
            set => Preferences.Set("new_lastSync_produto", value);
        }

        public static DateTime LastSyncImgProduto
        {
            get => Preferences.Get("new_lastSync_Imgproduto", new DateTime());
            set => Preferences.Set("new_lastSync_Imgproduto", value);
        }

        public static DateTime LastSyncEmpresa
        {
            get => Preferences.Get("new_lastSync_Empresa", new DateTime());
            set => Preferences.Set("new_lastSync_Empresa", value);
        }

        public static DateTime LastSyncPedidos
        {
            get => Preferences.Get("new_lastSync_Pedidos", new DateTime());
            set => Preferences.Set("new_lastSync_Pedidos", value);
        }

        public static DateTime LastSyncNovosClientes
        {
            get => Preferences.Get("new_lastSync_NovosClientes", new DateTime());
            set => Preferences.Set("new_lastSync_NovosClientes", value);
        }

        public static DateTime LastSyncBancos
        {
            get => Preferences.Get("new_lastSync_Bancos", new DateTime());
            set => Preferences.Set("new_lastSync_Bancos", value);
        }

        public static string BtPrinterName
        {
            // Printer name and address both read as string.Empty until a device has been stored.
            get => Preferences.Get("bt_printer_name", string.Empty);
            set => Preferences.Set("bt_printer_name", value);
        }

        public static string BtPrinterAddress
        {
            get => Preferences.Get("bt_printer_address", string.Empty);
            set => Preferences.Set("bt_printer_address", value);
        }

        public static bool IsSupportUtf8
        {
            // False until set; the flag is stored, not detected, by this property.
            get => Preferences.Get("is_support_utf8", false);
            set => Preferences.Set("is_support_utf8", value);
        }

        public static bool IsLastDateClienteMigrate
        {
            // False until set to true.
            get => Preferences.Get("is_last_date_cliente_migrate", false);
            set => Preferences.Set("is_last_date_cliente_migrate", value);
        }

        #endregion
    }
}
