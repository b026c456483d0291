/*
 * Wraps one async SQLite connection for the Magazine_Carousel table. The constructor opens the
 * connection and starts creating the table, and each method awaits that creation before it
 * inserts, lists or deletes rows.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using SQLite;

namespace PelbeRen.Global
{
    public class SqliteHelpers
    {
        readonly SQLiteAsyncConnection db;
        readonly Task tableReady;

        public SqliteHelpers(string dbPath)
        {
            try
            {
                db = new SQLiteAsyncConnection(dbPath);
                // Each query awaits this before it runs, so the table exists first.
                tableReady = db.CreateTableAsync<Magazine_Carousel>();
            }
            catch (Exception e)
            {
                var error = e.InnerException?.Message;
            }
        }


        /// <summary>
        /// Returns the count InsertAsync reports; sqlite-net fills the AutoIncrement Id on the
        /// passed object.
        /// </summary>
        public async Task<int> SaveMagazine(Magazine_Carousel magazines)
        {
            await tableReady;
            return await db.InsertAsync(magazines);
        }

        public async Task<List<Magazine_Carousel>> ListMagazine()
        {
            await tableReady;
            return await db.Table<Magazine_Carousel>().ToListAsync();
        }

        public async Task<int> DeleteMagazine()
        {
            await tableReady;
            // Removes every row in the table and returns how many were deleted.
            return await db.DeleteAllAsync<Magazine_Carousel>();
        }

    }
}
