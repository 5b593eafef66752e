// Stand-in for the platform's NM DICOM writer (NovelSaveDcmFactory.NM): keeps the header blocks
// and frames of one acquisition, writes them as NM Image Storage files (DICOM Part 10, explicit VR
// little endian) and records each file in the acquisition database.
//
// The Novel NM module is one private block, group 0029, creator "NOVEL NM ACQ":
//   (0029,1001) SQ  angle items, each (0029,1002-100B): R, TableHeight, X1, X2, Y1, Y2, A1, A2,
//                   ZLowerTable, ZUpperTable
//   (0029,1010-1017) GantryDetectorMode, ContourTracing, FirstViewName, SecondViewName,
//                   EnergySession, Ratation, PanX, PanY
//   (0029,1020-1025) static stop: StopOnTime, ScanTime, StopOnCounts, StopCounts, ReachOnType,
//                   EnergySet
//   (0029,1030) DS  registration matrix (16 values, row by row)
//   (0029,1031) LO  energy range
//   (0029,1032) LO  curve colours, one value a curve in the order of the curve groups
//   (0029,1040) OB  the scan parameters, as their protobuf message
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using DicomFileAPI;
using Google.Protobuf;
using Microsoft.Data.Sqlite;
using NovelDicomHelper;
using NovelSaveDcmFileAPI;

namespace NovelSaveDcmFactory.NM
{
    public class NovelSaveDcmNM : INovelSaveDcmFile
    {
        private const string NMImageStorage = "1.2.840.10008.5.1.4.1.1.20";
        private const string ExplicitVRLittleEndian = "1.2.840.10008.1.2.1";
        private const string ImplementationClassUID = "2.25.114592321748076197157949137407494602859";
        private const string PrivateCreator = "NOVEL NM ACQ";

        private readonly NOVEL_IMAGE_TYPE imageType;
        private string dataAccessType;
        private string connectString;
        private PatientInfo patientInfo;
        private StudyInfo studyInfo;
        private SeriesInfo seriesInfo;
        private AcqParamInfo acqParamInfo;
        private AdminRecordInfo adminRecordInfo;
        private List<byte[]> frames;
        private ushort matrixSize;

        public NovelSaveDcmNM(NOVEL_IMAGE_TYPE imageType)
        {
            this.imageType = imageType;
        }

        public void SetDataAccessInfo(string strDataAccessType, string strConnectString)
        {
            dataAccessType = strDataAccessType;
            connectString = strConnectString;
        }

        public bool SetPatientInfo(PatientInfo patientInfo, ref string strError, bool bReserved)
        {
            return Keep(patientInfo, ref this.patientInfo, "patient", ref strError);
        }

        public bool SetStudyInfo(StudyInfo studyInfo, ref string strError, bool bReserved)
        {
            return Keep(studyInfo, ref this.studyInfo, "study", ref strError);
        }

        public bool SetSeriesInfo(SeriesInfo seriesInfo, ref string strError, bool bReserved)
        {
            return Keep(seriesInfo, ref this.seriesInfo, "series", ref strError);
        }

        public bool SetAcqParamInfo(AcqParamInfo acqParamInfo, ref string strError, bool bReserved)
        {
            return Keep(acqParamInfo, ref this.acqParamInfo, "acquisition", ref strError);
        }

        public bool SetAdminRecordInfo(AdminRecordInfo adminRecordInfo, ref string strError, bool bReserved)
        {
            return Keep(adminRecordInfo, ref this.adminRecordInfo, "administration record", ref strError);
        }

        /// <summary>
        /// Reads every file of the folder, by name, as one frame of little-endian unsigned 16-bit
        /// counts with a square matrix.
        /// </summary>
        public bool SetDcmData(string strImageFolder, ref string strError, bool bReserved)
        {
            if (!Directory.Exists(strImageFolder))
            {
                strError = "image folder does not exist: " + strImageFolder;
                return false;
            }
            List<byte[]> readFrames = new List<byte[]>();
            int side = 0;
            foreach (string file in Directory.GetFiles(strImageFolder).OrderBy(f => f, StringComparer.Ordinal))
            {
                byte[] frame = File.ReadAllBytes(file);
                side = (int)Math.Sqrt(frame.Length / 2);
                if (0 == frame.Length || side * side * 2 != frame.Length || ushort.MaxValue < side)
                {
                    strError = "not a square frame of 16-bit counts: " + file;
                    return false;
                }
                if (0 < readFrames.Count && readFrames[0].Length != frame.Length)
                {
                    strError = "frame differs in size from the first frame: " + file;
                    return false;
                }
                readFrames.Add(frame);
            }
            if (0 == readFrames.Count)
            {
                strError = "image folder holds no frames: " + strImageFolder;
                return false;
            }
            frames = readFrames;
            matrixSize = (ushort)side;
            return true;
        }

