/*
 * Brings the app's SQLite database schema up to App.DatabaseVersion, and can also move the
 * database file aside and rebuild it. Creating an instance reads the stored version into
 * App.DbVersion and runs UpgradeDatabse at once. OnUpgrade is applied when the stored version is
 * lower, or when a marker file named after the previous version exists in the database directory.
 * OnUpgrade adds each missing table or column after checking for it, so a repeat run on an
 * upgraded database changes no schema; it then deletes some messages and stores the new version.
 * ReplaceDatabase backs up and deletes the current file, opens a new SmartDatabase, and can copy
 * settings and exception contacts back from the backup.
 */
using System;
using System.IO;
using SQLite;
using Android.Database.Sqlite;
using Android.Database;
using Android.Content;

namespace Smart_SMS.Database
{
    public class SmartUpgrade
    {
        /// <summary>
        /// The whole upgrade runs inside the constructor, so creating an instance only to call
        /// ReplaceDatabase also runs it first.
        /// </summary>
        public SmartUpgrade()
        {
            // get db version
            App.DbVersion = App.SmartDatabse.DatabaseVersion;

            UpgradeDatabse();
        }

        void UpgradeDatabse()
        {
            // Example: a stored version of 3 with App.DatabaseVersion 4 upgrades here and returns
            // without looking for the marker file.
            if (App.DbVersion < App.DatabaseVersion) {
                // Set before OnUpgrade in both branches and cleared again only at the end of
                // RestoreData.
                App.IsDataNeedUpgrade = true;
                OnUpgrade ();
                return;
            } else {
                // ConfigPath stays true when the directory is already known. Otherwise
                // App.ConfigurePath is read, and a false result skips the marker check.
                bool ConfigPath = true;
                if (string.IsNullOrEmpty (App.AppDatabaseDirectory))
                    ConfigPath = App.ConfigurePath;
                if (ConfigPath) {
                    // The marker is named after the version before the current one: with
                    // App.DatabaseVersion 5 it is 4.txt in App.AppDatabaseDirectory.
                    string PreviousDbUpgradeFile = System.IO.Path.Combine (App.AppDatabaseDirectory, string.Format ("{0}.txt", App.DatabaseVersion-1));
                    if (File.Exists (PreviousDbUpgradeFile)) {
                        App.IsDataNeedUpgrade = true;
                        OnUpgrade();
                        // The marker is deleted only after OnUpgrade returns, so an exception
                        // during the upgrade leaves it in place for the next start.
                        File.Delete (PreviousDbUpgradeFile);
                    }
                }
            }
        }

