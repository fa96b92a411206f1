/*
 * Loads the device database named by the first argument and selects the language in the second. It
 * then prints each further caption ID with its description, and prints the device state before and
 * after deActivate.
 */
using System;

/// <summary>
/// Does the host's part: Host DATABASE LANGUAGE_ID CAPTION_ID...
/// </summary>
internal static unsafe class Program
{
    private static void Main(string[] args)
    {
        fixed (char* pPath = args[0])
        {
            DeviceModule.loadDevice(pPath);
        }
        DeviceModule.setLanguage(uint.Parse(args[1]));
        for (int index = 2; index < args.Length; index++)
        {
            int CaptionID = int.Parse(args[index]);
            char[] buffer = new char[256];
            fixed (char* pDescription = buffer)
            {
                // With a zeroed 256-char buffer and a limit of 255, the last char stays zero, so
                // WcharToString finds a terminator even when a caption fills the limit.
                DeviceModule.getCaptionDescription(CaptionID, pDescription, 255);
                Console.WriteLine(CaptionID + ": " + DeviceModule.WcharToString(pDescription));
            }
        }
        byte State;
        DeviceModule.state(&State);
        Console.WriteLine("state: " + State);
        DeviceModule.deActivate();
        DeviceModule.state(&State);
        Console.WriteLine("state after deActivate: " + State);
    }
}
