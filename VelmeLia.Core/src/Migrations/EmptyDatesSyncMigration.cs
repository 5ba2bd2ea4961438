/*
 * Up resets the product, client and payment-form last-sync dates to DateTime.MinValue, then blocks
 * the calling thread for five seconds. Down does nothing.
 */
using VelmeLia.Core.Models;
using System;

namespace VelmeLia.Core.Migrations
{
    public class EmptyDatesSyncMigration : MigrationBase, IMigrationBase
    {
        public EmptyDatesSyncMigration(int version) : base(version) { }

        public void Down() { }

        /// <summary>
        /// This explicit implementation can only be called through IMigrationBase.
        /// </summary>
        void IMigrationBase.Up()
        {
            Config.LastSyncProduto = new DateTime();
            Config.LastSyncCliente = new DateTime();
            Config.LastSyncFormaPagamento = new DateTime();

            System.Threading.Tasks.Task.Delay((int)TimeSpan.FromSeconds(5).TotalMilliseconds).Wait();
        }
    }
}