        /// <summary>
        /// Every step checks first because SQLite's ALTER TABLE ADD fails on an existing column and
        /// plain CREATE TABLE fails on an existing table. The order matters where a column is added
        /// to a table created earlier in this method.
        /// </summary>
        void OnUpgrade()
        {
            if (!IsTableExists (App.SmartDatabse.Sqldb, "SMSSCHEDULE")) {
                string scheduleTable = "CREATE TABLE `SMSSCHEDULE` (`ID` INTEGER PRIMARY KEY AUTOINCREMENT, `SCHEDULEID` TEXT, `SMS` TEXT, `MOBILES` TEXT, `SENTAT` TEXT, `SENTON` TEXT, `SIMUSED` INTEGER DEFAULT 1, `SIMNAME` TEXT, `STATUS` INTEGER DEFAULT 0 )";

                App.SmartDatabse.Sqldb.ExecSQL (scheduleTable);
            }

            if (!IsTableExists (App.SmartDatabse.Sqldb, "BLACKOUT")) {
                string blackoutTable = "CREATE TABLE `BLACKOUT` (`ID` INTEGER PRIMARY KEY AUTOINCREMENT,	`DATE` TEXT, `TIME`	TEXT, `DAY`	TEXT, `FLAG` INTEGER DEFAULT 0)";

                App.SmartDatabse.Sqldb.ExecSQL (blackoutTable);
            }

            // Added columns with a DEFAULT give existing SETTINGS rows that value. TEXT columns
            // added without one, such as SECURITYLOCKPIN, HEADERTEXT and FOOTERTEXT, are NULL in
            // existing rows.
            if (!IsColumnExist (App.SmartDatabse.Sqldb, "SETTINGS", "NOTIFYSMSSENT")) {
                string NewNotifySmsSentcolumn = "ALTER TABLE SETTINGS ADD `NOTIFYSMSSENT`	INTEGER DEFAULT 1";

                App.SmartDatabse.Sqldb.ExecSQL (NewNotifySmsSentcolumn);
            }

            if (!IsColumnExist (App.SmartDatabse.Sqldb, "SETTINGS", "SECURITYLOCK")) {
                string NewSecurityLockcolumn = "ALTER TABLE SETTINGS ADD `SECURITYLOCK` INTEGER DEFAULT 0";
                App.SmartDatabse.Sqldb.ExecSQL (NewSecurityLockcolumn);
            }

            if (!IsColumnExist (App.SmartDatabse.Sqldb, "SETTINGS", "SECURITYLOCKPIN")) {
                string NewSecurityLockPincolumn = "ALTER TABLE SETTINGS ADD `SECURITYLOCKPIN` TEXT";
                App.SmartDatabse.Sqldb.ExecSQL (NewSecurityLockPincolumn);
            }

            if (!IsColumnExist (App.SmartDatabse.Sqldb, "SETTINGS", "PRSIM")) {
                string NewPRSIMcolumn = "ALTER TABLE SETTINGS ADD `PRSIM` INTEGER DEFAULT 0";
                App.SmartDatabse.Sqldb.ExecSQL (NewPRSIMcolumn);
            }

            if (!IsColumnExist (App.SmartDatabse.Sqldb, "SETTINGS", "HEADERTEXT")) {
                string NewHeaderTextcolumn = "ALTER TABLE SETTINGS ADD `HEADERTEXT` TEXT";
                App.SmartDatabse.Sqldb.ExecSQL (NewHeaderTextcolumn);
            }

            if (!IsColumnExist (App.SmartDatabse.Sqldb, "SETTINGS", "FOOTERTEXT")) {
                string NewFooterTextcolumn = "ALTER TABLE SETTINGS ADD `FOOTERTEXT` TEXT";
                App.SmartDatabse.Sqldb.ExecSQL (NewFooterTextcolumn);
            }

            if (!IsColumnExist (App.SmartDatabse.Sqldb, "SETTINGS", "HYBRIDSIM")) {
                string NewHybridSimcolumn = "ALTER TABLE SETTINGS ADD `HYBRIDSIM` INTEGER DEFAULT 0";
                App.SmartDatabse.Sqldb.ExecSQL (NewHybridSimcolumn);
            }

            if (!IsColumnExist (App.SmartDatabse.Sqldb, "SETTINGS", "DYNAMICMSG")) {
                string NewDynamicMsgcolumn = "ALTER TABLE SETTINGS ADD `DYNAMICMSG` INTEGER DEFAULT 0";
                App.SmartDatabse.Sqldb.ExecSQL (NewDynamicMsgcolumn);
            }

            if (!IsColumnExist (App.SmartDatabse.Sqldb, "SETTINGS", "SENTVIA")) {
                string NewSentViacolumn = "ALTER TABLE SETTINGS ADD `SENTVIA` INTEGER DEFAULT 0";
                App.SmartDatabse.Sqldb.ExecSQL (NewSentViacolumn);
            }

            if (!IsColumnExist (App.SmartDatabse.Sqldb, "SETTINGS", "IFASK")) {
                string NewIfAskcolumn = "ALTER TABLE SETTINGS ADD `IFASK` INTEGER DEFAULT 0";
                App.SmartDatabse.Sqldb.ExecSQL (NewIfAskcolumn);
            }

            if (!IsColumnExist (App.SmartDatabse.Sqldb, "SETTINGS", "SUBTYPE")) {
                string NewSubtypecolumn = "ALTER TABLE SETTINGS ADD `SUBTYPE` INTEGER DEFAULT 1";
                App.SmartDatabse.Sqldb.ExecSQL (NewSubtypecolumn);
            }

            if (!IsColumnExist (App.SmartDatabse.Sqldb, "SETTINGS", "ISPICKED")) {
                string NewIsPickedcolumn = "ALTER TABLE SETTINGS ADD `ISPICKED` INTEGER DEFAULT 0";
                App.SmartDatabse.Sqldb.ExecSQL (NewIsPickedcolumn);
            }

            if (!IsColumnExist (App.SmartDatabse.Sqldb, "SETTINGS", "PRWHP")) {
                string NewPRWHPcolumn = "ALTER TABLE SETTINGS ADD `PRWHP` INTEGER DEFAULT 1";
                App.SmartDatabse.Sqldb.ExecSQL (NewPRWHPcolumn);
            }

            if (!IsColumnExist (App.SmartDatabse.Sqldb, "SETTINGS", "IGNORECHECK")) {
                string NewIgnoreCheckcolumn = "ALTER TABLE SETTINGS ADD `IGNORECHECK` INTEGER DEFAULT 0";
                App.SmartDatabse.Sqldb.ExecSQL (NewIgnoreCheckcolumn);
            }

            // CALLLOG and the later MESSAGES, IMAGES and PROFILE columns follow the same pattern
            // and assume those tables already exist. IsColumnExist queries the table directly, and
            // that query fails on a missing table.
            if (!IsColumnExist (App.SmartDatabse.Sqldb, "CALLLOG", "BYSIM")) {
                string callLogBySim = "ALTER TABLE CALLLOG ADD `BYSIM` INTEGER DEFAULT 0";
                App.SmartDatabse.Sqldb.ExecSQL (callLogBySim);
            }

            if (!IsColumnExist (App.SmartDatabse.Sqldb, "CALLLOG", "LOOKUP")) {
                string callLogLookup = "ALTER TABLE CALLLOG ADD `LOOKUP` TEXT";
                App.SmartDatabse.Sqldb.ExecSQL (callLogLookup);
            }

            if (!IsColumnExist (App.SmartDatabse.Sqldb, "CALLLOG", "CALLDURATION")) {
                string callLogDuration = "ALTER TABLE CALLLOG ADD `CALLDURATION` TEXT";
                App.SmartDatabse.Sqldb.ExecSQL (callLogDuration);
            }

            if (!IsTableExists (App.SmartDatabse.Sqldb, "HEADERFOOTER")) {
                string HeaderFooterAccept = "CREATE TABLE `HEADERFOOTER` (`ID` INTEGER PRIMARY KEY AUTOINCREMENT, `HEADER` TEXT, `FOOTER` TEXT, `FLAG` INTEGER DEFAULT 0)";
                App.SmartDatabse.Sqldb.ExecSQL (HeaderFooterAccept);
            }

            // Must follow the CREATE above: a freshly created HEADERFOOTER lacks INDYNAMIC, so the
            // column is added here in the same run.
            if (!IsColumnExist (App.SmartDatabse.Sqldb, "HEADERFOOTER", "INDYNAMIC")) {
                string NewInDynColumn = "ALTER TABLE HEADERFOOTER ADD `INDYNAMIC` INTEGER DEFAULT 0";
                App.SmartDatabse.Sqldb.ExecSQL (NewInDynColumn);
            }

            if (!IsColumnExist (App.SmartDatabse.Sqldb, "MESSAGES", "TXTDATA")) {
                string NewTxtDataColumn = "ALTER TABLE MESSAGES ADD `TXTDATA` TEXT";
                App.SmartDatabse.Sqldb.ExecSQL (NewTxtDataColumn);
            }

            if (!IsColumnExist (App.SmartDatabse.Sqldb, "MESSAGES", "IMGDATA")) {
                string NewImgDataColumn = "ALTER TABLE MESSAGES ADD `IMGDATA` TEXT";
                App.SmartDatabse.Sqldb.ExecSQL (NewImgDataColumn);
            }

            if (!IsColumnExist (App.SmartDatabse.Sqldb, "MESSAGES", "SERVERID")) {
                string NewServerIdColumn = "ALTER TABLE MESSAGES ADD `SERVERID` TEXT";
                App.SmartDatabse.Sqldb.ExecSQL (NewServerIdColumn);
            }

            if (!IsColumnExist (App.SmartDatabse.Sqldb, "MESSAGES", "PLANID")) {
                string NewPlanIdColumn = "ALTER TABLE MESSAGES ADD `PLANID` INTEGER DEFAULT 0";
                App.SmartDatabse.Sqldb.ExecSQL (NewPlanIdColumn);
            }

            if (!IsTableExists (App.SmartDatabse.Sqldb, "DYNAMIC")) {
                string DynamicAccept = "CREATE TABLE `DYNAMIC` (`ID` INTEGER PRIMARY KEY AUTOINCREMENT, `DBID` INTEGER UNIQUE, `MESSAGE` TEXT, `TYPES` INTEGER, `FLAG` INTEGER DEFAULT 0)";
                App.SmartDatabse.Sqldb.ExecSQL (DynamicAccept);
            }

            // Needed only for an older DYNAMIC table, because the CREATE above already includes
            // DBID.
            if (!IsColumnExist (App.SmartDatabse.Sqldb, "DYNAMIC", "DBID")) {
                string NewDbIDColumn = "ALTER TABLE DYNAMIC ADD `DBID` INTEGER UNIQUE";
                App.SmartDatabse.Sqldb.ExecSQL (NewDbIDColumn);
            }

            if (!IsTableExists (App.SmartDatabse.Sqldb, "SERIES")) {
                string SeriesTable = "CREATE TABLE `SERIES` (`INCOMING` INTEGER DEFAULT 0, `OUTGOING` INTEGER DEFAULT 0, `MISSED` INTEGER DEFAULT 0)";
                App.SmartDatabse.Sqldb.ExecSQL (SeriesTable);
            }

            if (!IsTableExists (App.SmartDatabse.Sqldb, "IMAGES")) {
                string ImagesAccept = "CREATE TABLE `IMAGES` (`ID` INTEGER PRIMARY KEY AUTOINCREMENT, `FILEID` INTEGER, `FILENAME` TEXT UNIQUE, `FILEPATH` TEXT UNIQUE, `TYPEID` INTEGER DEFAULT 1, `FLAG` INTEGER DEFAULT 0)";
                App.SmartDatabse.Sqldb.ExecSQL (ImagesAccept);
            }

            if (!IsColumnExist (App.SmartDatabse.Sqldb, "IMAGES", "IMAGECAPTION")) {
                string ImageCapColumn = "ALTER TABLE IMAGES ADD `IMAGECAPTION` TEXT";
                App.SmartDatabse.Sqldb.ExecSQL (ImageCapColumn);
            }

            if (!IsColumnExist (App.SmartDatabse.Sqldb, "PROFILE", "LOGOTYPE")) {
                string ProfileLogoType = "ALTER TABLE PROFILE ADD `LOGOTYPE` INTEGER DEFAULT 1";
                App.SmartDatabse.Sqldb.ExecSQL (ProfileLogoType);
            }

            if (!IsColumnExist (App.SmartDatabse.Sqldb, "PROFILE", "WEBLINKTYPE")) {
                string ProfileWebLinkType = "ALTER TABLE PROFILE ADD `WEBLINKTYPE` INTEGER DEFAULT 1";
                App.SmartDatabse.Sqldb.ExecSQL (ProfileWebLinkType);
            }

            if (!IsTableExists (App.SmartDatabse.Sqldb, "CONTACTGROUP")) {
                string ContactGroupAccept = "CREATE TABLE `CONTACTGROUP` (`ID` INTEGER, `GROUPNAME` TEXT, PRIMARY KEY(`ID` AUTOINCREMENT))";
                App.SmartDatabse.Sqldb.ExecSQL (ContactGroupAccept);
            }

            if (!IsTableExists (App.SmartDatabse.Sqldb, "CONTACTGROUPNUMBERS")) {
                string ContactGroupNumberAccept = "CREATE TABLE `CONTACTGROUPNUMBERS` (`ID` INTEGER, `GROUPID` INTEGER, `MOBILENUMBER` TEXT, `FLAG` INTEGER DEFAULT 1, PRIMARY KEY(`ID` AUTOINCREMENT))";
                App.SmartDatabse.Sqldb.ExecSQL (ContactGroupNumberAccept);
            }

            // CLEAN MESSAGES
            CleanMessages();

            // set new version
            App.SmartDatabse.SetDatabaseVersion (App.DatabaseVersion);
        }

