/*
 * Reads and writes app settings through Plugin.Settings' CrossSettings, with one fixed string key
 * per static property: a database version, a service URL and a last-sync timestamp for each synced
 * data set. Getters return a default when the key was never written: 0, an empty string, or new
 * DateTime(), which is DateTime.MinValue.
 */
using Newtonsoft.Json;
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace VelmeLia.Models
{
    public class ConfigOld
    {
        /// <summary>
        /// Fetched from CrossSettings.Current on every access rather than cached in a field.
        /// </summary>
        private static ISettings AppSettings => CrossSettings.Current;

        public static int DbVersion
        {
            get => AppSettings.GetValueOrDefault("db_version", 0);
            // AddOrUpdateValue overwrites any earlier value stored under the same key.
            set => AppSettings.AddOrUpdateValue("db_version", value);
        }

        public static string WebServiceUrl
        {
            get => AppSettings.GetValueOrDefault("webservice_url", string.Empty);
            set => AppSettings.AddOrUpdateValue("webservice_url", value);
        }
        #region PRIVATEKEYS

        public static DateTime LastSyncVendedor
        {
            // A set that was never synced reads as MinValue, so any comparison with a real
            // timestamp treats it as older than everything.
            get => AppSettings.GetValueOrDefault("lastSync_vendedor", new DateTime());
            set => AppSettings.AddOrUpdateValue("lastSync_vendedor", value);
        }

        public static DateTime LastSyncCidade
        {
            get => AppSettings.GetValueOrDefault("lastSync_cidade", new DateTime());
            set => AppSettings.AddOrUpdateValue("lastSync_cidade", value);
        }

        public static DateTime LastSyncCliente
        {
            get => AppSettings.GetValueOrDefault("lastSync_cliente", new DateTime());
            set => AppSettings.AddOrUpdateValue("lastSync_cliente", value);
        }

        public static DateTime LastSyncFormaPagamento
        {
            get => AppSettings.GetValueOrDefault("lastSync_formaPagamento", new DateTime());
            set => AppSettings.AddOrUpdateValue("lastSync_formaPagamento", value);
        }

        public static DateTime LastSyncProduto
        {
            get => AppSettings.GetValueOrDefault("lastSync_produto", new DateTime());
            set => AppSettings.AddOrUpdateValue("lastSync_produto", value);
        }

        public static DateTime LastSyncImgProduto
        {
            // The key strings are what gets persisted. Changing one's text, even only its casing
            // as in lastSync_Imgproduto, reads a different entry, and the getter falls back to
            // MinValue.
            get => AppSettings.GetValueOrDefault("lastSync_Imgproduto", new DateTime());
            set => AppSettings.AddOrUpdateValue("lastSync_Imgproduto", value);
        }

        public static DateTime LastSyncEmpresa
        {
            get => AppSettings.GetValueOrDefault("lastSync_Empresa", new DateTime());
            set => AppSettings.AddOrUpdateValue("lastSync_Empresa", value);
        }

        public static DateTime LastSyncPedidos
        {
            get => AppSettings.GetValueOrDefault("lastSync_Pedidos", new DateTime());
            set => AppSettings.AddOrUpdateValue("lastSync_Pedidos", value);
        }

        public static DateTime LastSyncNovosClientes
        {
            get => AppSettings.GetValueOrDefault("lastSync_NovosClientes", new DateTime());
            set => AppSettings.AddOrUpdateValue("lastSync_NovosClientes", value);
        }
        #endregion
    }
}
