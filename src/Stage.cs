/*
 * Holds the user-facing text for each step and failure of a file-checking and update process, kept
 * as three string tables of twenty entries each in matching order. For one position, Strings gives
 * a short status line, Titles a heading and Messages a longer explanation. The first ten positions
 * cover progress, a detected mismatch and the all-up-to-date case. The last ten are failures,
 * running from a missing hash file to a second launcher already running.
 */
using System;
using System.Linq;

/// <summary>
/// Has no instance members; all of its text lives in the static tables below.
/// </summary>
public class Stage
{
    /// <summary>
    /// Short status phrases. The tables line up by position: entry 8 in each one is the
    /// file-mismatch case. Adding, removing or reordering an entry in one table without the others
    /// breaks that match. The wording can differ by table even where the meaning is shared.
    /// Position 9 here reads "All files are up to date" while the other two say "All files
    /// downloaded". Position 14 here speaks of not updating all files, whereas Messages at 14 names
    /// denied access to the installation folder.
    /// </summary>
    public static string[] Strings = new string[] {
                                          "Checking files signature", 
                                          "Checking if the game is running", 
                                          "Fetching patcher version",
                                          "Fetching game version", 
                                          "Verifying source validity",
                                          "Verifying game files validity", 
                                          "Checking local files...", 
                                          "Retrieving updated files from the CDN...", 
                                          "File mismatch detected",
                                          "All files are up to date", 
                                          "Could not retrieve hash file", 
                                          "Could not retrieve build version", 
                                          "File signature not valid", 
                                          "Could not hash the file",
                                          "Could not update all the files",
                                          "Could not download patcher version",
                                          "New Launcher available you need to update it",
                                          "Files not correctly found on server",
                                          "Robocraft game is running",
                                          "Robocraft launcher is running"
                                      };
    /// <summary>
    /// Headings; from position 10 on, each one starts with "Error:". Positions 15 and 16 share the
    /// heading "Error: Launcher Version". One is for a launcher version that could not be fetched,
    /// the other for a newer launcher being released, so only Strings or Messages tell these two
    /// apart.
    /// </summary>
    public static string[] Titles = new string[]{
                                        "Checking files signature", 
                                        "Checking if the game is Running",
                                        "Fetching last patcher version",
                                        "Fetching last game version", 
                                        "Verifying source validity",
                                        "Verifying game files validity",
                                        "Checking local files...", 
                                        "Retrieving updated files from the CDN...", 
                                        "File mismatch detected",
                                        "All files downloaded", 
                                        "Error: Hash File", 
                                        "Error: Build Version", 
                                        "Error: File Signature", 
                                        "Error: Hashing the File",
                                        "Error: Updating the Files",
                                        "Error: Launcher Version",
                                        "Error: Launcher Version",
                                        "Error: Server",
                                        "Error: Robocraft Game", 
                                        "Error: Robocraft Launcher"
                                      };
    /// <summary>
    /// Longer explanations, ending in a full stop on the failure entries. Position 16 tells the
    /// user to get the new launcher from a website. Positions 18 and 19 ask them to close the
    /// running game or the extra launcher instance, as only one may run.
    /// </summary>
    public static string[] Messages = new string[]{
                                         "Checking files signature", 
                                         "Checking if the game is Running",
                                         "Fetching last patcher version",
                                         "Fetching last game version", 
                                         "Verifying source validity",
                                         "Verifying game files validity",
                                         "Checking local files...", 
                                         "Retrieving updated files from the CDN...", 
                                         "File mismatch detected",
                                         "All files downloaded", 
                                         "Could not retrieve the hash file.", 
                                         "Could not retrieve the game version.", 
                                         "File signature not valid.", 
                                         "Could not hash all the files.",
                                         "Could not write to the installation folder as access is denied",
                                         "Could not retrieve the launcher version.",
                                         "A new version of the Launcher has been released, please download it from www.game.example.",
                                         "Problem retrieving the files from the server.",
                                         "Robocraft.exe is running, you must close the game whilst the launcher is running.",
                                         "RobocraftLauncher.exe is running, you can have only one launcher instance running."
                                     };
}