        void CleanMessages ()
        {
            // Deletes every message with no SERVERID outside the 'USER FEED' category. Rows whose
            // CATEGORY is NULL are kept, because the != comparison is not true for NULL.
            string Sql = "DELETE FROM MESSAGES WHERE SERVERID IS NULL AND CATEGORY != 'USER FEED'";
            App.SmartDatabse.Sqldb.ExecSQL (Sql);
        }

        bool IsColumnExist(SQLiteDatabase InDatabase, string InTable, string ColumnToCheck)
        {
            // LIMIT 0 returns no rows, but the cursor still has the table's column names, so
            // GetColumnIndex returns -1 only when the column is absent.
            ICursor Cursor = InDatabase.RawQuery("SELECT * FROM " + InTable + " LIMIT 0", null);

            try
            {
                return Cursor.GetColumnIndex(ColumnToCheck) != -1;
            }
            finally
            {
                // The cursor is closed whether the lookup returns or throws.
                Cursor.Close();
            }
        }

        #region check table existancy

        public bool IsTableExists (SQLiteDatabase InDatabase, string TableName)
        {
            // sqlite_master lists tables, indexes, views and triggers with their tbl_name, and the
            // name is bound as a parameter. Any matching row counts as the table existing.
            ICursor Cursor = InDatabase.RawQuery("SELECT DISTINCT tbl_name FROM sqlite_master WHERE tbl_name = ?", new string[] { TableName });
            bool Exists = false;
            if (Cursor != null)
            {
                if(Cursor.Count > 0)
                    Exists = true;
            }
            Cursor.Close ();
            return Exists;
        }
        #endregion