        /// <summary>Writes all frames into one multi-frame file and records it in the database.</summary>
        public bool SaveDcmFile(string strFileName, ref string strError)
        {
            if (null == frames)
            {
                strError = "no image data was set";
                return false;
            }
            return Save(strFileName, frames, 1, ref strError);
        }

        /// <summary>
        /// Writes the tomographic set as one file a source frame, named after the set, into the
        /// output folder, all in one series, and records each file in the database. This call has
        /// no error argument, so a failure is logged.
        /// </summary>
        public bool SetANDSaveDcmFile(AcqParamInfo acqParamInfo, string strSourceFolder, string strOutputFolder,
            ref List<string> listFiles, ref string strSetName, bool bReserved)
        {
            string strError = null;
            bool bSuccess = SetAcqParamInfo(acqParamInfo, ref strError, bReserved) && SetDcmData(strSourceFolder, ref strError, bReserved);
            if (bSuccess && string.IsNullOrEmpty(strOutputFolder))
            {
                strError = "no output folder";
                bSuccess = false;
            }
            if (bSuccess)
            {
                string setName = Guid.NewGuid().ToString("N");
                List<string> written = new List<string>();
                for (int i = 0; bSuccess && i < frames.Count; i++)
                {
                    string fileName = Path.Combine(strOutputFolder, string.Format("{0}_{1:D4}.dcm", setName, i + 1));
                    bSuccess = Save(fileName, new List<byte[]> { frames[i] }, i + 1, ref strError);
                    if (bSuccess)
                    {
                        written.Add(fileName);
                    }
                }
                listFiles = written;
                strSetName = setName;
            }
            if (!bSuccess)
            {
                NovelLogManagement.NovelLog.WriteLog(NovelLogManagement.Log4NetLevel.Error, "NovelSaveDcmNM",
                    "SetANDSaveDcmFile", "Save tomographic set failed: {0}", strError);
            }
            return bSuccess;
        }

        private bool Save(string fileName, List<byte[]> fileFrames, int instanceNumber, ref string strError)
        {
            try
            {
                string sopInstanceUID = UIDHelper.NewUID();
                DcmDataset meta = new DcmDataset();
                meta.Add(0x00020001, "OB", new byte[] { 0, 1 });
                meta.Text(0x00020002, "UI", NMImageStorage);
                meta.Text(0x00020003, "UI", sopInstanceUID);
                meta.Text(0x00020010, "UI", ExplicitVRLittleEndian);
                meta.Text(0x00020012, "UI", ImplementationClassUID);
                meta.Add(0x00020000, "UL", BitConverter.GetBytes((uint)meta.ToBytes().Length));
                using (FileStream stream = File.Create(fileName))
                {
                    stream.Write(new byte[128]);
                    stream.Write(Encoding.ASCII.GetBytes("DICM"));
                    stream.Write(meta.ToBytes());
                    stream.Write(BuildDataset(fileFrames, instanceNumber, sopInstanceUID).ToBytes());
                }
                Record(fileName, sopInstanceUID, fileFrames.Count);
                return true;
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                return false;
            }
        }

