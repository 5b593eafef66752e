/*
 * Sets up and inspects a test acquisition for the DICOM save helper. It writes an XML settings
 * file into a fresh temporary folder and publishes its path through an environment variable. It
 * builds a NovelDICOMInfo with fixed patient, study and gated-scan values pointing at generated
 * raw frames. A save is run between two listings of the output folder so only new files are
 * reported; each new file can be checked with dcmdump and its database rows counted. Test
 * parallelization is off because every test shares this folder and database, and parallel saves
 * would mix files into each other's folder diff.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.Data.Sqlite;
using NMScanDataTypeDef;
using NovelDBDefine.DTO.Scan;
using NovelSPECTAcqDefine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NovelSPECTAcqDefine.Tests
{
    /// <summary>
    /// Points the platform settings at a temporary folder (centre height 60, an SQLite database and
    /// an output folder there), builds acquisitions and reads back what the helper wrote.
    /// </summary>
    internal static class TestAcquisition
    {
        /// <summary>
        /// A new uniquely named temporary folder, prefixed "novelspect-", holds every file this
        /// class creates.
        /// </summary>
        public static readonly string Root = Directory.CreateTempSubdirectory("novelspect-").FullName;
        public static readonly string OutputFolder = Path.Combine(Root, "DICOM");
        public static readonly string Database = Path.Combine(Root, "ACQDB.db");
        /// <summary>
        /// Must stay below the three fields above, because static initializers run top to bottom
        /// and WriteConfig reads Root and the two paths.
        /// </summary>
        public static readonly string ConfigFile = WriteConfig("settings.xml", OutputFolder, Database);

        static TestAcquisition()
        {
            // The static constructor runs after the field initializers and before any member is
            // first used, so the settings file already exists when the variable names it.
            Environment.SetEnvironmentVariable("NOVEL_PLATFORM_CONFIG", ConfigFile);
        }

        public static string WriteConfig(string name, string outputFolder, string database)
        {
            string file = Path.Combine(Root, name);
            // Centre height 60; the connection string has the same "Data Source=" form that Rows
            // opens.
            File.WriteAllText(file, "<SystemConfig><ScanConfig><CenterHeight>60</CenterHeight></ScanConfig>" +
                "<ACQDB ConnectString=\"Data Source=" + database + "\"/><DICOMOutPutPath>" + outputFolder +
                "</DICOMOutPutPath></SystemConfig>");
            return file;
        }

        /// <summary>A folder of 64x64 frames of 16-bit counts, one file a frame.</summary>
        public static string Frames(int count)
        {
            // Each call gets its own folder named by a 32-hex-digit GUID, so frame sets from
            // different calls never mix.
            string folder = Directory.CreateDirectory(Path.Combine(Root, Guid.NewGuid().ToString("N"))).FullName;
            for (int i = 0; i < count; i++)
            {
                // Names run frame_000, frame_001 and so on. Each frame is 8192 bytes, that is 64 x
                // 64 two-byte values. Frame i shifts every byte by i and wraps at 256, so byte 255
                // of frame 1 becomes 0 and the frames differ.
                File.WriteAllBytes(Path.Combine(folder, string.Format("frame_{0:D3}.raw", i)),
                    Enumerable.Range(0, 64 * 64 * 2).Select(b => (byte)(b + i)).ToArray());
            }
            return folder;
        }

        public static NovelDICOMInfo Info(int frames = 2)
        {
            NovelDICOMInfo info = new NovelDICOMInfo();
            NmScanStopCriteria.Types.AdvancedGatedScanParam gate = new NmScanStopCriteria.Types.AdvancedGatedScanParam
            {
                NFrameType = 0,
                NImagesPerCycle = 16
            };
            gate.VecBpmWin.Add(new NmScanStopCriteria.Types.AdvancedGatedScanParam.Types.AverageBeatWindow { NAcceptedWindow = 20 });
            info.CurrentScanParam = new NmScanEntireProtoParam
            {
                ScanLocationParam = new NmScanLocationParam { NTableHeight = 7, NDetectorMode = 1 },
                StropCriteria = new NmScanStopCriteria { GateScanParam = gate },
                EwParam = new NmEnergyWindowParam(),
                DetImageParam = new NmDetImageParam { StrCollName = "LEHR" }
            };
            info.CurrentRegist = new RegisterDTO();
            // A non-ASCII name exercises character encoding, and the leap-day birthday exercises
            // date handling.
            info.CurrentRegist.Patient.PatientName = "张三";
            info.CurrentRegist.Patient.PatientID = "P0042";
            info.CurrentRegist.Patient.Birthday = new DateTime(1980, 2, 29);
            info.CurrentRegist.Patient.Sex = "F";
            info.CurrentRegist.CheckInfo.StudyUID = "1.2.826.0.1.3680043.2.1143.1";
            info.CurrentRegist.CheckInfo.StudyID = "ST7";
            info.CurrentRegist.CheckInfo.AccessionNumber = "ACC9";
            info.CurrentRegist.CheckInfo.ProtocolName = "Bone";
            // Frames are written now, before any save reads the path.
            info.strAcqImagePath = Frames(frames);
            info.strAcquisitionDate = "20261201";
            info.strAcquisitionTime = "101500";
            info.ulAcquisitionNumber = 3;
            info.ulAcqTotalTime = 90000;
            info.dTotalGammaCount = 250000;
            info.fMaxCountingRate = 1200;
            info.FramePosList = new List<AcqInfoNotify> { new AcqInfoNotify { StAcqPos = new NmAcqPosition { FTableHeight = 45.5f, FGantryPos = 90 } } };
            return info;
        }

        public static List<string> OutputFiles()
        {
            // The helper may not have created the folder yet, so a missing folder counts as empty
            // rather than throwing.
            return Directory.Exists(OutputFolder) ? Directory.GetFiles(OutputFolder).ToList() : new List<string>();
        }

        /// <summary>Runs one save and returns its result and the files it added to the output folder.</summary>
        public static (bool result, List<string> files) Save(Func<bool> save)
        {
            List<string> before = OutputFiles();
            bool result = save();
            // Except is a set difference: a file that already existed and was overwritten is not
            // reported. Ordinal sorting keeps the order the same on every run.
            return (result, OutputFiles().Except(before).OrderBy(f => f, StringComparer.Ordinal).ToList());
        }

        /// <summary>Saves with SetSaveDICOMParam and returns dcmdump's reading of the one file written.</summary>
        public static string SaveAndDump<T>(T param, NovelDICOMInfo info)
        {
            (bool result, List<string> files) = Save(() => NovelSPECTSaveDICOMParamHelper.Instance.SetSaveDICOMParam(param, info));
            Assert.True(result);
            // Assert.Single fails unless the save added exactly one file.
            return Dump(Assert.Single(files));
        }

        public static string Dump(string file)
        {
            // The path is quoted so spaces in the temporary folder survive argument parsing.
            using (Process dcmdump = Process.Start(new ProcessStartInfo("dcmdump", "+L \"" + file + "\"") { RedirectStandardOutput = true, RedirectStandardError = true }))
            {
                string output = dcmdump.StandardOutput.ReadToEnd();
                string errors = dcmdump.StandardError.ReadToEnd();
                dcmdump.WaitForExit();
                // Fails on a nonzero exit code or any error output, showing that error text as the
                // message.
                Assert.True(0 == dcmdump.ExitCode && "" == errors, errors);
                return output;
            }
        }

        public static long Rows(string file)
        {
            using (SqliteConnection connection = new SqliteConnection("Data Source=" + Database))
            {
                connection.Open();
                SqliteCommand command = connection.CreateCommand();
                // Passing the path as a parameter avoids quoting problems with characters in it.
                command.CommandText = "SELECT COUNT(*) FROM AcqDicomFile WHERE FilePath = $file";
                command.Parameters.AddWithValue("$file", file);
                // SQLite returns COUNT(*) as a 64-bit integer, hence the cast to long.
                return (long)command.ExecuteScalar();
            }
        }
    }
}