        /// <summary>
        /// Nothing happens unless a database file exists at the expected path. Otherwise the open
        /// connection is closed first so the file can be copied and deleted.
        /// </summary>
        public void ReplaceDatabase(Context c)
        {
            string ExistingDatabasePath = System.IO.Path.Combine(App.AppDatabaseDirectory, App.SmartDatabse.SqldbName);
            if (File.Exists(ExistingDatabasePath))
            {
                if (App.SmartDatabse != null)
                {
                    App.SmartDatabse.CloseDatabase();
                }

                this.MigrateDatabaseToAnotherLocation(c, ExistingDatabasePath);
            }
        }

        void MigrateDatabaseToAnotherLocation(Context c, string ExistingDatabasePath)
        {
            // The backup name is built from the current local time, down to the second, and placed
            // in App.AppBackupDatabaseDirectory.
            string BackupName = DateTime.Now.ToString("yyyy-MM-dd_HH:mm:ss") + ".db";
            string BackupPath = System.IO.Path.Combine(App.AppBackupDatabaseDirectory, BackupName);

            //copy the file to the target directory
            File.Copy(ExistingDatabasePath, BackupPath);

            //remove the file from the old location
            File.Delete(ExistingDatabasePath);

            //Initialize the SmartDatabase again
            App.SmartDatabse = new SmartDatabase(c);

            // Data is copied back only when App.RestoreWhenDataUpgrade is set; otherwise the old
            // data stays only in the backup file.
            if (App.RestoreWhenDataUpgrade)
                RestoreData(BackupPath);
        }