        private DcmDataset BuildDataset(List<byte[]> fileFrames, int instanceNumber, string sopInstanceUID)
        {
            DcmDataset ds = new DcmDataset();
            ds.Text(0x00080005, "CS", "ISO_IR 192");
            ds.Text(0x00080008, "CS", "ORIGINAL", "PRIMARY", imageType.ToString().Substring(6).Replace('_', ' '), "EMISSION");
            ds.Text(0x00080016, "UI", NMImageStorage);
            ds.Text(0x00080018, "UI", sopInstanceUID);
            ds.Text(0x00080060, "CS", "NM");
            ds.Text(0x00200013, "IS", instanceNumber.ToString());
            if (null != patientInfo)
            {
                ds.Text(0x00100010, "PN", patientInfo.PatientName);
                ds.Text(0x00100020, "LO", patientInfo.PatientID);
                ds.Text(0x00100030, "DA", patientInfo.PatientBirthDate);
                ds.Text(0x00100040, "CS", patientInfo.PatientSex);
                ds.Text(0x00100200, "CS", patientInfo.QualityControlSubject);
                ds.Text(0x00101001, "PN", patientInfo.OtherPatientNames);
                ds.Text(0x00102160, "SH", patientInfo.EthnicGroup);
                ds.Text(0x00104000, "LT", patientInfo.PatientComments);
                ds.Text(0x00120062, "CS", patientInfo.PatientIdentityRemoved);
            }
            if (null != studyInfo)
            {
                ds.Text(0x00080020, "DA", studyInfo.StudyDate);
                ds.Text(0x00080030, "TM", studyInfo.StudyTime);
                ds.Text(0x00080050, "SH", studyInfo.AccessionNumber);
                ds.Text(0x00080090, "PN", studyInfo.ReferringPhysiciansName);
                ds.Text(0x00081030, "LO", studyInfo.StudyDescription);
                ds.Text(0x00081060, "PN", studyInfo.NameOfPhysiciansReadingStudy);
                ds.Text(0x00101010, "AS", studyInfo.PatientAge);
                ds.Text(0x00101020, "DS", studyInfo.PatientSize);
                ds.Text(0x00101030, "DS", studyInfo.PatientWeight);
                ds.Text(0x0020000D, "UI", studyInfo.StudyInstanceUID);
                ds.Text(0x00200010, "SH", studyInfo.StudyID);
            }
            if (null != seriesInfo)
            {
                ds.Text(0x00080021, "DA", seriesInfo.SeriesDate);
                ds.Text(0x00080031, "TM", seriesInfo.SeriesTime);
                ds.Text(0x0008103E, "LO", seriesInfo.SeriesDescription);
                ds.Text(0x00081070, "PN", seriesInfo.OperatorsName);
                ds.Text(0x00180015, "CS", seriesInfo.BodyPartExamined);
                ds.Text(0x00181030, "LO", seriesInfo.ProtocolName);
                ds.Text(0x00185100, "CS", seriesInfo.PatientPosition);
                ds.Text(0x0020000E, "UI", seriesInfo.SeriesInstanceUID);
                ds.Text(0x00200011, "IS", seriesInfo.SeriesNumber.ToString());
            }
            if (null != acqParamInfo)
            {
                AddAcquisition(ds, acqParamInfo);
            }
            if (null != adminRecordInfo)
            {
                ds.Sequence(0x00540016, (adminRecordInfo.radiopharmaceuticalInfo ?? new RadiopharmaceuticalInfo[0]).Select(r =>
                {
                    DcmDataset item = new DcmDataset();
                    item.Text(0x00180031, "LO", r.Radiopharmaceutical);
                    item.Text(0x00181070, "LO", r.RadiopharmaceuticalRoute);
                    item.Text(0x00181071, "DS", r.RadiopharmaceuticalVolume);
                    item.Text(0x00181072, "TM", ToTime(r.RadiopharmaceuticalStartTime, "HHmmss"));
                    item.Text(0x00181073, "TM", ToTime(r.RadiopharmaceuticalStopTime, "HHmmss"));
                    item.Text(0x00181074, "DS", r.RadionuclideTotalDose);
                    item.Text(0x00181078, "DT", ToTime(r.RadiopharmaceuticalStartTime, "yyyyMMddHHmmss"));
                    item.Text(0x00181079, "DT", ToTime(r.RadiopharmaceuticalStopTime, "yyyyMMddHHmmss"));
                    return item;
                }));
                ds.Sequence(0x00180026, (adminRecordInfo.interventionDrugInfo ?? new InterventionDrugInfo[0]).Select(d =>
                {
                    DcmDataset item = new DcmDataset();
                    item.Text(0x00180027, "TM", ToTime(d.InterventionDrugStopTime, "HHmmss"));
                    item.Text(0x00180028, "DS", d.InterventionDrugDose);
                    item.Text(0x00180034, "LO", d.InterventionDrugName);
                    item.Text(0x00180035, "TM", ToTime(d.InterventionDrugStartTime, "HHmmss"));
                    return item;
                }));
                PrivateValues(ds, 0x00291031, adminRecordInfo.EnergyRange);
            }
            ds.UShort(0x00280002, 1);
            ds.Text(0x00280004, "CS", "MONOCHROME2");
            ds.Text(0x00280008, "IS", fileFrames.Count.ToString());
            ds.UShort(0x00280010, matrixSize);
            ds.UShort(0x00280011, matrixSize);
            ds.UShort(0x00280100, 16);
            ds.UShort(0x00280101, 16);
            ds.UShort(0x00280102, 15);
            ds.UShort(0x00280103, 0);
            ds.Add(0x7FE00010, "OW", fileFrames.SelectMany(f => f).ToArray());
            return ds;
        }

