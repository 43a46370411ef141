/*
 * Drives a game updater as a chain of steps, each started when the previous one succeeds: check
 * that neither the updater nor the game is running, compare patcher versions, fetch the build id,
 * signature and signed hash list, optionally confirm each listed file exists on the server, then
 * hash local files and download, decompress and rewrite those that differ. Any failing step calls
 * CriticalError, which pauses managed tasks and offers a retry that re-runs the step and resumes
 * them. Update polls shared counters and flags to drive one progress bar through each phase. When
 * downloads finish, unlisted files are deleted and the start button is enabled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Threading;
using System.Xml.Serialization;
using SerializationUtilities;
using Svelto.Tasks;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Thread = System.Threading.Thread;

/// <summary>
/// Values are cast to int to index the Stage.Strings, Titles and Messages arrays, so inserting or
/// reordering members must be mirrored in those arrays.
/// </summary>
public enum Stages
{
    Hashing,
    CheckingGameRunning,
    PatcherVersion,
    GameVersion,
    Signature,
    Validity,
    CheckingLocalFiles,
    Patching,
    FileMismatch,
    AllDone,
    HashNotFound,
    BuildVersionNotFound,
    SignatureNotValid,
    CouldNotHashFile,
    CouldNotUpdateFile,
    PatcherVersionNotFound,
    OutdatedPatcher,
    FileMismatchOnServer,
    GameIsRunning,
    UpdaterIsRunning,
}

/// <summary>
/// A plain key/value pair exposed as public fields, so field-based serializers can store both
/// members.
/// </summary>
[Serializable]
public struct KeyValueSerialization<TKey, TVal>
{
    public TKey Key;
    public TVal Value;
}

public class Patcher : MonoBehaviour
{
    public UISlider progressBar;
    public UILabel labelProgressText;
    public UILabel versionNumber;
    public LaunchAppOnClick startButton;
    public ErrorDialogPanel errorDialog;
    public UILabel progressMB;

    /// <summary>
    /// Maps each relative file path to the expected size and hash for the current build;
    /// DownloadHash fills it and every later step reads it.
    /// </summary>
    SerializableDictionary<string, HashInfo> _hashlist;
    /// <summary>
    /// Holds in-flight download requests with their file info, so UpdateDownloadBar can weight each
    /// request's progress by its file size.
    /// </summary>
    Dictionary<WWW, HashInfo> _downloadingFiles;

    double _currentSize;
    /// <summary>
    /// Bytes of finished files, plus an estimate that creeps forward while a downloaded file is
    /// being extracted.
    /// </summary>
    double _downloadedSize;
    /// <summary>
    /// Sum of the sizes of all files queued for download; it is compared with _downloadedSize to
    /// detect completion.
    /// </summary>
    double _totalSize;
    bool _canUpdateDownloadBar;
    bool _canUpdateVerificationBar;
    bool _canUpdateLocalFilesChecking;

    string _currentBuild;
    byte[] _signature;

    /// <summary>
    /// Runs the queued DownloadFile coroutines one after another; retries add to it again.
    /// </summary>
    SerialTaskCollection _downloads;
    /// <summary>
    /// Kept empty, so all file paths resolve relative to the process working directory.
    /// </summary>
    string _applicationFolder;
    /// <summary>
    /// True when the server build differs from the one stored in PlayerPrefs, which enables the
    /// server-side file check.
    /// </summary>
    bool _newBuild;
    SerialTaskCollection _validateFilesOnServer;
    int _filesLeftToCheck;
    /// <summary>
    /// Throughput of the last completed request, used to animate progress during extraction.
    /// </summary>
    double _downloadBytesPerMSec;

    void Start()
    {
        // MainThreadCaller must exist before any extraction thread pushes UI or logging actions
        // back to the main thread.
        MainThreadCaller.Init();
        _downloadingFiles = new Dictionary<WWW, HashInfo>();
        _downloads = new SerialTaskCollection();
        progressBar.sliderValue = 0;

        // Starts the chain: the updater process is checked first, then the game, then the version
        // checks.
        CheckIfIsRunning("updateprocess", Stages.UpdaterIsRunning);

        _applicationFolder = string.Empty;
        Screen.SetResolution(800, 600,false);
    }

    /// <summary>
    /// Scans all processes for another one with the given name, excluding this process. A match
    /// shows a blocking error whose retry repeats the same check. With no match, the updater check
    /// recurses once into the game check, and the game check starts CheckPatcherVersion.
    /// </summary>
    void CheckIfIsRunning(string processName, Stages stage)
    {
        labelProgressText.text = Stage.Strings[(int)Stages.CheckingGameRunning];
        var runningProcesses = Process.GetProcesses();
        foreach (var pro in runningProcesses)
        {
            // InvalidOperationException is ignored, so a process that exits or cannot be queried
            // mid-scan is skipped; any other exception is treated like a match.
            try
            {
                if (!pro.HasExited && pro.ProcessName == processName && pro.Id != Process.GetCurrentProcess().Id)
                {
                    CriticalError(stage, () => CheckIfIsRunning(processName, stage));
                    return;
                }
            }
            catch (InvalidOperationException)
            {
            }
            catch (Exception e)
            {
                Debug.LogError("Something went wrong during process running check " + processName);
                Debug.LogError(e.GetType().ToString());
                Debug.LogError(e.Message);
                Debug.LogError(e.StackTrace);
                CriticalError(stage, () => CheckIfIsRunning(processName, stage));
                return;
            }
        }
        if (stage == Stages.GameIsRunning)
            StartCoroutine(CheckPatcherVersion());
        else
            CheckIfIsRunning("Robocraft", Stages.GameIsRunning);
    }

    /// <summary>
    /// Compares integer versions from the server text and the bundled "version" resource. A higher
    /// server value stops the chain with the update panel, except in the editor. A parse failure,
    /// HTTP error or non-200 status reports PatcherVersionNotFound, whose retry skips ahead to
    /// CheckLatestBuild.
    /// </summary>
    IEnumerator CheckPatcherVersion()
    {
        labelProgressText.text = Stage.Strings[(int)Stages.PatcherVersion];
        var version = new WWW("http://cdn.example/patcherversion.txt");
        yield return version;
        try
        {
            if (version.error == null && version.responseHeaders["STATUS"].Contains("200"))
            {
                var versionText = version.text.Trim();
                var currentVersionText = ((TextAsset)Resources.Load("version")).text.Trim();
                var versionValue = Convert.ToInt32(versionText);
                var currentVersionValue = Convert.ToInt32(currentVersionText);
                if (currentVersionValue < versionValue && !Application.isEditor)
                    UpdateWindow();
                else
                    StartCoroutine(CheckLatestBuild());
                yield break;
            }
        }
        catch (Exception e)
        {
            Debug.LogError("Something went wrong during checking of patch version");
            Debug.LogError(e.GetType().ToString());
            Debug.LogError(e.Message);
            Debug.LogError(e.StackTrace);
        }
        CriticalError(Stages.PatcherVersionNotFound, () => { StartCoroutine(CheckLatestBuild()); });
    }

    IEnumerator CheckLatestBuild()
    {
        labelProgressText.text = Stage.Strings[(int)Stages.GameVersion];

        var build = new WWW("http://cdn.example/build.txt");
        yield return build;
        try
        {
            if (build.error == null && build.responseHeaders["STATUS"].Contains("200"))
            {
                // Keeps only the text after the last dot as the build id and appends it to a fixed
                // prefix; for example "0.9.1234" gives the prefix followed by "1234". This id
                // names the server folder for all later downloads.
                _currentBuild = "Robocraft" + build.text.Trim().Substring(build.text.LastIndexOf(".") + 1);

                //Get Saved build and check if equals
                string lastbuild = PlayerPrefs.GetString("lastbuild");
                if (lastbuild != _currentBuild)
                {
                    // Stored immediately, so only the first run after a build change performs the
                    // server-side file check.
                    PlayerPrefs.SetString("lastbuild", _currentBuild);
                    _newBuild = true;
                }

                versionNumber.text = "Version Found:" + build.text.Trim();
                StartCoroutine(DownloadSignature());
                yield break;
            }
        }
        catch (Exception e)
        {
            Debug.LogError("Something went wrong during checking of latest build");
            Debug.LogError(e.GetType().ToString());
            Debug.LogError(e.Message);
            Debug.LogError(e.StackTrace);
        }
        CriticalError(Stages.BuildVersionNotFound, () => { StartCoroutine(CheckLatestBuild()); });
    }

    IEnumerator DownloadSignature()
    {
        labelProgressText.text = Stage.Strings[(int)Stages.Signature];
        var signature =
            new WWW("http://cdn.example/" + _currentBuild + "/compressedassets/hash.sign");
        yield return signature;
        try
        {
            if (signature.error == null && signature.responseHeaders["STATUS"].Contains("200"))
            {
                // The signature bytes are kept for DownloadHash, which verifies the hash list
                // against them.
                _signature = signature.bytes;
                StartCoroutine(DownloadHash());
                yield break;
            }
        }
        catch (Exception e)
        {
            Debug.LogError("Something went wrong during download of signature");
            Debug.LogError(e.GetType().ToString());
            Debug.LogError(e.Message);
            Debug.LogError(e.StackTrace);
        }
        CriticalError(Stages.SignatureNotValid, () => { StartCoroutine(DownloadSignature()); });
    }

    IEnumerator DownloadHash()
    {
        labelProgressText.text = Stage.Strings[(int)Stages.Hashing];
        var hash = new WWW("http://cdn.example/" + _currentBuild + "/compressedassets/hashlist.hsh");
        yield return hash;
        if (hash.error == null && hash.responseHeaders["STATUS"].Contains("200"))
        {
            // check signature validity
            if (BuildEncryption.VerifySignedHash(hash.bytes, _signature) || Application.isEditor)
            {
                try
                {
                    using (var ms = new MemoryStream(hash.bytes))
                    {
                        // try the serialization
                        _hashlist = Utilities.ReadObjectFromStream<SerializableDictionary<string, HashInfo>>(ms,SerializationType.Binary,CompressionType.BZip);
                    }
                    CheckFileServerValidity();
                    yield break;
                }
                catch (Exception e)
                {
                    Debug.LogError("Something went wrong during download of signature");
                    Debug.LogError(e.GetType().ToString());
                    Debug.LogError(e.Message);
                    Debug.LogError(e.StackTrace);
                }
            }
            else
            {
                CriticalError(Stages.SignatureNotValid, () => StartCoroutine(DownloadHash()));
                yield break;
            }
        }
        CriticalError(Stages.HashNotFound, () => { StartCoroutine(DownloadHash()); });
    }

    /// <summary>
    /// For a new build, queues one header request per listed file and runs them ahead of CheckFiles
    /// in one serial collection; otherwise only CheckFiles runs. A failed header shows
    /// FileMismatchOnServer with an empty retry, so retrying only resumes the paused tasks.
    /// </summary>
    void CheckFileServerValidity()
    {
        try
        {
            if (_newBuild)
            {
                labelProgressText.text = Stage.Strings[(int)Stages.Validity];
                _validateFilesOnServer = new SerialTaskCollection();
                var validate = new SerialTaskCollection();

                foreach (var kvs in _hashlist)
                {
                    // Server paths use forward slashes, and underscores in place of spaces,
                    // matching DownloadFile.
                    var escapedUrl = kvs.Key.Replace("\\", "/").Replace(" ", "_");
                    ITask checkServerHead = new CheckServerFileHeader("http://cdn.example/" + _currentBuild + "/compressedassets/ClientBuild/" + escapedUrl);
                    checkServerHead.onComplete +=
                        success =>
                        {
                            if (success == false)
                                CriticalError(Stages.FileMismatchOnServer, () => { });
                        };
                    _validateFilesOnServer.Add(checkServerHead);
                }

                validate.Add(_validateFilesOnServer);
                validate.Add(CheckFiles());
                _canUpdateVerificationBar = true;
                // Hands the shared bar over from verification, reset to zero, so CheckFiles can
                // take it over.
                _validateFilesOnServer.onComplete +=
                    () =>
                    {
                        progressBar.sliderValue = 0;
                        _canUpdateVerificationBar = false;
                    };
                TaskRunner.Instance.RunManaged(validate);
            }
            else
                TaskRunner.Instance.RunManaged(CheckFiles());
        }
        catch (Exception e)
        {
            Debug.LogError("Something went wrong during file server validation setup");
            Debug.LogError(e.GetType().ToString());
            Debug.LogError(e.Message);
            Debug.LogError(e.StackTrace);
        }
    }

    /// <summary>
    /// Checks one file per frame so the UI keeps updating, then switches to the download phase and
    /// waits for the queued downloads to finish.
    /// </summary>
    IEnumerator CheckFiles()
    {
        labelProgressText.text = Stage.Strings[(int)Stages.CheckingLocalFiles];
        _canUpdateLocalFilesChecking = true;
        _filesLeftToCheck = _hashlist.Count;

        foreach (var kvs in _hashlist)
        {
            UpdateFile(kvs.Key, kvs.Value);
            yield return null;
        }

        _canUpdateLocalFilesChecking = false;
        labelProgressText.text = Stage.Strings[(int)Stages.Patching];
        _canUpdateDownloadBar = true;
        progressBar.sliderValue = 0;
        // UpdateFile filled _downloads during the loop above; if it is empty this completes at
        // once.
        yield return _downloads;
    }

    bool IsFileInvalid(string name, HashInfo data, FileInfo info)
    {
        // The short-circuit order means the costly hash runs only for files that exist with the
        // expected size.
        return !info.Exists || info.Length != data.fileSize || !CheckFileValidity(name, data.hash);
    }

    void UpdateFile(string name, HashInfo data)
    {
        try
        {
            var furl = _applicationFolder + name;
            var fileInfo = new FileInfo(furl);
            // Decremented before the check, so the local-check bar counts this file even if
            // checking throws.
            _filesLeftToCheck--;

            if (IsFileInvalid(furl, data, fileInfo))
            {
                Debug.Log("file must be downloaded " + furl);
                // Queued sizes add up into _totalSize; both the bar and the completion test depend
                // on it.
                _totalSize += data.fileSize;
                _downloads.Add(DownloadFile(name, data));
            }
            else
            {
                Debug.Log("file can be skipped " + furl);
            }
        }
        catch (Exception e)
        {
            Debug.LogError("Something went wrong during the update of the files");
            Debug.LogError(e.GetType().ToString());
            Debug.LogError(e.Message);
            Debug.LogError(e.StackTrace);
            CriticalError(Stages.CouldNotHashFile, () => UpdateFile(name, data));
        }
    }

    /// <summary>
    /// Downloads one compressed file, extracts and saves it on a background thread, and meanwhile
    /// nudges _downloadedSize upward so the bar keeps moving. Afterwards _downloadedSize is set to
    /// exactly oldSize plus the file size, which lets it equal _totalSize after the last file.
    /// </summary>
    IEnumerator DownloadFile(string name, HashInfo data)
    {
        name = name.Replace("\\", "/");
        var escapedUrl = name.Replace(" ", "_");

        var before = DateTime.Now;
    
        var patch = new WWW("http://cdn.example/" + _currentBuild + "/compressedassets/ClientBuild/" + escapedUrl);
        _downloadingFiles.Add(patch, data);
        yield return patch;
        // Bytes per millisecond over the whole request; a 2,000,000-byte file taking 1,000 ms
        // gives 2,000.
        _downloadBytesPerMSec = data.fileSize / (DateTime.Now - before).TotalMilliseconds;

        if (patch.error == null && patch.isDone)
        {
            var bytes = patch.bytes;
            var oldSize = _downloadedSize;
            // Extraction and disk writes run off the main thread and report failures back through
            // MainThreadCaller.
            var oThread = new Thread(() => AsyncExtract(name, data, bytes, oldSize));
            oThread.Priority = System.Threading.ThreadPriority.AboveNormal;
            oThread.IsBackground = true;
            oThread.Start();

            while (oThread.IsAlive)
            {
                // The estimate never passes oldSize plus this file's size, so the bar cannot
                // overshoot this file's share.
                if (_downloadedSize + _downloadBytesPerMSec * 10*5 - oldSize <= data.fileSize)
                    _downloadedSize += _downloadBytesPerMSec * 10*5;
                Thread.Sleep(100);
                yield return new WaitForEndOfFrame();
            }
            _downloadedSize = oldSize + data.fileSize;
        }
        else
        {
            // The retry queues this file again on the serial collection.
            CriticalError(Stages.FileMismatchOnServer, () => _downloads.Add(DownloadFile(name, data)));
            Debug.LogError(patch.url);
            Debug.LogError(patch.error);
            if (patch.responseHeaders != null)
                foreach (var kv in patch.responseHeaders)
                {
                    Debug.LogError(kv.Key + " - "+kv.Value);
                }
        }
        patch.Dispose();
        // Removing the request stops UpdateDownloadBar from counting its progress again on top of
        // _downloadedSize.
        _downloadingFiles.Remove(patch);
    }

    /// <summary>
    /// Runs on the extraction thread, so it touches no UI directly. The file is saved only when
    /// decompression succeeds and the output length equals the listed size. It counts as done only
    /// if the saved file then hashes correctly.
    /// </summary>
    void AsyncExtract(string name, HashInfo data, byte[] bytes, double oldSize)
    {
        try
        {
            using (var ms = new MemoryStream(bytes))
            {
                using (var decompress = new MemoryStream())
                {
                    var skipSavingOnError = false;
                    Exception error = null;
                    try
                    {
                        Utilities.DecompressGZip(ms, decompress);
                    }
                    catch (Exception e)
                    {
                        error = e;
                        skipSavingOnError = true;
                    }

                    if (!skipSavingOnError && decompress.Length.CompareTo(data.fileSize) == 0 && SaveNewFile(name, data, decompress))
                        return;

                    // Read here because the stream is disposed before the queued action runs.
                    var decompressedSize = decompress.Length;
                    MainThreadCaller.Instance.PushAction(() =>
                    {
                        CriticalError(Stages.FileMismatch, () =>
                                                           {
                                                               // Undoes any progress estimate for this file before
                                                               // it is downloaded again.
                                                               _downloadedSize = oldSize;
                                                               _downloads.Add(DownloadFile(name, data));
                                                           });

                        Debug.LogError("File corrupted is: " + name);
                        if (!skipSavingOnError)
                        {
                            Debug.LogError("decompressed size: " + decompressedSize);
                            Debug.LogError("expected size: " + data.fileSize);
                        }
                        else
                            Debug.LogException(error);
                    });
                }
            }
        }
        catch (Exception e)
        {
            // Exceptions from SaveNewFile, including its rethrown write error, end up here and are
            // reported as CouldNotUpdateFile.
            MainThreadCaller.Instance.PushAction(() =>
            {
                CriticalError(Stages.CouldNotUpdateFile, () =>
                                                         {
                                                             _downloadedSize = oldSize;
                                                             _downloads.Add(DownloadFile(name, data));
                                                         });

                Debug.LogError(e.GetType().ToString());
                Debug.LogError(e.Message);
                Debug.LogError(e.StackTrace);
            });
        }
    }

    /// <summary>
    /// Returns false when the written file's hash differs. Any I/O exception is logged on the main
    /// thread and replaced by a generic exception for AsyncExtract to report.
    /// </summary>
    bool SaveNewFile(string name, HashInfo data, MemoryStream decompress)
    {
        try
        {
            name = _applicationFolder + name;
            CreateFolderIfNotExist(name);
            WriteFileOnHD(name, decompress);
            if (CheckFileValidity(name, data.hash))
            {
                return true;
            }
        }
        catch (Exception e)
        {
            MainThreadCaller.Instance.PushAction(() =>
            {
                Debug.LogError("Something went wrong during saving of files");
                Debug.LogError(e.GetType().ToString());
                Debug.LogError(e.Message);
                Debug.LogError(e.StackTrace);
            });
            throw new Exception("Write Protect Error");
        }
        return false;
    }

    void WriteFileOnHD(string name, MemoryStream decompress)
    {
        if (File.Exists(name))
        {
            // Clearing the attributes first lets read-only files be deleted and replaced.
            File.SetAttributes(name, FileAttributes.Normal);
            File.Delete(name);
        }

        using (var outStream = new FileStream(name, FileMode.Create, FileAccess.Write))
        {
            Utilities.WriteStreamToFileStream(decompress, outStream);
        }
    }

    void CreateFolderIfNotExist(string name)
    {
        var folder = Path.GetDirectoryName(name);
        // GetDirectoryName gives empty for a bare file name and null for a root path, and neither
        // needs creating; Create does nothing for an existing folder.
        if (folder != null && folder != string.Empty)
        {
            var dir = new DirectoryInfo(folder);
            dir.Create();
        }
    }

    /// <summary>
    /// The comparison is an exact string match, so the hash format from BuildHasher must match the
    /// list's, including letter case.
    /// </summary>
    bool CheckFileValidity(string name, string validHash)
    {
        var hash = BuildHasher.HashFile(name);

        if (hash == validHash)
            return true;
        else
            return false;
    }

    void PostDownloadSteps()
    {
        labelProgressText.text = Stage.Strings[(int)Stages.AllDone];
        startButton.Enable();
        progressBar.sliderValue = 1;
    }

    /// <summary>
    /// Collects every file under the two game data folders and deletes those not named in the hash
    /// list. A listed key keeps its file only if the folder prefix plus the key equals the
    /// enumerated path exactly. The first exception stops any remaining deletions.
    /// </summary>
    void DeleteObsoleteFiles()
    {
        try
        {
            var realfiles = new List<string>();
            realfiles.AddRange(Directory.GetFiles(_applicationFolder + "assetbundles", "*.*", SearchOption.AllDirectories));
            realfiles.AddRange(Directory.GetFiles(_applicationFolder + "Robocraft_Data", "*.*", SearchOption.AllDirectories));

            foreach (var kvs in _hashlist)
            {
                realfiles.Remove(_applicationFolder + kvs.Key);
            }

            foreach (var obsoleteFile in realfiles)
            {
                File.Delete(obsoleteFile);
            }
        }
        catch (Exception e)
        {
            Debug.LogError("Something went wrong during deletion of obsolete files");
            Debug.LogError(e.GetType().ToString());
            Debug.LogError(e.Message);
            Debug.LogError(e.StackTrace);
        }
    }

    /// <summary>
    /// Pauses all managed tasks, so queued downloads stop while the dialog is shown. The retry
    /// passed in runs first, then the appended action resumes the task runner.
    /// </summary>
    void CriticalError(Stages stage, Action retryaction)
    {
        TaskRunner.Instance.PauseManaged();
        labelProgressText.text = Stage.Strings[(int)stage];
        retryaction += () => { TaskRunner.Instance.ResumeManaged(); };
        Debug.LogError(Stage.Messages[(int)stage]);
        errorDialog.ShowPanel(Stage.Titles[(int)stage], Stage.Messages[(int)stage],
                              retryaction);
    }

    /// <summary>
    /// No step follows the update panel, so the chain stops here.
    /// </summary>
    void UpdateWindow()
    {
        labelProgressText.text = Stage.Strings[(int)Stages.OutdatedPatcher];
        Debug.LogError(Stage.Messages[(int)Stages.OutdatedPatcher]);
        errorDialog.ShowUpdatePanel();
    }

    /// <summary>
    /// Each bar method checks its own flag, and the phases set them in sequence so that one method
    /// drives the shared bar at a time.
    /// </summary>
    void Update()
    {
        UpdateVerificationBar();
        UpdateLocalFileCheckingBar();
        UpdateDownloadBar();
    }

    void UpdateLocalFileCheckingBar()
    {
        if (_canUpdateLocalFilesChecking)
        {
            // For example, with 200 files and 50 left the bar is 150/200 = 0.75 and the label
            // reads "75.0%".
            progressBar.sliderValue = (float)(_hashlist.Count - _filesLeftToCheck) / _hashlist.Count;
            progressMB.text = (progressBar.sliderValue * 100).ToString("f1") + "%";
        }
    }

    void UpdateVerificationBar()
    {
        if (_canUpdateVerificationBar)
        {
            progressBar.sliderValue = _validateFilesOnServer.progress;
            progressMB.text = (progressBar.sliderValue * 100).ToString("f1") + "%";
        }
    }

    void UpdateDownloadBar()
    {
        if (_canUpdateDownloadBar)
        {
            _currentSize = 0;
            foreach (var kvs in _downloadingFiles)
            {
                // Bytes in flight are estimated as each request's progress times its file size.
                _currentSize += kvs.Key.progress * kvs.Value.fileSize;
            }

            if (_totalSize > 0)
            {
                var old = progressBar.sliderValue;
                // The in-flight part is weighted at 0.9. Example: a 100 MB total, 40 MB done and a
                // 10 MB file half downloaded give (5 * 0.9 + 40) / 100 = 0.445.
                var newcalc = (float)((_currentSize * 0.90f + _downloadedSize) / (_totalSize));
                // The bar only moves forward; a lower value, such as after a retry resets
                // _downloadedSize, leaves both the bar and the label unchanged.
                if (old <= newcalc)
                {
                    progressBar.sliderValue = newcalc;
                    progressMB.text = ((_currentSize*0.9f + _downloadedSize) / (1024 * 1024) / 2.4).ToString("f1") + "MB/";
                    progressMB.text += ((_totalSize) / (1024 * 1024) / 2.4).ToString("f1") + "MB";
                }
            }

            // Exact equality is reached because each finished file sets _downloadedSize to a
            // running sum of listed sizes. With nothing to download both values are zero, so this
            // fires as soon as _downloads stops running.
            if (_downloadedSize == _totalSize && !_downloads.isRunning)
            {
                _canUpdateDownloadBar = false;
                DeleteObsoleteFiles();
                PostDownloadSteps();
            }
        }
    }
}
