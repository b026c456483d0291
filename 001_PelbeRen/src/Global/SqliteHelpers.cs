using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using SQLite;

namespace PelbeRen.Global
{
    /// <summary>
    /// Async access to the cache of carousel rows.
    /// </summary>
    public class SqliteHelpers
    {
        readonly SQLiteAsyncConnection db;

        public SqliteHelpers(string dbPath)
        {
            try
            {
                db = new SQLiteAsyncConnection(dbPath);
                // Not awaited, so the table may not exist yet when the first query runs.
                db.CreateTableAsync<Magazine_Carousel>();
            }
            catch (Exception e)
            {
                var error = e.InnerException?.Message;
            }
        }


        /// <summary>
        /// Always inserts a new row, so saving an item twice stores it twice.
        /// </summary>
        public Task<int> SaveMagazine(Magazine_Carousel magazines)
        {
            return db.InsertAsync(magazines);
        }

        public Task<List<Magazine_Carousel>> ListMagazine()
        {
            return db.Table<Magazine_Carousel>().ToListAsync();
        }

        /// <summary>
        /// Removes all cached carousel rows. Returns the number deleted.
        /// </summary>
        public Task<int> DeleteMagazine()
        {
            return db.DeleteAllAsync<Magazine_Carousel>();
        }

    }
}