        private static void AddAcquisition(DcmDataset ds, AcqParamInfo acq)
        {
            ds.Text(0x00080022, "DA", acq.AcquisitionDate);
            ds.Text(0x0008002A, "DT", acq.AcquisitionDateTime);
            ds.Text(0x00080032, "TM", acq.AcquisitionTime);
            ds.Text(0x00180070, "IS", acq.CountsAccumulated);
            ds.Text(0x00181131, "DS", acq.TableTraverse);
            ds.Text(0x00181142, "DS", acq.RadialPosition);
            ds.Text(0x00181242, "IS", acq.ActualFrameDuration);
            ds.Text(0x00181243, "IS", acq.CountRate);
            ds.Text(0x00181300, "DS", acq.ScanVelocity);
            ds.Text(0x00181301, "CS", acq.WholeBodyTechnique);
            ds.Text(0x00181302, "IS", acq.ScanLength);
            ds.Text(0x00200012, "IS", acq.AcquisitionNumber);
            ds.Text(0x00200032, "DS", acq.ImagePositionPatient);
            ds.Text(0x00200037, "DS", acq.ImageOrientationPatient);
            ds.Text(0x00280051, "CS", acq.CorrectedImage);
            ds.Text(0x00540501, "CS", acq.ScanProgressionDirection);
            if (null != acq.listAcqGatedInfo)
            {
                ds.UShort(0x00540071, acq.NumberOfTimeSlot);
                DcmDataset gated = new DcmDataset();
                gated.Sequence(0x00540063, acq.listAcqGatedInfo.Select(g =>
                {
                    DcmDataset item = new DcmDataset();
                    item.Text(0x00181081, "IS", g.LowRRValue);
                    item.Text(0x00181082, "IS", g.HighRRValue);
                    item.Text(0x00181083, "IS", g.IntervalsAcquired);
                    item.Text(0x00181084, "IS", g.IntervalsRejected);
                    item.Sequence(0x00540072, (g.listTimeSlotTime ?? new List<string>()).Select(t =>
                    {
                        DcmDataset slot = new DcmDataset();
                        slot.Text(0x00540073, "DS", t);
                        return slot;
                    }));
                    return item;
                }));
                ds.Sequence(0x00540062, new[] { gated });
            }
            if (null != acq.ScanParmInfo)
            {
                Private(ds);
                ds.Add(0x00291040, "OB", acq.ScanParmInfo.ToByteArray());
            }
            NovelAcqModuleInfo module = acq.NovelAcqInfo;
            if (null == module)
            {
                return;
            }
            List<CurveInfoItem> curves = module.listCurveItemSQ ?? new List<CurveInfoItem>();
            if (16 < curves.Count)
            {
                throw new InvalidDataException("more curves than the 16 curve groups 5000-501E");
            }
            for (int i = 0; i < curves.Count; i++)
            {
                CurveInfoItem c = curves[i];
                uint g = (uint)(0x5000 + 2 * i) << 16;
                ds.UShort(g | 0x0005, c.CurveDimensions);
                ds.UShort(g | 0x0010, c.NumberOfPoints);
                ds.Text(g | 0x0020, "CS", c.TypeOfData);
                ds.Text(g | 0x0022, "LO", c.CurveDescription);
                ds.Text(g | 0x0030, "SH", c.AxisUnits);
                ds.Text(g | 0x0040, "SH", c.AxisLabels);
                ds.UShort(g | 0x0103, c.DataValueRepresentation);
                ds.UShort(g | 0x0104, c.MinimumCoordinateValue);
                ds.UShort(g | 0x0105, c.MaximumCoordinateValue);
                ds.Text(g | 0x0106, "SH", c.CurveRange);
                ds.UShort(g | 0x0110, c.CurveDataDescriptor);
                ds.UShort(g | 0x0112, c.CoordinateStartValue);
                ds.UShort(g | 0x0114, c.CoordinateStepValue);
                ds.Text(g | 0x2500, "LO", c.CurveLabel);
                ds.Add(g | 0x3000, "OB", c.CurveData ?? new byte[0]);
            }
            if (0 < curves.Count)
            {
                Private(ds);
                ds.Text(0x00291032, "LO", curves.Select(c => null == c.CurveColor ? "" : string.Join(",", c.CurveColor)).ToArray());
            }
            if (null != module.listNMAcqAngleItemSQ && 0 < module.listNMAcqAngleItemSQ.Count)
            {
                Private(ds);
                ds.Sequence(0x00291001, module.listNMAcqAngleItemSQ.Select(a =>
                {
                    DcmDataset item = new DcmDataset();
                    PrivateValues(item, 0x00291002, a.R, a.TableHeight, a.X1, a.X2, a.Y1, a.Y2, a.A1, a.A2, a.ZLowerTable, a.ZUpperTable);
                    return item;
                }));
            }
            NovelAcqDetEnergyImageParams det = module.NovelAcqDetEnergyImageParams;
            if (null != det)
            {
                PrivateValues(ds, 0x00291010, det.GantryDetectorMode, det.ContourTracing, det.FirstViewName, det.SecondViewName,
                    det.EnergySession, det.Ratation, det.PanX, det.PanY);
            }
            NovelAcqStop_StaticParams stop = module.NovelAcqStop_StaticParams;
            if (null != stop)
            {
                PrivateValues(ds, 0x00291020, stop.StopOnTime, stop.ScanTime, stop.StopOnCounts, stop.StopCounts, stop.ReachOnType, stop.EnergySet);
            }
            if (null != module.RegistrationMatrix)
            {
                Private(ds);
                ds.Text(0x00291030, "DS", module.RegistrationMatrix);
            }
        }

