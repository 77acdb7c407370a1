/*
 * Checks that files move whole between the client and the simulator's Folder through the fixture's
 * Client and Host. Each test writes seeded random bytes under dir, sends them with the blocking or
 * callback forms of upload and download, and compares the bytes on both sides. The last test also
 * closes Host to see how a failed transfer is reported.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace Tests
{
    public class FileTransferTests : SimulatorFixture
    {
        string LocalFile(string name, int size)
        {
            var bytes = new byte[size];
            // The size is the seed, so two calls with the same size write the same content.
            new Random(size).NextBytes(bytes);
            string path = Path.Combine(dir, name);
            File.WriteAllBytes(path, bytes);
            return path;
        }

        [Fact]
        public void FilesGoUpAndComeBackWhole()
        {
            string local = LocalFile("big.bin", 1500000);
            Assert.True(Client.uploadFileAndWait(local, "cases/big.bin"));
            // The remote name "cases/big.bin" lands in a cases subfolder of Folder, so its folder
            // part maps onto the simulator's directory tree.
            Assert.Equal(File.ReadAllBytes(local), File.ReadAllBytes(Path.Combine(Folder, "cases", "big.bin")));
            string back = Path.Combine(dir, "back.bin");
            Assert.True(Client.downloadFileAndWait("cases/big.bin", back));
            Assert.Equal(File.ReadAllBytes(local), File.ReadAllBytes(back));
            // A missing remote file makes the blocking download return false rather than throw.
            Assert.False(Client.downloadFileAndWait("cases/none.bin", Path.Combine(dir, "none.bin")));
        }

        [Fact]
        public void TransfersInTheBackgroundReportProgressAndCompletion()
        {
            var progress = new List<long>();
            // Each report adds total minus sent, so a zero marks a transfer that reported
            // completion. The check further down therefore expects exactly two zeros, one per
            // transfer. The lock guards the list because reports may arrive on another thread.
            Client.SetTransferProgressCallback((name, sent, total) => { lock (progress) progress.Add(total - sent); });
            var completed = new List<Tuple<bool, object>>();
            // The semaphore counts completions, and each Wait takes one release, so the download
            // starts only after the upload's callback has run.
            var done = new SemaphoreSlim(0);
            string local = LocalFile("small.bin", 200000);
            Client.uploadFile(local, "small.bin", (ok, data) => { completed.Add(Tuple.Create(ok, data)); done.Release(); }, "up");
            Assert.True(done.Wait(30000));
            Client.downloadFile("small.bin", Path.Combine(dir, "copy.bin"), (ok, data) => { completed.Add(Tuple.Create(ok, data)); done.Release(); }, "down");
            Assert.True(done.Wait(30000));
            // The last argument given to uploadFile and downloadFile ("up", "down") comes back as
            // the callback's data, in call order.
            Assert.Equal(new[] { Tuple.Create(true, (object)"up"), Tuple.Create(true, (object)"down") }, completed);
            Assert.Equal(File.ReadAllBytes(local), File.ReadAllBytes(Path.Combine(dir, "copy.bin")));
            lock (progress)
            {
                Assert.True(progress.Count >= 2);
                Assert.Equal(2, progress.Count(p => p == 0));
            }
        }

        [Fact]
        public void FailedTransfersReportFailure()
        {
            var done = new SemaphoreSlim(0);
            bool? outcome = null;
            Client.downloadFile("missing.bin", Path.Combine(dir, "missing.bin"), (ok, data) => { outcome = ok; done.Release(); }, null);
            Assert.True(done.Wait(30000));
            Assert.False(outcome);
            // A failed download leaves no file at the local path.
            Assert.False(File.Exists(Path.Combine(dir, "missing.bin")));

            // Once the host is closed, the blocking upload returns false and the client log
            // records the endpoint exception.
            Host.Close();
            Assert.False(Client.uploadFileAndWait(LocalFile("late.bin", 10), "late.bin"));
            Assert.Contains("EXCEPTION System.ServiceModel.EndpointNotFoundException", ClientLog());
        }
    }
}