        #region RESTORE DATA

        void RestoreData (string OldDbPath)
        {
            // Reads from the backup copy, since the original file has been deleted, and writes
            // into the newly created App.SmartDatabse.
            SQLiteDatabase _Db = SQLiteDatabase.OpenDatabase(OldDbPath, null, DatabaseOpenFlags.OpenReadwrite);

            // SETTINGS
            ICursor cursor = _Db.RawQuery ("SELECT * FROM SETTINGS", null);
            // Only the first SETTINGS row is read. Its five values become an UPDATE with no WHERE
            // clause, passed to SaveSettings.
            cursor.MoveToFirst ();

            string Sql = string.Format ("UPDATE SETTINGS SET SMARTSERVICE = {0}, MESSAGESERVICE = {1}, SENDTYPE = {2}, SIMTYPE = {3}, REPEATMODE = {4}",
                cursor.GetInt (cursor.GetColumnIndex ("SMARTSERVICE")), cursor.GetInt (cursor.GetColumnIndex ("MESSAGESERVICE")), cursor.GetInt (cursor.GetColumnIndex ("SENDTYPE")),
                cursor.GetInt (cursor.GetColumnIndex ("SIMTYPE")),
                cursor.GetInt (cursor.GetColumnIndex ("REPEATMODE")));

            App.SmartDatabse.SaveSettings (Sql);

            cursor.Close ();

            // EXCEPTION CONTACTS
            cursor = _Db.RawQuery ("SELECT * FROM EXCEPTIONCONTACTS", null);
            cursor.MoveToFirst ();
            // Each old exception contact becomes an INSERT in the shared App.InsertQuery before
            // InsertData is read. The loop moves to the next row whatever InsertData returns.
            while (!cursor.IsAfterLast) {
                App.InsertQuery = "INSERT INTO EXCEPTIONCONTACTS(CONTACTNAME,CONTACTNUMBER,CONTACTPHOTO,EXCEPTIONTYPE,CALLTYPEFLAG,CUSMESSAGE) VALUES('"
                    + App.Escape (cursor.GetString (cursor.GetColumnIndex ("CONTACTNAME"))) + "','"
                    + App.Escape (cursor.GetString (cursor.GetColumnIndex ("CONTACTNUMBER"))) + "','"
                    + cursor.GetInt (cursor.GetColumnIndex ("CONTACTPHOTO")).ToString() + "',"
                    + cursor.GetInt (cursor.GetColumnIndex ("EXCEPTIONTYPE")).ToString() + "," + cursor.GetInt (cursor.GetColumnIndex ("CALLTYPEFLAG")).ToString () + ",'"
                    +cursor.GetInt (cursor.GetColumnIndex ("CUSMESSAGE")).ToString ()+"')";

                if (App.SmartDatabse.InsertData) {
                    
                }
                cursor.MoveToNext ();
            }
            cursor.Close ();

            // Cleared only after both settings and exception contacts have been copied.
            App.IsDataNeedUpgrade = false;
        }

        #endregion
    }
}