        /// <summary>The private creator of the Novel NM block, in this data set.</summary>
        private static void Private(DcmDataset ds)
        {
            ds.Text(0x00290010, "LO", PrivateCreator);
        }

        /// <summary>Each value as its own LO element of the private block, from firstTag on.</summary>
        private static void PrivateValues(DcmDataset ds, uint firstTag, params string[] values)
        {
            Private(ds);
            for (int i = 0; i < values.Length; i++)
            {
                ds.Text(firstTag + (uint)i, "LO", values[i]);
            }
        }

        /// <summary>A date and time as the workstation writes it, in a DICOM format; as given when it does not parse.</summary>
        private static string ToTime(string value, string format)
        {
            DateTime time;
            return DateTime.TryParse(value, CultureInfo.CurrentCulture, DateTimeStyles.None, out time) ? time.ToString(format) : value;
        }

        /// <summary>One row for the file in the acquisition database; the table is created when missing.</summary>
        private void Record(string fileName, string sopInstanceUID, int frameCount)
        {
            if ("SQLite" != dataAccessType)
            {
                throw new NotSupportedException("unsupported data access type: " + dataAccessType);
            }
            string dbFolder = Path.GetDirectoryName(Path.GetFullPath(new SqliteConnectionStringBuilder(connectString).DataSource));
            Directory.CreateDirectory(dbFolder);
            using (SqliteConnection connection = new SqliteConnection(connectString))
            {
                connection.Open();
                SqliteCommand command = connection.CreateCommand();
                command.CommandText = "CREATE TABLE IF NOT EXISTS AcqDicomFile (FilePath TEXT NOT NULL, SOPInstanceUID TEXT, " +
                    "SeriesInstanceUID TEXT, StudyInstanceUID TEXT, PatientID TEXT, ImageType TEXT, AcquisitionDate TEXT, " +
                    "AcquisitionTime TEXT, NumberOfFrames INTEGER, SavedTime TEXT)";
                command.ExecuteNonQuery();
                command.CommandText = "INSERT INTO AcqDicomFile VALUES ($file, $sop, $series, $study, $patient, $type, $date, $time, $frames, $saved)";
                command.Parameters.AddWithValue("$file", Path.GetFullPath(fileName));
                command.Parameters.AddWithValue("$sop", sopInstanceUID);
                command.Parameters.AddWithValue("$series", (object)seriesInfo?.SeriesInstanceUID ?? DBNull.Value);
                command.Parameters.AddWithValue("$study", (object)studyInfo?.StudyInstanceUID ?? DBNull.Value);
                command.Parameters.AddWithValue("$patient", (object)patientInfo?.PatientID ?? DBNull.Value);
                command.Parameters.AddWithValue("$type", imageType.ToString());
                command.Parameters.AddWithValue("$date", (object)acqParamInfo?.AcquisitionDate ?? DBNull.Value);
                command.Parameters.AddWithValue("$time", (object)acqParamInfo?.AcquisitionTime ?? DBNull.Value);
                command.Parameters.AddWithValue("$frames", frameCount);
                command.Parameters.AddWithValue("$saved", DateTime.Now.ToString("yyyyMMddHHmmss"));
                command.ExecuteNonQuery();
            }
        }

        private static bool Keep<T>(T block, ref T field, string name, ref string strError) where T : class
        {
            if (null == block)
            {
                strError = name + " info is null";
                return false;
            }
            field = block;
            return true;
        }
    }
}
