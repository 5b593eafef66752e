// Stand-in for the platform's DICOM save interface (NovelSaveDcmFileAPI): the header blocks that
// the acquisition library fills, and the interface it hands them to. NovelSaveDcmNM implements it.
using System;
using System.Collections.Generic;
using NMScanDataTypeDef;

namespace NovelSaveDcmFileAPI
{
    public class PatientInfo
    {
        public string PatientName;
        public string PatientID;
        public string PatientBirthDate;
        public string PatientSex;
        public string QualityControlSubject;
        public string EthnicGroup;
        public string PatientComments;
        public string[] OtherPatientNames;
        public string PatientIdentityRemoved;
    }

    public class StudyInfo
    {
        public string PatientAge;
        public string PatientSize;
        public string PatientWeight;
        public string StudyDate;
        public string StudyTime;
        public string AccessionNumber;
        public string ReferringPhysiciansName;
        public string StudyDescription;
        public string[] NameOfPhysiciansReadingStudy;
        public string StudyInstanceUID;
        public string StudyID;
        /// <summary>The workstation's study number.</summary>
        public UInt32 StudySN;
    }

    public class SeriesInfo
    {
        public string SeriesDate;
        public string SeriesTime;
        public string SeriesDescription;
        public string[] OperatorsName;
        public string BodyPartExamined;
        public string ProtocolName;
        public string PatientPosition;
        public UInt32 SeriesNumber;
        public string SeriesInstanceUID;
    }

    public class AcqParamInfo
    {
        public NmScanEntireProtoParam ScanParmInfo;
        public string AcquisitionNumber;
        public string ActualFrameDuration;
        public string CountRate;
        public string TableTraverse;
        public string[] CorrectedImage;
        public string AcquisitionDate;
        public string AcquisitionTime;
        public string AcquisitionDateTime;
        public string CountsAccumulated;
        public DicomFileAPI.NovelAcqModuleInfo NovelAcqInfo;
        public string[] RadialPosition;
        public string[] ImagePositionPatient;
        public string[] ImageOrientationPatient;
        public string ScanProgressionDirection;
        public string[] WholeBodyTechnique;
        public string ScanVelocity;
        public string ScanLength;
        public UInt16 NumberOfTimeSlot;
        public List<AcqGatedInfo> listAcqGatedInfo;
    }

    /// <summary>One gated data interval: its beats acquired and rejected and its time slots.</summary>
    public class AcqGatedInfo
    {
        public string IntervalsAcquired;
        public string IntervalsRejected;
        public string LowRRValue;
        public string HighRRValue;
        public List<string> listTimeSlotTime;
    }

    public class AdminRecordInfo
    {
        public RadiopharmaceuticalInfo[] radiopharmaceuticalInfo;
        public InterventionDrugInfo[] interventionDrugInfo;
        public string EnergyRange;
    }

    public class RadiopharmaceuticalInfo
    {
        public string Radiopharmaceutical;
        public string RadiopharmaceuticalRoute;
        public string RadiopharmaceuticalVolume;
        public string RadiopharmaceuticalStartTime;
        public string RadiopharmaceuticalStopTime;
        public string RadionuclideTotalDose;
    }

    public class InterventionDrugInfo
    {
        public string InterventionDrugName;
        public string InterventionDrugStartTime;
        public string InterventionDrugStopTime;
        public string InterventionDrugDose;
    }

    /// <summary>
    /// Collects the header blocks and frames of one acquisition and writes them as DICOM. Each Set
    /// call answers false, with the reason in strError, when it cannot take its input. The last
    /// argument of the Set calls is false in every call the workstation makes.
    /// </summary>
    public interface INovelSaveDcmFile
    {
        void SetDataAccessInfo(string strDataAccessType, string strConnectString);
        bool SetPatientInfo(PatientInfo patientInfo, ref string strError, bool bReserved);
        bool SetStudyInfo(StudyInfo studyInfo, ref string strError, bool bReserved);
        bool SetSeriesInfo(SeriesInfo seriesInfo, ref string strError, bool bReserved);
        bool SetAcqParamInfo(AcqParamInfo acqParamInfo, ref string strError, bool bReserved);
        bool SetAdminRecordInfo(AdminRecordInfo adminRecordInfo, ref string strError, bool bReserved);
        bool SetDcmData(string strImageFolder, ref string strError, bool bReserved);
        bool SaveDcmFile(string strFileName, ref string strError);
        bool SetANDSaveDcmFile(AcqParamInfo acqParamInfo, string strSourceFolder, string strOutputFolder,
            ref List<string> listFiles, ref string strSetName, bool bReserved);
    }
}
