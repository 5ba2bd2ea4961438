/*
 * Fills the LiteDB Cidades collection from DatabaseUtils.LoadCidades. Up drops any existing
 * collection first, so repeated runs replace the cities instead of duplicating them, and Down just
 * drops the collection.
 */
using LiteDB;
using VelmeLia.Database.Collections;
using VelmeLia.Database.Utils;

namespace VelmeLia.Core.Migrations
{
    public class InsertCidadesMigration : MigrationBase, IMigrationBase
    {
        private LiteDatabase _db;

        public InsertCidadesMigration(int version, LiteDatabase db) : base(version)
        {
            _db = db;
        }

        public void Down()
        {
            if(_db.CollectionExists("Cidades")) _db.DropCollection("Cidades");
        }

        public void Up()
        {
            if (_db.CollectionExists("Cidades")) _db.DropCollection("Cidades");

            _db.GetCollection<Cidades>().InsertBulk(DatabaseUtils.LoadCidades());
        }
    }
}
