/*
 * Works through the record helpers and small utilities one by one. The first test gives
 * RecordFileHelper its own app directory, writes each kind of record, reads it back and checks how
 * repeated writes merge and what DeleteAllRecord leaves behind. The others check how
 * MultiUpgradeResult parses the server's JSON, which keys the toString helpers write, MD5 hex
 * digests, the text of file sizes, the clock that OnlineDateTime runs from a server time, free
 * disk space and the English fallback texts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json.Linq;
using Syromex.SharpUpgrade;
using Syromex.SharpUpgrade.Helpers;
using Syromex.UpgradeWrap.Helpers;
using Xunit;

namespace Syromex.SharpUpgrade.Tests
{
    public class RecordAndHelperTests
    {
        [Fact]
        public void RecordsRoundTripMergeAndAreDeleted()
        {
            string app = "records_" + Guid.NewGuid().ToString("N");
            // InitPath must come first: every later read and write, and AppIdPath, use the
            // directory chosen for this app id.
            RecordFileHelper.InitPath(app);
            try
            {
                var display = new DisplayParameters { hwnd = 5, language = "de", forced = true, appid = app, killAppPath = "/tmp/x/", downloadTimeOutSec = 30 };
                RecordFileHelper.WriteDisplayParameters(display);
                DisplayParameters read = RecordFileHelper.ReadDisplayParameters();
                // All six fields are compared in one array so that a mismatch shows every value at
                // once.
                Assert.Equal(new object[] { 5, "de", true, app, "/tmp/x/", 30 },
                    new object[] { read.hwnd, read.language, read.forced, read.appid, read.killAppPath, read.downloadTimeOutSec });

                var modules = new Dictionary<string, ModuleUpgradeInfo> {
                    { "m1", new ModuleUpgradeInfo { module_id = "m1", module_version_name = "2.0", file_size = "12", download_site = "http://127.0.0.1/m1" } } };
                RecordFileHelper.WriteWebModuleUpdatedInfoArg(modules);
                ModuleUpgradeInfo m1 = RecordFileHelper.ReadModuleUpdatedInfoArg()["m1"];
                Assert.Equal("2.0", m1.module_version_name);
                // file_ext was never set before writing, yet it reads back as "exe", a default
                // filled in along the way.
                Assert.Equal("exe", m1.file_ext);

                // Web module info is read back keyed by each entry's module_id.
                RecordFileHelper.WriteWebModuleUpdatedInfo(JArray.Parse("[{\"module_id\":\"w1\",\"file_md5\":\"ab\"}]"));
                Assert.Equal("ab", RecordFileHelper.ReadWebModuleUpdatedInfo()["w1"].file_md5);

                RecordFileHelper.WriteModuleUpdated("m1", "1.0");
                RecordFileHelper.WriteModuleUpdated("m2", "3.0");
                RecordFileHelper.WriteModuleUpdated("m1", "2.0");
                // Writing m1 a second time replaces its version rather than adding an entry, so m1
                // holds "2.0" and m2 keeps "3.0".
                Assert.Equal(new Dictionary<string, string> { { "m1", "2.0" }, { "m2", "3.0" } }, RecordFileHelper.ReadModuleUpdated());
                RecordFileHelper.WriteModuleForceUpdated("m3", "1.1");
                Assert.Equal("1.1", RecordFileHelper.ReadModuleForceUpdated()["m3"]);

                // Called without an argument, AutoPopUpRecord reads the flag and gives false when
                // nothing has been recorded; called with a bool, it writes the flag.
                Assert.False(RecordFileHelper.AutoPopUpRecord());
                RecordFileHelper.AutoPopUpRecord(true);
                Assert.True(RecordFileHelper.AutoPopUpRecord());

                RecordFileHelper.DeleteAllRecord();
                // DeleteAllRecord keeps only the AutoPopRecord file in the app directory.
                Assert.Equal(new[] { "AutoPopRecord" }, Array.ConvertAll(Directory.GetFiles(RecordFileHelper.AppIdPath), Path.GetFileName));
                // After deletion, reads give defaults rather than throwing: forced is false and
                // the updated-module map is empty.
                Assert.False(RecordFileHelper.ReadDisplayParameters().forced);
                Assert.Empty(RecordFileHelper.ReadModuleUpdated());
            }
            finally
            {
                Directory.Delete(RecordFileHelper.AppIdPath, true);
            }
        }

        [Fact]
        public void MultiUpgradeResultParsesEachModule()
        {
            var result = new MultiUpgradeResult();
            // The result object is keyed by module id, and each value becomes a ModuleUpgradeInfo.
            result.setJsonStr("{\"errcode\":\"0\",\"errmsg\":\"ok\",\"result\":{\"a\":{\"module_id\":\"a\",\"file_md5\":\"11\"},\"b\":{\"module_id\":\"b\",\"module_version_name\":\"9.1\"}}}");
            Assert.Equal("0", result.Errcode);
            Assert.Equal("ok", result.Errmsg);
            Assert.Equal("11", result.Result["a"].file_md5);
            Assert.Equal("9.1", result.Result["b"].module_version_name);
            // A reply with errcode "1" and a module object with no fields must make setJsonStr
            // throw ArgumentException.
            Assert.Throws<ArgumentException>(() => result.setJsonStr("{\"errcode\":\"1\",\"errmsg\":\"\",\"result\":{\"a\":{}}}"));
        }

        [Fact]
        public void ToStringHelpersWriteTheirFixedKeys()
        {
            var report = new ReportParams { result = "1" };
            report.SetParams(new CheckUpgradeFile { pid = "7", version = "2.1", email = "e@x", wsid = "w" });
            JObject r = JObject.Parse(report.toString());
            // The report always writes 25 keys; email, although it was set on the source object,
            // is not among them.
            Assert.Equal(25, r.Count);
            Assert.Equal(new[] { "7", "2.1", "w", "1" }, new[] { (string)r["pid"], (string)r["version"], (string)r["wsid"], (string)r["result"] });
            Assert.Null(r["email"]);
            // Keys with no value, such as brand, are still written as JSON null rather than left
            // out.
            Assert.Equal(JTokenType.Null, r["brand"].Type);

            // Only pid, version and path are written; LocadPath is left out.
            Assert.Equal("{\"pid\":\"p\",\"version\":\"v\",\"path\":\"/a\"}", new DownloadParams { Pid = "p", Version = "v", Path = "/a", LocadPath = "/b" }.toString());
            JObject f = JObject.Parse(new UpgradeFileParamOld { module_id = "m" }.toString());
            // Unset fields get defaults: file_ext "exe", release_date "2000.01.01" and an empty
            // file_md5.
            Assert.Equal(new[] { "m", "exe", "2000.01.01", "" }, new[] { (string)f["module_id"], (string)f["file_ext"], (string)f["release_date"], (string)f["file_md5"] });

            var start = new startUpdateParams { CurrentVersion = "1", NewVersion = "2", ProductName = "P" };
            // Unset paths and language are still written, as empty quotes, in a fixed order of
            // switches.
            Assert.Equal("/CURVER=\"1\" /NEWVER=\"2\" /CFGPATH=\"\" /INSTALLPATH=\"\" /LANG=\"\" /PRODUCTNAME=\"P\"", start.toString());
            start.Skin = "dark";
            // SKIN is appended only once Skin has a value.
            Assert.EndsWith(" /SKIN=\"dark\"", start.toString());
        }

        [Fact]
        public void FileMd5IsTheHexDigestOfTheContent()
        {
            string file = Path.GetTempFileName();
            try
            {
                File.WriteAllText(file, "The quick brown fox jumps over the lazy dog");
                // The expected value is the MD5 of that pangram, written as lowercase hex.
                Assert.Equal("9e107d9d372bb6826bd81d3542a419d6", HashHelper.ComputeFileMD5(file));
                Assert.Equal("d41d8cd98f00b204e9800998ecf8427e", HashHelper.ComputeMD5("", Encoding.UTF8));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void FileSizeStepsThroughTheUnits()
        {
            // Sizes use steps of 1024 and drop ".0" on whole numbers: 1536 * 1024 gives 1.5MB, and
            // 5L << 29 is 2.5 * 2^30, which gives 2.5GB.
            Assert.Equal(new[] { "0B", "512B", "2KB", "1.5MB", "150MB", "2.5GB", "120GB", "3TB" }, new[] {
                UnitConvert.GetFileSizeStr(0), UnitConvert.GetFileSizeStr(512), UnitConvert.GetFileSizeStr(2048),
                UnitConvert.GetFileSizeStr(1536L * 1024), UnitConvert.GetFileSizeStr(150L << 20), UnitConvert.GetFileSizeStr(5L << 29),
                UnitConvert.GetFileSizeStr(120L << 30), UnitConvert.GetFileSizeStr(3L << 40) });
        }

        [Fact]
        public void OnlineTimeRunsFromTheServerTimeAndDiskSpaceIsKnown()
        {
            // The clock must not be running before Start, so this test expects to be the first to
            // start it.
            Assert.False(OnlineDateTime.IsRunning);
            DateTime server = new DateTime(2020, 5, 1, 12, 0, 0);
            OnlineDateTime.Start(server);
            System.Threading.Thread.Sleep(50);
            // After a 50 ms sleep, Now has moved at least 50 ms past the server time and stays
            // within 5 seconds of it.
            Assert.InRange(OnlineDateTime.Now, server.AddMilliseconds(50), server.AddSeconds(5));
            Assert.Equal(server.Date, OnlineDateTime.Today);
            Assert.True(OSHelper.GetDiskFreeSpace(Path.GetTempPath()) > 0);
        }

        [Fact]
        public void TextsFallBackToTheirEnglishDefaults()
        {
            Assert.Equal("Cancel", Languages.INF_Cancel);
            // UpdateForm_Notify is a format string whose {0} takes the app name.
            Assert.Equal("A new version is available for App", string.Format(Languages.UpdateForm_Notify, "App"));
        }
    }
}
