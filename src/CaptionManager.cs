/*
 * Supplies caption text in the chosen language. GetCaptionString calls a replaceable delegate that
 * returns "" until SetDelegate binds it to ReadCaption with a fixed language ID. ReadCaption
 * queries the Captions table through the db handle from DeviceModule and returns the first
 * matching Description.
 */
using System;
using static DeviceModule;

internal static unsafe class CaptionManager
{
    private const int SQLITE_ROW = 100;

    private static Func<int, string> GetCaption = CaptionID => "";

    internal static string GetCaptionString(int CaptionID)
    {
        return GetCaption(CaptionID);
    }

    internal static void SetDelegate(uint LanguageID)
    {
        // The lambda captures LanguageID, so every later lookup uses that language until
        // SetDelegate runs again.
        GetCaption = CaptionID => ReadCaption(CaptionID, LanguageID);
    }

    /// <summary>
    /// Reads the caption with that ID in that language from the device database; "" when there is none.
    /// </summary>
    private static string ReadCaption(int CaptionID, uint LanguageID)
    {
        sqlite3_stmt* statement;
        fixed (char* pSql = "SELECT Description FROM Captions WHERE CaptionID = ?1 AND LanguageID = ?2")
        {
            sqlite3_prepare16_v2(db, pSql, -1, &statement, null);
        }
        sqlite3_bind_double(statement, 1, CaptionID);
        sqlite3_bind_double(statement, 2, LanguageID);
        string result = "";
        if (sqlite3_step(statement) == SQLITE_ROW)
        {
            // The text is copied into a managed string before finalize, because finalize frees the
            // memory the column pointer refers to.
            result = WcharToString((char*)sqlite3_column_text16(statement, 0));
        }
        sqlite3_finalize(statement);
        return result;
    }
}
