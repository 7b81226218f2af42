/*
 * Plain data holder pairing a numeric Id with a fullPath string.
 */
using System;

namespace PhoneClean.Model.ModelAccess.Sqlite
{
    public class SqliteTrackEntity
    {
        public long Id { set; get; }
        public String fullPath { set; get; }
    }
}
