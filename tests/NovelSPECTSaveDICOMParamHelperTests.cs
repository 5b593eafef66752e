/*
 * Tests drive the shared save helper through each acquisition type and check the DICOM files it
 * writes by searching text dumps for tags printed as "(gggg,eeee) VR [value]". Fixtures from
 * TestAcquisition, imported statically, build the inputs: Info(n) gives DICOM info whose image
 * folder holds n frames, Save runs a call and returns its result with the files it left behind,
 * and Dump and Rows read a written file back. Error-path tests expect false and no files. One test
 * swaps Console.Error and the NOVEL_PLATFORM_CONFIG environment variable and restores both before
 * it ends, so later tests see the normal configuration.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NMScanDataTypeDef;
using NovelSaveDcmFileAPI;
using Xunit;
using static NovelSPECTAcqDefine.Tests.TestAcquisition;

namespace NovelSPECTAcqDefine.Tests
{
    /// <summary>
    /// Tests come in two groups: one per acquisition job, then the rules and error paths those jobs
    /// rest on.
    /// </summary>
    public class NovelSPECTSaveDICOMParamHelperTests
    {
        /// <summary>
        /// The helper is a singleton, so every test uses the same instance; any state it kept
        /// between calls would carry from one test to the next.
        /// </summary>
        private static readonly NovelSPECTSaveDICOMParamHelper Helper = NovelSPECTSaveDICOMParamHelper.Instance;

        // ---- one test a job ----

        [Fact]
        public void WholeBodyIsSavedWithDirectionTechniqueAndLength()
        {
            NovelWholeBodyScanParam param = new NovelWholeBodyScanParam();
            param.locationScanParam.ePatientOrienType = NovelScanLocationParam.NovelPatientOrientationType.NovelPatientOrientationFeetFirst;
            param.locationScanParam.bBodyContour = true;
            param.wbStopCriteria.nTableScanSpeedWB = 15;
            param.wbStopCriteria.dStartScanWB = 10;
            param.wbStopCriteria.dStopScanWB = 190.5;
            // The expected values are ten times the inputs: speed 15 becomes 150, and the scan
            // length 190.5 − 10 = 180.5 becomes 1805.
            string dump = SaveAndDump(param, Info());
            Assert.Contains("(0008,0008) CS [ORIGINAL\\PRIMARY\\WHOLE BODY\\EMISSION]", dump);
            Assert.Contains("(0054,0501) CS [FEET_TO_HEAD]", dump);
            Assert.Contains("(0018,1301) CS [1PS\\PCN]", dump);
            Assert.Contains("(0018,1300) DS [150]", dump);
            Assert.Contains("(0018,1302) IS [1805]", dump);
        }

        [Fact]
        public void StaticIsSavedWithHeaderFramesStopSettingsAndRegistration()
        {
            // The stop criteria drive the private tags in group 0029: time stop on gives "1",
            // 90000 ms becomes both the frame duration and a day:hour:minute:second span of 1 min
            // 30 s, and 500 kilocounts is copied as is.
            NovelStaticScanParam param = new NovelStaticScanParam();
            param.staticStopCriteria.bStopOnTime = true;
            param.staticStopCriteria.nTotalTime = 90000;
            param.staticStopCriteria.nTotalKCounts = 500;
            param.locationScanParam.nTableTraverse = 125;
            NovelDICOMInfo info = Info();
            // A comma-separated 4×4 matrix in row order is expected back as sixteen
            // backslash-separated decimal strings in (0029,1030).
            info.strNM2CTRegistrationMatrix = "1,0,0,5,0,1,0,6,0,0,1,7,0,0,0,1";
            (bool result, List<string> files) = Save(() => Helper.SetSaveDICOMParam(param, info));
            Assert.True(result);
            string file = Assert.Single(files);
            string dump = Dump(file);
            Assert.Contains("(0008,0060) CS [NM]", dump);
            Assert.Contains("(0008,0008) CS [ORIGINAL\\PRIMARY\\STATIC\\EMISSION]", dump);
            Assert.Contains("(0010,0010) PN [zhang san]", dump);
            Assert.Contains("(0010,0020) LO [P0042]", dump);
            Assert.Contains("(0010,0030) DA [19800229]", dump);
            Assert.Contains("(0020,000d) UI [1.2.826.0.1.3680043.2.1143.1]", dump);
            Assert.Contains("(0008,0050) SH [ACC9]", dump);
            Assert.Contains("(0018,1030) LO [Bone]", dump);
            Assert.Contains("(0008,0022) DA [20261201]", dump);
            // The table traverse of 125 is expected as 12.5, one tenth of the input.
            Assert.Contains("(0018,0070) IS [250000]", dump);
            Assert.Contains("(0018,1242) IS [90000]", dump);
            Assert.Contains("(0018,1131) DS [12.5]", dump);
            Assert.Contains("(0028,0008) IS [2]", dump);
            Assert.Contains("(0028,0010) US 64", dump);
            Assert.Contains("(0028,0011) US 64", dump);
            Assert.Contains("(0029,1020) LO [1]", dump);
            Assert.Contains("(0029,1021) LO [0:00:01:30.0000000]", dump);
            Assert.Contains("(0029,1023) LO [500]", dump);
            Assert.Contains("(0029,1030) DS [1\\0\\0\\5\\0\\1\\0\\6\\0\\0\\1\\7\\0\\0\\0\\1]", dump);
            // Rows comes from the shared fixture, and one row is expected for the single saved
            // file.
            Assert.Equal(1, Rows(file));
        }

        [Fact]
        public void DynamicIsSaved()
        {
            // Info(3) puts three frames in the folder, so NumberOfFrames is expected to be 3.
            string dump = SaveAndDump(new NovelDynamicScanParam(), Info(3));
            Assert.Contains("(0008,0008) CS [ORIGINAL\\PRIMARY\\DYNAMIC\\EMISSION]", dump);
            Assert.Contains("(0028,0008) IS [3]", dump);
        }

        [Fact]
        public void GatedIsSavedWithIntervalsAndTimeSlotTime()
        {
            NovelDICOMInfo info = Info();
            // Each heartbeat entry is "accepted_total": "95_100" gives 95 intervals acquired and
            // 100 − 95 = 5 rejected.
            info.HeartbeatInfoList = new List<string> { "95_100" };
            info.iAvgBpm = 70;
            string dump = SaveAndDump(new NovelGatedScanParam(), info);
            Assert.Contains("(0008,0008) CS [ORIGINAL\\PRIMARY\\GATED\\EMISSION]", dump);
            Assert.Contains("(0054,0071) US 16", dump);
            Assert.Contains("(0018,1083) IS [95]", dump);
            Assert.Contains("(0018,1084) IS [5]", dump);
            // The R-R window comes from the average rate: 70 × 0.8 = 56 and 70 × 1.2 = 84.
            Assert.Contains("(0018,1081) IS [56]", dump);
            Assert.Contains("(0018,1082) IS [84]", dump);
            // 60000 ms / 70 bpm ≈ 857 ms per beat, and split over 16 time slots that is about
            // 53.6, which is expected as the whole number 53.
            Assert.Contains("(0054,0073) DS [53]", dump);
        }

        [Fact]
        public void TomographicIsSavedWithoutGating()
        {
            string dump = SaveAndDump(new NovelTomoScanParam(), Info());
            Assert.Contains("(0008,0008) CS [ORIGINAL\\PRIMARY\\TOMO\\EMISSION]", dump);
            // Plain tomography must carry no gating sequence at all, so the test checks that the
            // tag is absent rather than that it is empty.
            Assert.DoesNotContain("(0054,0062)", dump);
        }

        [Fact]
        public void GatedTomographicIsSavedWithGating()
        {
            NovelDICOMInfo info = Info();
            // "40_42" gives 42 − 40 = 2 rejected beats, which is asserted inside the gating
            // sequence the tomographic gated save adds.
            info.HeartbeatInfoList = new List<string> { "40_42" };
            info.iAvgBpm = 60;
            string dump = SaveAndDump(new NovelGatedTomoScanParam(), info);
            Assert.Contains("(0008,0008) CS [ORIGINAL\\PRIMARY\\GATED TOMO\\EMISSION]", dump);
            Assert.Contains("(0054,0062) SQ", dump);
            Assert.Contains("(0018,1084) IS [2]", dump);
        }

        [Fact]
        public void MPHCalibrationIsSavedAsStatic()
        {
            NovelMPHCalibrationScanParam param = new NovelMPHCalibrationScanParam();
            // Calibration scans are stored with the static image type, and the series name is
            // still carried over as the series description.
            param.genenralScanParam.strSeriesName = "MPH calibration";
            string dump = SaveAndDump(param, Info());
            Assert.Contains("(0008,0008) CS [ORIGINAL\\PRIMARY\\STATIC\\EMISSION]", dump);
            Assert.Contains("(0008,103e) LO [MPH calibration]", dump);
        }

        [Fact]
        public void TomographicSetIsSavedAsOneFileAFrameInOneSeries()
        {
            (bool result, List<string> files) = Save(() => Helper.SetSaveMultiDICOMParam(new NovelTomoScanParam(), Info(3)));
            Assert.True(result);
            // The multi-file path writes one file per frame: three frames give three files, each
            // holding one frame.
            Assert.Equal(3, files.Count);
            List<string> dumps = files.Select(Dump).ToList();
            Assert.All(dumps, d => Assert.Contains("(0028,0008) IS [1]", d));
            // Instance numbers run 1, 2, 3 in file order, and every file shares a single series
            // instance UID.
            Assert.Equal(new[] { "[1]", "[2]", "[3]" }, dumps.Select(d => Value(d, "(0020,0013) IS ")));
            Assert.Single(dumps.Select(d => Value(d, "(0020,000e) UI ")).Distinct());
            Assert.All(files, f => Assert.Equal(1, Rows(f)));
        }

        [Fact]
        public void TomoAcquisitionInfoTakesTheCalibratedRegistrationMatrix()
        {
            NovelDICOMInfo info = Info();
            AcqParamInfo acq = new AcqParamInfo();
            // AcqParamInfo is passed by ref and reused. The first call fills the calibrated matrix
            // for the collimator named in Info().
            Helper.ConfigAcqParamInfo_Tomo(ref acq, new NovelTomoScanParam(), info);
            Assert.Equal(new[] { "0.99997", "0.0051", "-0.0022", "-1.48", "-0.0051", "0.99998", "0.0011", "2.27",
                "0.0022", "-0.0011", "0.99999", "-812.9", "0", "0", "0", "1" }, acq.NovelAcqInfo.RegistrationMatrix);

            // With an unknown collimator name the second call on the same object must leave the
            // matrix null, so the method clears the value from the first call rather than keeping
            // it.
            info.CurrentScanParam.DetImageParam.StrCollName = "UNCALIBRATED";
            Helper.ConfigAcqParamInfo_Tomo(ref acq, new NovelTomoScanParam(), info);
            Assert.Null(acq.NovelAcqInfo.RegistrationMatrix);
        }

        [Fact]
        public void ULongToBytesGivesEightLittleEndianBytes()
        {
            List<byte> bytes = new List<byte> { 0xAA };
            // The value is appended after the existing byte, lowest byte first: 0x0102030405060708
            // adds 08 07 06 05 04 03 02 01.
            Helper.ULongToBytes(bytes, 0x0102030405060708);
            Assert.Equal(new byte[] { 0xAA, 8, 7, 6, 5, 4, 3, 2, 1 }, bytes);
        }

        // ---- the rules and error paths the jobs rest on ----

        [Fact]
        public void MissingInputOrUnsupportedTypeGivesFalseAndNoFile()
        {
            // Each case below breaks one input: no registration record, no image path, a null
            // parameter, a scan type the helper does not handle, or a static scan sent to the
            // multi-file path. Each must return false and write nothing.
            NovelDICOMInfo noRegist = Info();
            noRegist.CurrentRegist = null;
            NovelDICOMInfo noImages = Info();
            noImages.strAcqImagePath = null;
            foreach (Func<bool> save in new Func<bool>[]
            {
                () => Helper.SetSaveDICOMParam(new NovelStaticScanParam(), noRegist),
                () => Helper.SetSaveDICOMParam(new NovelStaticScanParam(), noImages),
                () => Helper.SetSaveDICOMParam<NovelStaticScanParam>(null, Info()),
                () => Helper.SetSaveDICOMParam(new NovelGeneralScanParam(), Info()),
                () => Helper.SetSaveMultiDICOMParam(new NovelStaticScanParam(), Info()),
                () => Helper.SetSaveMultiDICOMParam(new NovelTomoScanParam(), noRegist),
            })
            {
                (bool result, List<string> files) = Save(save);
                Assert.False(result);
                Assert.Empty(files);
            }
        }

        [Fact]
        public void EmptyImageFolderGivesFalseAndNoFile()
        {
            // Info(0) gives an image folder with no frames, which counts as failure rather than an
            // empty file.
            NovelDICOMInfo info = Info(0);
            (bool result, List<string> files) = Save(() => Helper.SetSaveDICOMParam(new NovelStaticScanParam(), info));
            Assert.False(result);
            Assert.Empty(files);
        }

        [Fact]
        public void FailedSavesGiveFalseAndLogTheInterfaceMessage()
        {
            // Console.Error is captured because the helper reports failures there; it is put back
            // in the finally block even when an assertion fails.
            TextWriter stderr = Console.Error;
            StringWriter log = new StringWriter();
            Console.SetError(log);
            try
            {
                // A configuration with an empty output folder must fail both the single-file and
                // multi-file saves.
                Environment.SetEnvironmentVariable("NOVEL_PLATFORM_CONFIG", WriteConfig("no-output.xml", "", Database));
                Assert.False(Helper.SetSaveDICOMParam(new NovelStaticScanParam(), Info()));
                Assert.False(Helper.SetSaveMultiDICOMParam(new NovelTomoScanParam(), Info()));
                // Pointing the database at a folder makes SQLite fail to open it (error 14, cannot
                // open), and that message must reach the log.
                Environment.SetEnvironmentVariable("NOVEL_PLATFORM_CONFIG", WriteConfig("folder-as-database.xml", OutputFolder, Root));
                Assert.False(Helper.SetSaveDICOMParam(new NovelStaticScanParam(), Info()));
                // With the normal configuration restored, a null medication list on its own must
                // still fail both save paths.
                Environment.SetEnvironmentVariable("NOVEL_PLATFORM_CONFIG", ConfigFile);
                NovelStaticScanParam noDrugs = new NovelStaticScanParam();
                noDrugs.genenralScanParam.medicinalParamList = null;
                Assert.False(Helper.SetSaveDICOMParam(noDrugs, Info()));
                NovelTomoScanParam tomoNoDrugs = new NovelTomoScanParam();
                tomoNoDrugs.genenralScanParam.medicinalParamList = null;
                Assert.False(Helper.SetSaveMultiDICOMParam(tomoNoDrugs, Info(1)));
            }
            finally
            {
                Console.SetError(stderr);
                Environment.SetEnvironmentVariable("NOVEL_PLATFORM_CONFIG", ConfigFile);
            }
            // The empty message after the tomographic type shows that the log line is written even
            // when the interface returns no text; carriage returns are removed so the check also
            // holds on Windows line endings.
            Assert.Contains("AcqType: NovelSPECTAcqDefine.NovelTomoScanParam, InterfaceResMsg: \n", log.ToString().Replace("\r", ""));
            Assert.Contains("AcqType: NovelSPECTAcqDefine.NovelStaticScanParam, InterfaceResMsg: SQLite Error 14", log.ToString());
        }

        /// <summary>
        /// Orientation and position combine into the DICOM code, for example head first with supine
        /// gives HFS. Anterior first has no code, so the tag is left out and Value returns null.
        /// </summary>
        [Theory]
        [InlineData(NovelScanLocationParam.NovelPatientOrientationType.NovelPatientOrientationHeadFirst, NovelScanLocationParam.NovelPatientPositionType.NovelPatientPositionSupine, "[HFS]")]
        [InlineData(NovelScanLocationParam.NovelPatientOrientationType.NovelPatientOrientationFeetFirst, NovelScanLocationParam.NovelPatientPositionType.NovelPatientPositionDecubitusLeft, "[FFDL]")]
        [InlineData(NovelScanLocationParam.NovelPatientOrientationType.NovelPatientOrientationLeftFirst, NovelScanLocationParam.NovelPatientPositionType.NovelPatientPositionProne, "[LFP]")]
        [InlineData(NovelScanLocationParam.NovelPatientOrientationType.NovelPatientOrientationPosteriorFirst, NovelScanLocationParam.NovelPatientPositionType.NovelPatientPositionDecubitusRight, "[PFDR]")]
        [InlineData(NovelScanLocationParam.NovelPatientOrientationType.NovelPatientOrientationAnteriorFirst, NovelScanLocationParam.NovelPatientPositionType.NovelPatientPositionSupine, null)]
        public void PatientPositionCodes(NovelScanLocationParam.NovelPatientOrientationType orientation, NovelScanLocationParam.NovelPatientPositionType position, string expected)
        {
            NovelDynamicScanParam param = new NovelDynamicScanParam();
            param.locationScanParam.ePatientOrienType = orientation;
            param.locationScanParam.ePatientPosType = position;
            Assert.Equal(expected, Value(SaveAndDump(param, Info(1)), "(0018,5100) CS "));
        }

        /// <summary>
        /// Age is padded to three digits, and no age gives "000D". Height in centimetres is written
        /// in metres (170 gives 1.7), an empty height or weight gives 0, and an unparseable height
        /// leaves the tag out.
        /// </summary>
        [Theory]
        [InlineData("5Y", "170", "", "[005Y]", "[1.7]", "[0]")]
        [InlineData("45Y", "", "62.5", "[045Y]", "[0]", "[62.5]")]
        [InlineData(null, "tall", "70", "[000D]", null, "[70]")]
        public void AgeIsPaddedAndSizeAndWeightConverted(string age, string size, string weight, string expectedAge, string expectedSize, string expectedWeight)
        {
            NovelDICOMInfo info = Info(1);
            info.CurrentRegist.CheckInfo.PatientAge = age;
            info.CurrentRegist.CheckInfo.PatientSize = size;
            info.CurrentRegist.CheckInfo.PatientWeight = weight;
            string dump = SaveAndDump(new NovelStaticScanParam(), info);
            Assert.Equal(expectedAge, Value(dump, "(0010,1010) AS "));
            Assert.Equal(expectedSize, Value(dump, "(0010,1020) DS "));
            Assert.Equal(expectedWeight, Value(dump, "(0010,1030) DS "));
        }

        [Fact]
        public void DoctorAndOperatorNamesAreRomanisedAndSplit()
        {
            NovelDICOMInfo info = Info(1);
            info.CurrentRegist.CheckInfo.DiagnosticianName = "李四";
            // Requesting doctors are split on commas, the empty entry between the two commas is
            // dropped, and the rest are joined with the DICOM backslash separator.
            info.CurrentRegist.CheckInfo.ApplyDoctorName = "王五,,Smith^John";
            NovelTomoScanParam param = new NovelTomoScanParam();
            param.genenralScanParam.strOperatorName = "赵六";
            string dump = SaveAndDump(param, info);
            Assert.Contains("(0008,0090) PN [li si]", dump);
            // These checks use Assert.Contains because Values stops at the first space, which
            // would cut a romanised name in two.
            Assert.Contains("(0008,1060) PN [wang wu\\Smith^John]", dump);
            Assert.Contains("(0008,1070) PN [zhao liu]", dump);
        }

        [Fact]
        public void CurvesAreEncodedInTheirOwnGroups()
        {
            NovelDICOMInfo info = Info(1);
            // Detector 1 goes in curve group 5000 and detector 2 in 5002. The point count is 3,
            // the minimum pair is index 0 with value 5, and the maximum pair is 3 (the point
            // count) with value 9.
            info.Detector1EnergyCurveList = new List<List<ulong>> { new List<ulong> { 5, 9, 7 } };
            info.Detector2EnergyCurveList = new List<List<ulong>> { new List<ulong> { 300 } };
            string dump = SaveAndDump(new NovelStaticScanParam(), info);
            Assert.Contains("(5000,0010) US 3", dump);
            Assert.Contains("(5000,0104) US 0\\5", dump);
            Assert.Contains("(5000,0105) US 3\\9", dump);
            Assert.Contains("(5000,2500) LO [DET1_EnergySpectrum]", dump);
            // Curve data is (index, value) pairs of 8-byte little-endian numbers: 0,5 then 1,9
            // then 2,7.
            Assert.Contains("(5000,3000) OB 00\\00\\00\\00\\00\\00\\00\\00\\05\\00\\00\\00\\00\\00\\00\\00\\01\\00\\00\\00\\00\\00\\00\\00\\09\\00"
                + "\\00\\00\\00\\00\\00\\00\\02\\00\\00\\00\\00\\00\\00\\00\\07\\00\\00\\00\\00\\00\\00\\00 ", dump);
            Assert.Contains("(5002,0104) US 0\\300", dump);
            Assert.Contains("(5002,2500) LO [DET2_EnergySpectrum]", dump);
        }

        [Fact]
        public void MalformedHeartbeatEntriesAreSkipped()
        {
            NovelDICOMInfo info = Info(1);
            // "97" and "1_2_3" do not split into exactly two parts and are skipped. "x_10" is kept
            // and written as x acquired and 10 rejected, so its text is not checked as a number.
            info.HeartbeatInfoList = new List<string> { "95_100", "97", "1_2_3", "x_10" };
            string dump = SaveAndDump(new NovelGatedScanParam(), info);
            Assert.Equal(new[] { "[95]", "[x]" }, Values(dump, "(0018,1083) IS "));
            Assert.Equal(new[] { "[5]", "[10]" }, Values(dump, "(0018,1084) IS "));
        }

        [Fact]
        public void TableHeightIsCorrectedFromTheFirstFramePosition()
        {
            NovelDICOMInfo info = Info(1);
            // The save writes a corrected table height back into the info it was given, so the
            // test reads the result from info afterwards.
            Helper.SetSaveDICOMParam(new NovelStaticScanParam(), info);
            Assert.Equal(145, info.CurrentScanParam.ScanLocationParam.NTableHeight);

            info = Info(1);
            // A first-frame table height of −1 changes the expected result from 145 to 7, which
            // shows that the frame position feeds the correction.
            info.FramePosList[0].StAcqPos.FTableHeight = -1;
            Helper.SetSaveDICOMParam(new NovelStaticScanParam(), info);
            Assert.Equal(7, info.CurrentScanParam.ScanLocationParam.NTableHeight);
        }

        /// <summary>
        /// Returns null when no line has the prefix, and throws if more than one does, since it
        /// uses SingleOrDefault.
        /// </summary>
        private static string Value(string dump, string prefix)
        {
            return Values(dump, prefix).SingleOrDefault();
        }

        private static string[] Values(string dump, string prefix)
        {
            // Each line is trimmed, matched on its tag-and-VR prefix, and cut at the first space
            // after it, so bracketed values keep their brackets and a value that contains a space
            // is truncated.
            return dump.Split('\n').Select(l => l.Trim()).Where(l => l.StartsWith(prefix))
                .Select(l => l.Substring(prefix.Length).Split(' ')[0]).ToArray();
        }
    }
}
