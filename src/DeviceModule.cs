/*
 * Wraps the native SQLite UTF-16 API through P/Invoke and exposes a few device entry points that
 * return status codes. loadDevice opens the database at a NUL-terminated UTF-16 path into the
 * shared db handle and sets IsDllActivated from the result. state reports that flag, and
 * deActivate clears it and closes the handle. Caption text and language selection go to
 * CaptionManager. Every entry point here returns 0, so loadDevice's success shows only through
 * state.
 */
using System;
using System.Runtime.InteropServices;

/// <summary>
/// Empty struct used only as an opaque type, so native handles can be typed as sqlite3 pointers.
/// </summary>
internal struct sqlite3
{
}

internal struct sqlite3_stmt
{
}

internal static unsafe partial class DeviceModule
{
    /// <summary>
    /// Becomes true only when sqlite3_open16 in loadDevice succeeds, and deActivate resets it.
    /// </summary>
    internal static bool IsDllActivated;

    /// <summary>
    /// Shared native connection handle, written by loadDevice and passed to sqlite3_close by
    /// deActivate.
    /// </summary>
    internal static sqlite3* db;

    /// <summary>
    /// These declarations bind the native sqlite3 exports with the Cdecl convention, and the
    /// functions ending in 16 take or return UTF-16 text.
    /// </summary>
    [DllImport("sqlite3", CallingConvention = CallingConvention.Cdecl)]
    public static extern double sqlite3_column_double(sqlite3_stmt* statement, int column);

    [DllImport("sqlite3", CallingConvention = CallingConvention.Cdecl)]
    public static extern int sqlite3_bind_double(sqlite3_stmt* statement, int index, double value);

    [DllImport("sqlite3", CallingConvention = CallingConvention.Cdecl)]
    public static extern void* sqlite3_column_blob(sqlite3_stmt* statement, int column);

    [DllImport("sqlite3", CallingConvention = CallingConvention.Cdecl)]
    public static extern int sqlite3_column_int(sqlite3_stmt* statement, int column);

    [DllImport("sqlite3", CallingConvention = CallingConvention.Cdecl)]
    public static extern void* sqlite3_column_text16(sqlite3_stmt* statement, int column);

    [DllImport("sqlite3", CallingConvention = CallingConvention.Cdecl)]
    public static extern int sqlite3_finalize(sqlite3_stmt* statement);

    [DllImport("sqlite3", CallingConvention = CallingConvention.Cdecl)]
    public static extern sqlite3_stmt* sqlite3_next_stmt(sqlite3* database, sqlite3_stmt* statement);

    [DllImport("sqlite3", CallingConvention = CallingConvention.Cdecl)]
    public static extern int sqlite3_reset(sqlite3_stmt* statement);

    [DllImport("sqlite3", CallingConvention = CallingConvention.Cdecl)]
    public static extern int sqlite3_step(sqlite3_stmt* statement);

    [DllImport("sqlite3", CallingConvention = CallingConvention.Cdecl)]
    public static extern int sqlite3_prepare16_v2(sqlite3* database, void* sql, int byteCount, sqlite3_stmt** statement, void** tail);

    [DllImport("sqlite3", CallingConvention = CallingConvention.Cdecl)]
    public static extern int sqlite3_open16(void* fileName, sqlite3** database);

    [DllImport("sqlite3", CallingConvention = CallingConvention.Cdecl)]
    public static extern void* sqlite3_errmsg16(sqlite3* database);

    [DllImport("sqlite3", CallingConvention = CallingConvention.Cdecl)]
    public static extern int sqlite3_close(sqlite3* database);

    [DllImport("sqlite3", CallingConvention = CallingConvention.Cdecl)]
    public static extern int sqlite3_errcode(sqlite3* database);

    /// <summary>
    /// Reads UTF-16 chars up to the first NUL. A null pointer throws ArgumentNullException instead
    /// of giving an empty string.
    /// </summary>
    internal static string WcharToString(char* pStart)
    {
        if (pStart == null)
        {
            throw new ArgumentNullException("WcharToString");
        }

        string result = "";
        for (int index = 0; pStart[index] != '\0'; index++)
        {
            result = result + pStart[index];
        }
        return result;
    }

    internal static int state(byte* State)
    {
        *State = (byte)(IsDllActivated ? 1 : 0);
        return 0;
    }

    internal static int getCaptionDescription(int CaptionID, char* pDescription, byte Length)
    {
        string caption = CaptionManager.GetCaptionString(CaptionID);
        // Copies at most Length chars and writes no terminator. For example, an 11-char caption
        // with Length 8 writes 8 chars and leaves the rest of the buffer as it was.
        int count = Math.Min(caption.Length, Length);
        for (int index = 0; index < count; index++)
        {
            pDescription[index] = caption[index];
        }
        return 0;
    }

    internal static int setLanguage(uint LanguageID)
    {
        CaptionManager.SetDelegate(LanguageID);
        return 0;
    }

    internal static int loadDevice(char* pPath)
    {
        // Pins the static field so that its address can serve as the out-parameter for the opened
        // handle.
        fixed (sqlite3** pDatabase = &db)
        {
            // sqlite3_open16 returns 0 (SQLITE_OK) on success, so any other code leaves the device
            // inactive.
            IsDllActivated = sqlite3_open16(pPath, pDatabase) == 0;
        }
        return 0;
    }

    internal static int deActivate()
    {
        IsDllActivated = false;
        sqlite3_close(db);
        return 0;
    }
}
