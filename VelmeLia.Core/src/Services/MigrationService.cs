/*
 * Brings the local database from the stored Config.VersionApp up to APP_VERSION, one version per
 * step. Start builds the migration for the next version and runs its Up, synchronously or awaited,
 * depending on which interface it implements. It then saves the new version and calls itself again
 * until APP_VERSION is reached. A version for which Build returns null is still recorded as done.
 */
using LiteDB;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using VelmeLia.Core.Models;
using VelmeLia.Core.Migrations;
using VelmeLia.Database.Collections;
using System;
using System.Threading.Tasks;

namespace VelmeLia.Core.Services
{
    public class MigrationService
    {
        private const int APP_VERSION = 3;
        private LiteDatabase _db;

        public MigrationService(LiteDatabase db)
        {
            _db = db;
        }
        public MigrationBase Build(int version)
        {
            switch (version)
            {
                case 1:
                    return new ConvertDbMigration(1, _db);
                case 2:
                    return new EmptyDatesSyncMigration(2);
                case 3:
                    return new InsertCidadesMigration(3, _db);
                default:
                    return null;
            }
        }
        public static bool IsNeedMigration()
        {
            // Also true when the stored version is above APP_VERSION, though Start then does
            // nothing.
            return Config.VersionApp != APP_VERSION;
        }
        public async Task Start()
        {
            int version = Config.VersionApp;
            if (version < APP_VERSION)
            {
                version++;
                var migration = Build(version);
                if (migration != null)
                {
                    if (migration is IMigrationBase migOld)
                        migOld.Up();
                    else if (migration is IMigrationBaseAsync migNew)
                    {
                        await migNew.Up();
                    }
                }
                // The version is saved after each step, so an interrupted run resumes at the next
                // one; if Up throws, the version is not saved and that step runs again.
                Config.VersionApp = version;
                await Start();
            }
        }
    }
}
