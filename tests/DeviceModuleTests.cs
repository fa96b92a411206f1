/*
 * Runs xUnit tests on the device module through its raw pointer entry points. Helpers pin strings
 * for loadDevice, read the state into a local byte, and run SQL on the shared db handle.
 * LoadFixture loads a new temp file, creates the schema from Captions.sql beside the test
 * binaries, and inserts three captions in languages 9 and 12. Each test that loads a device calls
 * deActivate at its end.
 */
using System;
using System.IO;
using Xunit;
using static DeviceModule;

public unsafe class DeviceModuleTests
{
    private static void Load(string path)
    {
        fixed (char* pPath = path)
        {
            loadDevice(pPath);
        }
    }

    private static byte State()
    {
        byte result;
        state(&result);
        return result;
    }

    /// <summary>
    /// Prepare compiles only the first statement of sql, so each call runs a single statement.
    /// </summary>
    private static void Execute(string sql)
    {
        sqlite3_stmt* statement;
        fixed (char* pSql = sql)
        {
            sqlite3_prepare16_v2(db, pSql, -1, &statement, null);
        }
        sqlite3_step(statement);
        sqlite3_finalize(statement);
    }

    private static string Caption(int CaptionID, byte Length)
    {
        // The eight '#' marks show which chars the call wrote: "Start" with length 8 yields
        // "Start###", so no terminator is added.
        char[] buffer = new string('#', 8).ToCharArray();
        fixed (char* pDescription = buffer)
        {
            getCaptionDescription(CaptionID, pDescription, Length);
        }
        return new string(buffer);
    }

    private static void LoadFixture()
    {
        Load(Path.GetTempFileName());
        Execute(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Captions.sql")));
        Execute("INSERT INTO Captions VALUES (1, 9, 'Start'), (2, 9, 'Stop'), (1, 12, 'Marche')");
    }

    [Fact]
    public void StateFollowsLoadDeviceAndDeActivate()
    {
        Load(Path.GetTempFileName());
        Assert.Equal(1, State());
        deActivate();
        Assert.Equal(0, State());
        // The path lies in a freshly named directory that does not exist, and the state is
        // expected to stay 0 after this load.
        Load(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "device.db"));
        Assert.Equal(0, State());
        deActivate();
    }

    [Fact]
    public void GetCaptionDescriptionCopiesTheCaptionOfTheLanguageSet()
    {
        LoadFixture();
        setLanguage(9);
        Assert.Equal("Start###", Caption(1, 8));
        setLanguage(12);
        Assert.Equal("Marche##", Caption(1, 8));
        deActivate();
    }

    [Fact]
    public void GetCaptionDescriptionCopiesNothingForAMissingIdAndAtMostLengthCharacters()
    {
        LoadFixture();
        setLanguage(9);
        Assert.Equal("########", Caption(3, 8));
        // Length 3 caps the copy, so "Start" becomes "Sta" followed by the five untouched marks.
        Assert.Equal("Sta#####", Caption(1, 3));
        deActivate();
    }

    [Fact]
    public void WcharToStringStopsAtTheFirstNullAndThrowsOnANullPointer()
    {
        fixed (char* pStart = "ab\0cd")
        {
            Assert.Equal("ab", WcharToString(pStart));
        }
        Assert.Throws<ArgumentNullException>(() => WcharToString(null));
    }
}
