/*
 * Tests three behaviours with in-memory inputs. Signed-hash verification must reject any change to
 * the data or to the signature. SerialTaskCollection must run plain enumerators, nested
 * collections and ITask items in order, report progress, and pick up items added while it runs.
 * Utilities must read BinaryFormatter output packed with BZip2 or GZip, and unpack raw GZip data,
 * throwing on bytes that are not GZip.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using ICSharpCode.SharpZipLib.BZip2;
using SerializationUtilities;
using Svelto.Tasks;
using Xunit;

public class RulesTests
{
    [Fact]
    public void SignatureIsRefusedWhenTheDataOrTheSignatureChange()
    {
        var data = Encoding.UTF8.GetBytes("hash list");
        var signature = Cdn.Sign(data);
        Assert.True(BuildEncryption.VerifySignedHash(data, signature));
        var changed = (byte[])data.Clone();
        // XOR with 1 flips one bit of the first byte, so the smallest possible change must still
        // fail verification.
        changed[0] ^= 1;
        Assert.False(BuildEncryption.VerifySignedHash(changed, signature));
        changed = (byte[])signature.Clone();
        changed[0] ^= 1;
        Assert.False(BuildEncryption.VerifySignedHash(data, changed));
    }

    /// <summary>
    /// ITask stub whose isDone becomes true on the third poll, because _polls is incremented before
    /// the comparison (1 and 2 give false, 3 gives true); onComplete handlers are ignored.
    /// </summary>
    class Task : ITask
    {
        readonly List<string> _log;
        int _polls;
        public Task(List<string> log) => _log = log;
        public event Action<bool> onComplete { add { } remove { } }
        public bool isDone => ++_polls > 2;
        public float progress => 0;
        public void Execute() => _log.Add("task");
    }

    /// <summary>
    /// Logs text, yields the given object (null or a nested collection), then logs "text end" once
    /// resumed; the expected log shows the runner finishes a yielded collection before resuming.
    /// </summary>
    static IEnumerator Logs(List<string> log, string text, object yields = null)
    {
        log.Add(text);
        yield return yields;
        log.Add(text + " end");
    }

    [Fact]
    public void SerialTaskCollectionRunsNestedTasksAndITasksInOrder()
    {
        var log = new List<string>();
        var inner = new SerialTaskCollection();
        inner.Add(Logs(log, "inner"));
        var tasks = new SerialTaskCollection();
        var completed = 0;
        tasks.onComplete += () => completed++;
        tasks.Add(Logs(log, "outer", inner));
        tasks.Add(new Task(log));
        tasks.Add(Logs(log, "last"));

        var progress = new List<float>();
        while (tasks.MoveNext())
        {
            progress.Add(tasks.progress);
            // The log holds six entries ending in "last" at this point, so an item is added
            // mid-run; it must run after "last end" while onComplete still fires only once.
            if (log.Count == 6 && log[5] == "last")
                tasks.Add(Logs(log, "added"));
        }
        Assert.Equal(new[] { "outer", "inner", "inner end", "outer end", "task", "last", "last end", "added", "added end" }, log);
        Assert.Equal(0, progress[0]);
        Assert.Contains(0.5f, progress);
        Assert.Equal(1, tasks.progress);
        Assert.Equal(1, completed);
        Assert.False(tasks.isRunning);
    }

    [Fact]
    public void UtilitiesReadWhatBinaryFormatterWroteAndUnpackGZip()
    {
        var list = new SerializableDictionary<string, HashInfo> { ["assetbundles/level one"] = new HashInfo { hash = "AB", fileSize = 3 } };
        foreach (var compression in new[] { CompressionType.BZip, CompressionType.GZip })
        {
            var stream = new MemoryStream();
            // IsStreamOwner = false and leaveOpen = true let disposal flush the compressed data
            // without closing stream, which is then rewound and read.
            using (var packed = compression == CompressionType.BZip ? new BZip2OutputStream(stream) { IsStreamOwner = false } : (Stream)new GZipStream(stream, CompressionLevel.Fastest, true))
                new BinaryFormatter().Serialize(packed, list);
            stream.Position = 0;
            var read = Utilities.ReadObjectFromStream<SerializableDictionary<string, HashInfo>>(stream, SerializationType.Binary, compression);
            Assert.Equal("AB", read["assetbundles/level one"].hash);
            Assert.Equal(3, read["assetbundles/level one"].fileSize);
        }

        var gzip = new MemoryStream();
        using (var packing = new GZipStream(gzip, CompressionLevel.Fastest, true))
            packing.Write(Encoding.UTF8.GetBytes("file"));
        gzip.Position = 0;
        var unpacked = new MemoryStream();
        Utilities.DecompressGZip(gzip, unpacked);
        Assert.Equal("file", Encoding.UTF8.GetString(unpacked.ToArray()));
        // Three arbitrary bytes lack a valid GZip header; ThrowsAny also accepts subclasses of
        // InvalidDataException.
        Assert.ThrowsAny<InvalidDataException>(() => Utilities.DecompressGZip(new MemoryStream(new byte[] { 1, 2, 3 }), new MemoryStream()));
    }
}
