/*
 * The first test resets FrameLoop onto a temporary folder at version 1.0.0, starts the API server
 * on a local port and points an UpdaterConfig at it, then wires the UpdaterController's events to
 * local flags. Init on an empty container only closes the panel. Then a changelog and a zipped
 * build are uploaded through the same controller. A second Init offers the newer version, and
 * StartUpdateVersion downloads and unpacks the build into the folder next to Application.dataPath,
 * leaving no zip there. The second test checks VersionNumber ordering.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using ApiServer;
using TormeNia.Updater.Scripts.Core;
using TormeNia.Updater.Scripts.ScriptableObjects;
using UnityEngine;
using Xunit;

namespace Dorvorio.Tests.Updater
{
    /// <summary>
    /// The self-updater against the backend stand-in, which holds the update container's blobs.
    /// </summary>
    [Collection("FrameLoop")]
    public class UpdaterControllerTests
    {
        [Fact]
        public void NewerChangelogOnServerOffersUpdateThatDownloadsAndUnpacksTheBuild()
        {
            FrameLoop.Reset(Directory.CreateTempSubdirectory("dorvorio-updater").FullName);
            FrameLoop.Version = "1.0.0";
            // Port 0 lets the system choose a free port, and BaseUrl reports the address actually
            // used; using disposes the server when the test ends.
            using var server = ApiServerApp.Start("http://127.0.0.1:0", null);
            var config = ScriptableObject.CreateInstance<UpdaterConfig>();
            config.StorageAccount = server.BaseUrl;
            config.BaseUrl = server.BaseUrl + "/";
            // The container name matches the "updates/" prefix of the blob keys checked below.
            config.ContainerDev = "updates";
            var updater = new GameObject("Updater").AddComponent<UpdaterController>();
            updater.Config = config;
            ChangeLog offered = null;
            var closed = false;
            var finished = false;
            // The handlers only set flags, which the RunUntil waits read each frame.
            updater.ClosePanel += () => closed = true;
            updater.StartUpdate += log => offered = log;
            updater.DownloadFinished += () => finished = true;

            // No changelog on the server yet: nothing to update, the panel closes.
            updater.Init();
            Assert.True(FrameLoop.RunUntil(() => closed, 2000));
            Assert.Null(offered);

            // leaveOpen is true, so the MemoryStream stays usable after the archive is disposed;
            // disposing the archive is what finishes the zip before ToArray below.
            var zip = new MemoryStream();
            using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
            using (var entry = archive.CreateEntry("Dorvorio.exe").Open())
            {
                entry.Write(Encoding.UTF8.GetBytes("build 1.1.0"));
            }
            // Publishing from the editor holds the access key; the player above needs none.
            config.AccessKey = "key";
            updater.GetChangeLog();
            updater.UploadChangeLog(new ChangeLog(new List<ChangeLogItem>
            {
                new ChangeLogItem("1.0.0", "First release", "2024-01-10"),
                new ChangeLogItem("1.1.0", "Faster map", "2024-03-01")
            }));
            // The file name carries the version 1.1.0 and is the blob key awaited next.
            updater.UploadBuild(zip.ToArray(), "Dorvorio_1.1.0.zip");
            Assert.True(FrameLoop.RunUntil(() => server.Store.GetBlob("updates/changelog.json") != null
                                                 && server.Store.GetBlob("updates/Dorvorio_1.1.0.zip") != null, 2000));

            updater.Init();
            Assert.True(FrameLoop.RunUntil(() => offered != null, 2000));
            // The offered version is 1.1.0, the higher of the two changelog entries, and History
            // keeps their upload order.
            Assert.Equal(new Version(1, 1, 0), offered.CurrentVersion);
            Assert.Equal("Faster map", offered.History[1].Comment);

            updater.StartUpdateVersion();
            Assert.True(FrameLoop.RunUntil(() => finished, 2000));
            var temp = Application.dataPath + "_tempFiles";
            Assert.Equal("build 1.1.0", File.ReadAllText(Path.Combine(temp, "Dorvorio.exe")));
            // Only the unpacked entry remains in the temporary folder; the downloaded zip is gone.
            Assert.False(File.Exists(Path.Combine(temp, "Dorvorio_1.1.0.zip")));
        }

        [Fact]
        public void VersionPartsCompareNumericallyAndMissingPartsCountAsZero()
        {
            // Parts compare as numbers, 10 over 9, where a string comparison would put "1.10.0"
            // below "1.9.3".
            Assert.True(new VersionNumber("1.10.0").IsHigherVersion(new VersionNumber("1.9.3")));
            Assert.False(new VersionNumber("1.9.3").IsHigherVersion(new VersionNumber("1.10.0")));
            // "1.2" and "1.2.0" are equal, so neither call returns true.
            Assert.False(new VersionNumber("1.2").IsHigherVersion(new VersionNumber("1.2.0")));
            Assert.False(new VersionNumber("1.2.0").IsHigherVersion(new VersionNumber("1.2")));
            // The missing third part of "1.2" counts as 0, so 1 in that place is higher.
            Assert.True(new VersionNumber("1.2.1").IsHigherVersion(new VersionNumber("1.2")));
        }
    }
}
