/*
 * Builds DICOM files for SPECT acquisitions. It fills the patient, study, series, acquisition and
 * administration records of a save interface and hands that interface the acquired image folder.
 * SetSaveDICOMParam picks the interface from the exact runtime type of the scan parameter object,
 * then pairs each Config* helper with the matching Set* call in a fixed order and stops at the
 * first failed step. SetSaveMultiDICOMParam runs the same chain for plain tomographic scans only
 * and ends with one combined set-and-save call. The helpers turn scan state held in NovelDICOMInfo
 * into strings, byte arrays and lookup codes, and callers reach them through the shared Instance,
 * whose registration list is reused between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NovelSaveDcmFactory;
using NovelSaveDcmFactory.NM;
using System.IO;
using NovelSaveDcmFileAPI;
using System.Reflection;
using PinYinParse.Plan;
using DicomFileAPI;
using NMScanDataTypeDef;
using NovelDicomHelper;
using NovelMedicalPlatformConfigNS;
using NovelLogManagement;

namespace NovelSPECTAcqDefine
{
    /// <summary>
    /// 保存dicom参数帮助类
    /// </summary>
    public class NovelSPECTSaveDICOMParamHelper
    {
        //创建实例
        public static NovelSPECTSaveDICOMParamHelper Instance = new NovelSPECTSaveDICOMParamHelper();

        /// <summary>
        /// 数据库类型
        /// </summary>
        private string m_sqlType = "SQLite";
        /// <summary>
        /// 配准参数
        /// </summary>
        private Novel_REG_CalibrationHelper novelREGCalibrationHelper = new Novel_REG_CalibrationHelper();
        /// <summary>
        /// 临时配准参数
        /// </summary>
        private List<float> registrationMatrixValues = new List<float>();

        /// <summary>
        /// The constructor is protected so that callers use the shared Instance. Fields such as
        /// registrationMatrixValues are therefore shared by every caller of that instance.
        /// </summary>
        protected NovelSPECTSaveDICOMParamHelper()
        {
        }

        /// <summary>
        /// 保存dicom文件
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="DICOMParamType"></param>
        /// <param name="novelDICOMInfo"></param>
        /// <returns></returns>
        public bool SetSaveDICOMParam<T>(T DICOMParamType, NovelDICOMInfo novelDICOMInfo)
        {
            // Returns true only when every header step, the image hand-over and the final file
            // write all succeed. The steps run in this order: fill an empty acquisition date and
            // time, adjust the stored table height, create the save interface, set database
            // access, then store the patient, study, series, acquisition and administration
            // records and the image data, and finally write a new file in the configured output
            // folder. Any exception inside the try block is logged, and the result becomes false
            // instead of the exception reaching the caller.
            bool bSuccess = true;
            // This check runs before the try block, so all four inputs must be non-null for
            // anything to run. An empty image path string passes here and is stopped later by the
            // Directory.Exists test before the image step.
            if ((null == DICOMParamType) ||
                (null == novelDICOMInfo.CurrentScanParam) ||
                (null == novelDICOMInfo.CurrentRegist) ||
                (null == novelDICOMInfo.strAcqImagePath))
            {
                // Each null input adds its label followed by a comma. A null scan parameter and a
                // null image path therefore give the text "scan param,image path," inside the
                // logged message.
                string sErrorInfo = "";
                sErrorInfo += (null == DICOMParamType ? "Dicom param," : "");
                sErrorInfo += (null == novelDICOMInfo.CurrentScanParam ? "scan param," : "");
                sErrorInfo += (null == novelDICOMInfo.CurrentRegist ? "regist param," : "");
                sErrorInfo += (null == novelDICOMInfo.strAcqImagePath ? "image path," : "");
                NovelLog.WriteLog(Log4NetLevel.Error, "NovelMedicalStation", "NovelSPECTAcqDefine",
                    "Save dicom file failed, type is: {0}, error: {1} is null.", typeof(T).Name, sErrorInfo);
                return false;
            }
            // Passed by ref to every interface call so the interface can return a reason. The same
            // variable is reused across all steps, so the check after the main block logs whatever
            // text was last written into it.
            string strErrorInfo = null;
            try
            {
                //处理采集结果扫描时间为空的情况
                if(string.IsNullOrEmpty(novelDICOMInfo.strAcquisitionDate))
                {
                    // Filled here because every ConfigAcqParamInfo_* helper copies
                    // strAcquisitionDate into AcquisitionDate and joins it with the time into
                    // AcquisitionDateTime. The current local date in yyyyMMdd form is used
                    // instead, and an error entry is logged while saving carries on.
                    novelDICOMInfo.strAcquisitionDate = (DateTime.Now).ToString("yyyyMMdd");
                    NovelLog.WriteLog(Log4NetLevel.Error, "NovelMedicalStation", "SetSaveDICOMParam",
                        "error strAcquisitionDate is null, but can save DICOM", typeof(T).Name, strErrorInfo);
                }
                if(string.IsNullOrEmpty(novelDICOMInfo.strAcquisitionTime))
                {
                    // The time gets the same treatment: the current local time in HHmmss.FFF form,
                    // where FFF writes up to three fraction digits and drops trailing zeros.
                    novelDICOMInfo.strAcquisitionTime = (DateTime.Now).ToString("HHmmss.FFF");
                    NovelLog.WriteLog(Log4NetLevel.Error, "NovelMedicalStation", "SetSaveDICOMParam",
                        "error strAcquisitionTime is null, but can save DICOM", typeof(T).Name, strErrorInfo);
                }

                //根据位置数据修正table高度
                if ((null != novelDICOMInfo.FramePosList) && (0 < novelDICOMInfo.FramePosList.Count))
                {
                    if (null != novelDICOMInfo.CurrentScanParam.ScanLocationParam)
                    {
                        if((null != novelDICOMInfo.FramePosList[0]) && (null != novelDICOMInfo.FramePosList[0].StAcqPos))
                        {
                            if(0 <= novelDICOMInfo.FramePosList[0].StAcqPos.FTableHeight)
                            {
                                // Runs only when the first frame position exists and reports a
                                // non-negative table height. The stored NTableHeight becomes
                                // (configured CenterHeight minus that height) times 10, cut toward
                                // zero by the cast to long. For example, a centre height of 90 and
                                // a table height of 40 give 500. The value is written into
                                // CurrentScanParam, which every acquisition helper later copies
                                // into ScanParmInfo.
                                double dCenterHeight = NovelMedicalPlatformConfig.Instance().GetConfigValueDouble(@"SystemConfig\ScanConfig\CenterHeight");
                                //NM扫描里面已经写死采用中心高度计算，因此-下保存的高度
                                novelDICOMInfo.CurrentScanParam.ScanLocationParam.NTableHeight = (long)((dCenterHeight - novelDICOMInfo.FramePosList[0].StAcqPos.FTableHeight) * 10);
                            }
                        }
                    }
                }

                //创建保存文件接口
                INovelSaveDcmFileFactory factory = new NovelSaveDcmNMFactory();
                // Each of the seven parameter types maps to one image type for the NM factory.
                // NovelGatedTomoScanParam is accepted later where a NovelTomoScanParam is
                // expected, so the exact type test is what keeps a gated tomo object out of the
                // plain tomo branch and sends it to NOVEL_GATED_TOMO.
                INovelSaveDcmFile SaveDcmFile = null;
                // The type is matched exactly with GetType, so a subclass of one of these
                // parameter types finds no match, SaveDcmFile stays null and the else branch below
                // logs that the interface could not be created.
                if(typeof(NovelWholeBodyScanParam) == DICOMParamType.GetType())
                {
                    SaveDcmFile = factory.CreateNovelSaveDcmFile(DicomFileAPI.NOVEL_IMAGE_TYPE.NOVEL_WHOLE_BODY);
                }
                else if (typeof(NovelStaticScanParam) == DICOMParamType.GetType())
                {
                    SaveDcmFile = factory.CreateNovelSaveDcmFile(DicomFileAPI.NOVEL_IMAGE_TYPE.NOVEL_STATIC);
                }
                else if (typeof(NovelDynamicScanParam) == DICOMParamType.GetType())
                {
                    SaveDcmFile = factory.CreateNovelSaveDcmFile(DicomFileAPI.NOVEL_IMAGE_TYPE.NOVEL_DYNAMIC);
                }
                else if (typeof(NovelGatedScanParam) == DICOMParamType.GetType())
                {
                    SaveDcmFile = factory.CreateNovelSaveDcmFile(DicomFileAPI.NOVEL_IMAGE_TYPE.NOVEL_GATED);
                }
                else if (typeof(NovelTomoScanParam) == DICOMParamType.GetType())
                {
                    SaveDcmFile = factory.CreateNovelSaveDcmFile(DicomFileAPI.NOVEL_IMAGE_TYPE.NOVEL_TOMO);
                }
                else if (typeof(NovelGatedTomoScanParam) == DICOMParamType.GetType())
                {
                    SaveDcmFile = factory.CreateNovelSaveDcmFile(DicomFileAPI.NOVEL_IMAGE_TYPE.NOVEL_GATED_TOMO);
                }
                else if (typeof(NovelMPHCalibrationScanParam) == DICOMParamType.GetType())
                {
                    //校准采集为静态采集
                    SaveDcmFile = factory.CreateNovelSaveDcmFile(DicomFileAPI.NOVEL_IMAGE_TYPE.NOVEL_STATIC);
                }
                // This success entry is written even when no type matched and SaveDcmFile is still
                // null. The null test below decides what actually happens.
                NovelLog.WriteLog(Log4NetLevel.Success, "NovelMedicalStation", "NovelSPECTAcqDefine",
                    "Create save dcm file interface, type is: {0}.", typeof(T).Name);
                // A null interface skips all saving, and the method returns false.
                if (null != SaveDcmFile)
                {
                    //设置DB访问方式
                    string sqlConnectString = NovelMedicalPlatformConfig.Instance().GetAttributeValue(@"SystemConfig\ACQDB", @"ConnectString");
                    // Database access is set first, before any Set* call. It uses m_sqlType and
                    // the ConnectString attribute read from the ACQDB node of the platform
                    // configuration.
                    SaveDcmFile.SetDataAccessInfo(m_sqlType, sqlConnectString);
                    // 设置患者基本信息
                    NovelSaveDcmFileAPI.PatientInfo _patientInfo = new NovelSaveDcmFileAPI.PatientInfo();
                    //获取注册信息
                    ConfigPatientInfo(_patientInfo, novelDICOMInfo.CurrentRegist);
                    NovelLog.WriteLog(Log4NetLevel.Success, "NovelMedicalStation", "NovelSPECTAcqDefine",
                        "Config patient info successed.");
                    // Every later step follows the same pattern: a Config* helper fills a fresh
                    // record and the matching Set* call stores it. A false result logs
                    // strErrorInfo and returns at once, so the later records, the image data and
                    // the file write are all skipped.
                    bSuccess = SaveDcmFile.SetPatientInfo(_patientInfo, ref strErrorInfo, false);
                    if (!bSuccess)
                    {
                        NovelLog.WriteLog(Log4NetLevel.Error, "NovelMedicalStation", "NovelSPECTAcqDefine",
                            "Save patient info to dicom file failed, type is: {0}, error: {1}.", typeof(T).Name, strErrorInfo);
                        return bSuccess;
                    }
                    NovelLog.WriteLog(Log4NetLevel.Success, "NovelMedicalStation", "NovelSPECTAcqDefine",
                        "Save patient info successed.");
                    // 设置检查基本信息
                    NovelSaveDcmFileAPI.StudyInfo _studyInfo = new NovelSaveDcmFileAPI.StudyInfo();
                    // ConfigStudyInfo only logs and leaves the record unfilled when the
                    // registration's CheckInfo is null. SetStudyInfo still receives that record
                    // and its result decides whether the chain goes on.
                    ConfigStudyInfo(_studyInfo, novelDICOMInfo.CurrentRegist);
                    NovelLog.WriteLog(Log4NetLevel.Success, "NovelMedicalStation", "NovelSPECTAcqDefine",
                        "Config study info successed.");
                    bSuccess = SaveDcmFile.SetStudyInfo(_studyInfo, ref strErrorInfo, false);
                    if (!bSuccess)
                    {
                        NovelLog.WriteLog(Log4NetLevel.Error, "NovelMedicalStation", "NovelSPECTAcqDefine",
                            "Save study info to dicom file failed, type is: {0}, error: {1}.", typeof(T).Name, strErrorInfo);
                        return bSuccess;
                    }
                    NovelLog.WriteLog(Log4NetLevel.Success, "NovelMedicalStation", "NovelSPECTAcqDefine",
                        "Save study info successed.");


                    //根据采集参数条件选择不同的保存接口进行保存。
                    NovelGeneralScanParam genenralScanParam = null;
                    // This dispatch repeats the exact-type tests used for the factory, so the
                    // branch taken matches the image type chosen above. Each branch records its
                    // type's general scan parameters in genenralScanParam, which the
                    // administration record step needs once the branch ends.
                    if (typeof(NovelWholeBodyScanParam) == DICOMParamType.GetType())
                    {
                        NovelWholeBodyScanParam wholeBodyParam = DICOMParamType as NovelWholeBodyScanParam;
                        if(null != wholeBodyParam)
                        {
                            // Kept outside the branch because ConfigAdminRecordInfo reads the drug
                            // and radiopharmaceutical lists from it after the series and
                            // acquisition data are stored.
                            genenralScanParam = wholeBodyParam.genenralScanParam;
                            //获取探测器扫描参数信息
                            NovelSaveDcmFileAPI.SeriesInfo _seriesInfo = new NovelSaveDcmFileAPI.SeriesInfo();
                            ConfigSeriesInfo_Wholebody(wholeBodyParam, _seriesInfo, novelDICOMInfo.CurrentRegist);
                            NovelLog.WriteLog(Log4NetLevel.Success, "NovelMedicalStation", "NovelSPECTAcqDefine",
                                "Config series info of whole body successed.");
                            // Series data is stored before acquisition data for every type. A
                            // failed series step returns before the acquisition record is even
                            // built.
                            bSuccess = SaveDcmFile.SetSeriesInfo(_seriesInfo, ref strErrorInfo, false);
                            if (!bSuccess)
                            {
                                NovelLog.WriteLog(Log4NetLevel.Error, "NovelMedicalStation", "NovelSPECTAcqDefine",
                                    "Save whole body series info to dicom file failed, type is: {0}, error: {1}.", typeof(T).Name, strErrorInfo);
                                return bSuccess;
                            }
                            NovelLog.WriteLog(Log4NetLevel.Success, "NovelMedicalStation", "NovelSPECTAcqDefine",
                                "Save series info of whole body successed.");
                            //获取成像采集信息
                            NovelSaveDcmFileAPI.AcqParamInfo _acqParamInfo = new NovelSaveDcmFileAPI.AcqParamInfo();
                            // Besides the shared fields, the whole-body helper sets scan
                            // direction, whole-body technique codes, scan velocity and scan
                            // length, which the other scan types leave unset.
                            ConfigAcqParamInfo_WholeBody(ref _acqParamInfo, wholeBodyParam, novelDICOMInfo);
                            NovelLog.WriteLog(Log4NetLevel.Success, "NovelMedicalStation", "NovelSPECTAcqDefine",
                                "Config acquire info of whole body successed.");
                            bSuccess = SaveDcmFile.SetAcqParamInfo(_acqParamInfo, ref strErrorInfo, false);
                            if (!bSuccess)
                            {
                                NovelLog.WriteLog(Log4NetLevel.Error, "NovelMedicalStation", "NovelSPECTAcqDefine",
                                    "Save whole body acquire info to dicom file failed, type is: {0}, error: {1}.", typeof(T).Name, strErrorInfo);
                                return bSuccess;
                            }
                            NovelLog.WriteLog(Log4NetLevel.Success, "NovelMedicalStation", "NovelSPECTAcqDefine",
                                "Save acquire info of whole body successed.");
                        }
                    }
                    else if (typeof(NovelStaticScanParam) == DICOMParamType.GetType())
                    {
                        NovelStaticScanParam staticParam = DICOMParamType as NovelStaticScanParam;
                        if(null != staticParam)
                        {
                            genenralScanParam = staticParam.genenralScanParam;
                            //获取探测器扫描参数信息
                            NovelSaveDcmFileAPI.SeriesInfo _seriesInfo = new NovelSaveDcmFileAPI.SeriesInfo();
                            ConfigSeriesInfo_Static(staticParam, _seriesInfo, novelDICOMInfo.CurrentRegist);
                            NovelLog.WriteLog(Log4NetLevel.Success, "NovelMedicalStation", "NovelSPECTAcqDefine",
                                "Config series info of static successed.");
                            bSuccess = SaveDcmFile.SetSeriesInfo(_seriesInfo, ref strErrorInfo, false);
                            if (!bSuccess)
                            {
                                NovelLog.WriteLog(Log4NetLevel.Error, "NovelMedicalStation", "NovelSPECTAcqDefine",
                                    "Save static series info to dicom file failed, type is: {0}, error: {1}.", typeof(T).Name, strErrorInfo);
                                return bSuccess;
                            }
                            NovelLog.WriteLog(Log4NetLevel.Success, "NovelMedicalStation", "NovelSPECTAcqDefine",
                                "Save series info of static successed.");
                            //获取成像采集信息
                            NovelSaveDcmFileAPI.AcqParamInfo _acqParamInfo = new NovelSaveDcmFileAPI.AcqParamInfo();
                            // Only the static helper adds the static stop criteria record. Like
                            // the tomo helper, it also copies the NM-to-CT registration matrix
                            // text when that text is present.
                            ConfigAcqParamInfo_Static(ref _acqParamInfo, staticParam, novelDICOMInfo);
                            NovelLog.WriteLog(Log4NetLevel.Success, "NovelMedicalStation", "NovelSPECTAcqDefine",
                                "Config acquire info of static successed.");
                            bSuccess = SaveDcmFile.SetAcqParamInfo(_acqParamInfo, ref strErrorInfo, false);
                            if (!bSuccess)
                            {
                                NovelLog.WriteLog(Log4NetLevel.Error, "NovelMedicalStation", "NovelSPECTAcqDefine",
                                    "Save static acquire info to  dicom file failed, type is: {0}, error: {1}.", typeof(T).Name, strErrorInfo);
                                return bSuccess;
                            }
                            NovelLog.WriteLog(Log4NetLevel.Success, "NovelMedicalStation", "NovelSPECTAcqDefine",
                                "Save acquire info of static successed.");
                        }
                    }
                    else if (typeof(NovelDynamicScanParam) == DICOMParamType.GetType())
                    {
                        NovelDynamicScanParam dynamicParam = DICOMParamType as NovelDynamicScanParam;
                        if(null != dynamicParam)
                        {
                            genenralScanParam = dynamicParam.genenralScanParam;
                            //获取探测器扫描参数信息
                            NovelSaveDcmFileAPI.SeriesInfo _seriesInfo = new NovelSaveDcmFileAPI.SeriesInfo();
                            ConfigSeriesInfo_Dynamic(dynamicParam, _seriesInfo, novelDICOMInfo.CurrentRegist);
                            NovelLog.WriteLog(Log4NetLevel.Success, "NovelMedicalStation", "NovelSPECTAcqDefine",
                                "Config series info of dynamic successed.");
                            bSuccess = SaveDcmFile.SetSeriesInfo(_seriesInfo, ref strErrorInfo, false);
                            if (!bSuccess)
                            {
                                NovelLog.WriteLog(Log4NetLevel.Error, "NovelMedicalStation", "NovelSPECTAcqDefine",
                                    "Save dynamic series info to dicom file failed, type is: {0}, error: {1}.", typeof(T).Name, strErrorInfo);
                                return bSuccess;
                            }
                            NovelLog.WriteLog(Log4NetLevel.Success, "NovelMedicalStation", "NovelSPECTAcqDefine",
                                "Save series info of dynamic successed.");
                            //获取成像采集信息
                            NovelSaveDcmFileAPI.AcqParamInfo _acqParamInfo = new NovelSaveDcmFileAPI.AcqParamInfo();
                            // The dynamic helper adds no stop criteria and no registration matrix.
                            // It fills curves, detector and energy settings, angle items and
                            // patient geometry only.
                            ConfigAcqParamInfo_Dynamic(ref _acqParamInfo, dynamicParam, novelDICOMInfo);
                            NovelLog.WriteLog(Log4NetLevel.Success, "NovelMedicalStation", "NovelSPECTAcqDefine",
                                "Config acquire info of dynamic successed.");
                            bSuccess = SaveDcmFile.SetAcqParamInfo(_acqParamInfo, ref strErrorInfo, false);
                            if (!bSuccess)
                            {
                                NovelLog.WriteLog(Log4NetLevel.Error, "NovelMedicalStation", "NovelSPECTAcqDefine",
                                    "Save dynamic acquire info to dicom file failed, type is: {0}, error: {1}.", typeof(T).Name, strErrorInfo);
                                return bSuccess;
                            }
                            NovelLog.WriteLog(Log4NetLevel.Success, "NovelMedicalStation", "NovelSPECTAcqDefine",
                                "Save acquire info of dynamic successed.");
                        }
                    }
                    else if (typeof(NovelMPHCalibrationScanParam) == DICOMParamType.GetType())
                    {
                        NovelMPHCalibrationScanParam MPHCalibrationParam = DICOMParamType as NovelMPHCalibrationScanParam;
                        if(null != MPHCalibrationParam)
                        {
                            genenralScanParam = MPHCalibrationParam.genenralScanParam;
                            //获取探测器扫描参数信息
                            NovelSaveDcmFileAPI.SeriesInfo _seriesInfo = new NovelSaveDcmFileAPI.SeriesInfo();
                            // The calibration series is built like any other series. Only the
                            // factory choice above treats a calibration as a static acquisition.
                            ConfigSeriesInfo_MPHCalibration(MPHCalibrationParam, _seriesInfo, novelDICOMInfo.CurrentRegist);
                            NovelLog.WriteLog(Log4NetLevel.Success, "NovelMedicalStation", "NovelSPECTAcqDefine",
                                "Config series info of MPHCalibration successed.");
                            bSuccess = SaveDcmFile.SetSeriesInfo(_seriesInfo, ref strErrorInfo, false);
                            if (!bSuccess)
                            {
                                NovelLog.WriteLog(Log4NetLevel.Error, "NovelMedicalStation", "NovelSPECTAcqDefine",
                                    "Save MPHCalibration series info to dicom file failed, type is: {0}, error: {1}.", typeof(T).Name, strErrorInfo);
                                return bSuccess;
                            }
                            NovelLog.WriteLog(Log4NetLevel.Success, "NovelMedicalStation", "NovelSPECTAcqDefine",
                                "Save series info of MPHCalibration successed.");
                            //获取成像采集信息
                            NovelSaveDcmFileAPI.AcqParamInfo _acqParamInfo = new NovelSaveDcmFileAPI.AcqParamInfo();
                            ConfigAcqParamInfo_MPHCalibration(ref _acqParamInfo, MPHCalibrationParam, novelDICOMInfo);
                            NovelLog.WriteLog(Log4NetLevel.Success, "NovelMedicalStation", "NovelSPECTAcqDefine",
                                "Config acquire info of MPHCalibration successed.");
                            bSuccess = SaveDcmFile.SetAcqParamInfo(_acqParamInfo, ref strErrorInfo, false);
                            if (!bSuccess)
                            {
                                NovelLog.WriteLog(Log4NetLevel.Error, "NovelMedicalStation", "NovelSPECTAcqDefine",
                                    "Save MPHCalibration acquire info to dicom file failed, type is: {0}, error: {1}.", typeof(T).Name, strErrorInfo);
                                return bSuccess;
                            }
                            NovelLog.WriteLog(Log4NetLevel.Success, "NovelMedicalStation", "NovelSPECTAcqDefine",
                                "Save acquire info of MPHCalibration successed.");
                        }
                    }
                    else if (typeof(NovelGatedScanParam) == DICOMParamType.GetType())
                    {
                        NovelGatedScanParam gatedParam = DICOMParamType as NovelGatedScanParam;
                        if(null != gatedParam)
                        {
                            genenralScanParam = gatedParam.genenralScanParam;
                            //获取探测器扫描参数信息
                            NovelSaveDcmFileAPI.SeriesInfo _seriesInfo = new NovelSaveDcmFileAPI.SeriesInfo();
                            ConfigSeriesInfo_Gated(gatedParam, _seriesInfo, novelDICOMInfo.CurrentRegist);
                            NovelLog.WriteLog(Log4NetLevel.Success, "NovelMedicalStation", "NovelSPECTAcqDefine",
                                "Config series info of gated successed.");
                            bSuccess = SaveDcmFile.SetSeriesInfo(_seriesInfo, ref strErrorInfo, false);
                            if (!bSuccess)
                            {
                                NovelLog.WriteLog(Log4NetLevel.Error, "NovelMedicalStation", "NovelSPECTAcqDefine",
                                    "Save gated series info to dicom file failed, type is: {0}, error: {1}.", typeof(T).Name, strErrorInfo);
                                return bSuccess;
                            }
                            NovelLog.WriteLog(Log4NetLevel.Success, "NovelMedicalStation", "NovelSPECTAcqDefine",
                                "Save series info of gated successed.");
                            //获取成像采集信息
                            NovelSaveDcmFileAPI.AcqParamInfo _acqParamInfo = new NovelSaveDcmFileAPI.AcqParamInfo();
                            // The gated helper also fills listAcqGatedInfo and NumberOfTimeSlot by
                            // calling ConfigGatedInfo at its end.
                            ConfigAcqParamInfo_Gated(ref _acqParamInfo, gatedParam, novelDICOMInfo);
                            NovelLog.WriteLog(Log4NetLevel.Success, "NovelMedicalStation", "NovelSPECTAcqDefine",
                                "Config acquire info of gated successed.");
                            bSuccess = SaveDcmFile.SetAcqParamInfo(_acqParamInfo, ref strErrorInfo, false);
                            if (!bSuccess)
                            {
                                NovelLog.WriteLog(Log4NetLevel.Error, "NovelMedicalStation", "NovelSPECTAcqDefine",
                                    "Save gated acquire info to dicom file failed, type is: {0}, error: {1}.", typeof(T).Name, strErrorInfo);
                                return bSuccess;
                            }
                            NovelLog.WriteLog(Log4NetLevel.Success, "NovelMedicalStation", "NovelSPECTAcqDefine",
                                "Save acquire info of gated successed.");
                        }
                    }
                    else if (typeof(NovelTomoScanParam) == DICOMParamType.GetType())
                    {
                        NovelTomoScanParam tomoParam = DICOMParamType as NovelTomoScanParam;
                        if(null != tomoParam)
                        {
                            genenralScanParam = tomoParam.genenralScanParam;
                            //获取探测器扫描参数信息
                            NovelSaveDcmFileAPI.SeriesInfo _seriesInfo = new NovelSaveDcmFileAPI.SeriesInfo();
                            ConfigSeriesInfo_Tomo(tomoParam, _seriesInfo, novelDICOMInfo.CurrentRegist);
                            NovelLog.WriteLog(Log4NetLevel.Success, "NovelMedicalStation", "NovelSPECTAcqDefine",
                                "Config series info of TOMO successed.");
                            bSuccess = SaveDcmFile.SetSeriesInfo(_seriesInfo, ref strErrorInfo, false);
                            if (!bSuccess)
                            {
                                NovelLog.WriteLog(Log4NetLevel.Error, "NovelMedicalStation", "NovelSPECTAcqDefine",
                                    "Save TOMO series info to dicom file failed, type is: {0}, error: {1}.", typeof(T).Name, strErrorInfo);
                                return bSuccess;
                            }
                            NovelLog.WriteLog(Log4NetLevel.Success, "NovelMedicalStation", "NovelSPECTAcqDefine",
                                "Save series info of TOMO successed.");
                            //获取成像采集信息
                            NovelSaveDcmFileAPI.AcqParamInfo _acqParamInfo = new NovelSaveDcmFileAPI.AcqParamInfo();
                            // Passing false leaves the gating data out. The gated tomo branch
                            // below passes true to the same helper.
                            ConfigAcqParamInfo_Tomo(ref _acqParamInfo, tomoParam, novelDICOMInfo, false);
                            NovelLog.WriteLog(Log4NetLevel.Success, "NovelMedicalStation", "NovelSPECTAcqDefine",
                                "Config acquire info of TOMO successed.");
                            bSuccess = SaveDcmFile.SetAcqParamInfo(_acqParamInfo, ref strErrorInfo, false);
                            if (!bSuccess)
                            {
                                NovelLog.WriteLog(Log4NetLevel.Error, "NovelMedicalStation", "NovelSPECTAcqDefine",
                                    "Save TOMO acquire info to dicom file failed, type is: {0}, error: {1}.", typeof(T).Name, strErrorInfo);
                                return bSuccess;
                            }
                            NovelLog.WriteLog(Log4NetLevel.Success, "NovelMedicalStation", "NovelSPECTAcqDefine",
                                "Save acquire info of TOMO successed.");
                        }
                    }
                    else if (typeof(NovelGatedTomoScanParam) == DICOMParamType.GetType())
                    {
                        NovelGatedTomoScanParam GatedTomoParam = DICOMParamType as NovelGatedTomoScanParam;
                        if(null != GatedTomoParam)
                        {
                            genenralScanParam = GatedTomoParam.genenralScanParam;
                            //获取探测器扫描参数信息
                            NovelSaveDcmFileAPI.SeriesInfo _seriesInfo = new NovelSaveDcmFileAPI.SeriesInfo();
                            // A gated tomo parameter goes to the tomo series helper, which reads
                            // only the tomo fields. For the same reason, the log texts in this
                            // branch also say TOMO.
                            ConfigSeriesInfo_Tomo(GatedTomoParam, _seriesInfo, novelDICOMInfo.CurrentRegist);
                            NovelLog.WriteLog(Log4NetLevel.Success, "NovelMedicalStation", "NovelSPECTAcqDefine",
                                "Config series info of TOMO successed.");
                            bSuccess = SaveDcmFile.SetSeriesInfo(_seriesInfo, ref strErrorInfo, false);
                            if (!bSuccess)
                            {
                                NovelLog.WriteLog(Log4NetLevel.Error, "NovelMedicalStation", "NovelSPECTAcqDefine",
                                    "Save TOMO series info to dicom file failed, type is: {0}, error: {1}.", typeof(T).Name, strErrorInfo);
                                return bSuccess;
                            }
                            NovelLog.WriteLog(Log4NetLevel.Success, "NovelMedicalStation", "NovelSPECTAcqDefine",
                                "Save series info of TOMO successed.");
                            //获取成像采集信息
                            NovelSaveDcmFileAPI.AcqParamInfo _acqParamInfo = new NovelSaveDcmFileAPI.AcqParamInfo();
                            // Passing true makes the tomo helper call ConfigGatedInfo after the
                            // geometry fields, so heartbeat and time-slot data are added to the
                            // same acquisition record.
                            ConfigAcqParamInfo_Tomo(ref _acqParamInfo, GatedTomoParam, novelDICOMInfo, true);
                            NovelLog.WriteLog(Log4NetLevel.Success, "NovelMedicalStation", "NovelSPECTAcqDefine",
                                "Config acquire info of TOMO successed.");
                            bSuccess = SaveDcmFile.SetAcqParamInfo(_acqParamInfo, ref strErrorInfo, false);
                            if (!bSuccess)
                            {
                                NovelLog.WriteLog(Log4NetLevel.Error, "NovelMedicalStation", "NovelSPECTAcqDefine",
                                    "Save TOMO acquire info to dicom file failed, type is: {0}, error: {1}.", typeof(T).Name, strErrorInfo);
                                return bSuccess;
                            }
                            NovelLog.WriteLog(Log4NetLevel.Success, "NovelMedicalStation", "NovelSPECTAcqDefine",
                                "Save acquire info of TOMO successed.");
                        }
                    }
                    NovelSaveDcmFileAPI.AdminRecordInfo _adminRecordInfo = new NovelSaveDcmFileAPI.AdminRecordInfo();
                    // Runs after the branch for every matched type, using the general parameters
                    // captured inside it.
                    ConfigAdminRecordInfo(ref _adminRecordInfo, novelDICOMInfo, genenralScanParam);
                    NovelLog.WriteLog(Log4NetLevel.Success, "NovelMedicalStation", "NovelSPECTAcqDefine",
                        "Config admin record info successed.");
                    bSuccess = SaveDcmFile.SetAdminRecordInfo(_adminRecordInfo, ref strErrorInfo, false);
                    if (!bSuccess)
                    {
                        NovelLog.WriteLog(Log4NetLevel.Error, "NovelMedicalStation", "NovelSPECTAcqDefine",
                            "Save admin record info to dicom file failed, type is: {0}, error: {1}.", typeof(T).Name, strErrorInfo);
                        return bSuccess;
                    }
                    NovelLog.WriteLog(Log4NetLevel.Success, "NovelMedicalStation", "NovelSPECTAcqDefine",
                        "Save admin record info successed.");

                    //保存图像数据
                    // Image data is handed over only when the folder exists and holds at least one
                    // file. The header steps above have already run against the save interface by
                    // this point.
                    if (Directory.Exists(novelDICOMInfo.strAcqImagePath) && 0 < Directory.EnumerateFiles(novelDICOMInfo.strAcqImagePath).ToList().Count)
                    {
                        // Hands over the folder path rather than single files; the interface takes
                        // the image data from that folder.
                        bSuccess = SaveDcmFile.SetDcmData(novelDICOMInfo.strAcqImagePath, ref strErrorInfo, false);
                        if (!bSuccess)
                        {
                            NovelLog.WriteLog(Log4NetLevel.Error, "NovelMedicalStation", "NovelSPECTAcqDefine",
                                "Save image data to dicom file failed, type is: {0}, error: {1}.", typeof(T).Name, strErrorInfo);
                            return bSuccess;
                        }
                        NovelLog.WriteLog(Log4NetLevel.Success, "NovelMedicalStation", "NovelSPECTAcqDefine",
                            "Save image data to dicom file successed, type is: {0}.", typeof(T).Name);
                    }
                    else
                    {
                        // With no folder, or an empty folder, the method returns false without
                        // writing any DICOM file. The header records have already been passed to
                        // the interface by this point.
                        NovelLog.WriteLog(Log4NetLevel.Error, "NovelMedicalStation", "NovelSPECTAcqDefine",
                            "Save image data to dicom file failed, the image data is not exist, type is: {0}, error: the source image file is not exist. path is {1}", typeof(T).Name, novelDICOMInfo.strAcqImagePath);

                        //既然原始文件不存在，则直接返回，终止dicom文件的保存
                        return false;  
                    }

                    //保存入库并生成DICOM文件
                    //获取输出目录
                    string outPutPath = NovelMedicalPlatformConfig.Instance().GetConfigValue(@"SystemConfig\DICOMOutPutPath");
                    // The output folder comes from the DICOMOutPutPath configuration value. An
                    // empty or absent value makes the save end with false, and no file is written.
                    if (!string.IsNullOrEmpty(outPutPath))
                    {
                        //保存文件
                        if (!Directory.Exists(outPutPath))
                        {
                            // Created on demand, so the write does not depend on the folder
                            // already existing.
                            Directory.CreateDirectory(outPutPath);
                        }
                        // Each call writes a new file named by a random GUID in N format: 32 hex
                        // digits without hyphens, plus the .dcm extension. Repeated saves
                        // therefore do not reuse an earlier file name.
                        string sFileName = Path.Combine(outPutPath, Guid.NewGuid().ToString("N") + ".dcm");
                        // The result of this final write becomes the method's result. A failure
                        // here is logged but does not return early, so the strErrorInfo check
                        // below still runs.
                        bSuccess = SaveDcmFile.SaveDcmFile(sFileName, ref strErrorInfo);
                        if (bSuccess)
                        {
                            NovelLog.WriteLog(Log4NetLevel.Debug, "NovelMedicalStation", "NovelSPECTAcqDefine",
                                "Save dicom file successed, type is: {0}, file: {1}.", typeof(T).Name, sFileName);
                        }
                        else
                        {
                            NovelLog.WriteLog(Log4NetLevel.Error, "NovelMedicalStation", "NovelSPECTAcqDefine",
                                "Save dicom file failed, type is: {0}, error: {1}.", typeof(T).Name, strErrorInfo);
                        }
                    }
                    else
                    {
                        NovelLog.WriteLog(Log4NetLevel.Error, "NovelMedicalStation", "NovelSPECTAcqDefine",
                            "Save dicom file failed, type is: {0}, error: can not get output path.", typeof(T).Name);
                        bSuccess = false;
                    }
                }
                else
                {
                    NovelLog.WriteLog(Log4NetLevel.Error, "NovelMedicalStation", "NovelSPECTAcqDefine",
                        "Save dicom file failed, type is: {0}, error: can not create the interface to save file.", typeof(T).Name);
                    // Reached when the parameter type matched none of the seven exact types, or
                    // when the factory returned null.
                    bSuccess = false;
                }
                // Also runs on success: if any interface call left text in strErrorInfo, that text
                // is logged as an error even when bSuccess is true.
                if (!string.IsNullOrEmpty(strErrorInfo))
                {
                    NovelLog.WriteLog(Log4NetLevel.Error, "NovelMedicalStation", "NovelSPECTAcqDefine",
                        "Save DICOM param failed, AcqType: {0}, InterfaceResMsg: {1}", typeof(T), strErrorInfo);
                }
            }
            catch (Exception ex)
            {
                // Exceptions from configuration reads, helpers or the interface end here.
                // strErrorInfo is logged next to the exception message so the last interface text
                // is kept.
                NovelLog.WriteLog(Log4NetLevel.Error, "NovelMedicalStation", "NovelSPECTAcqDefine",
                    "Save DICOM param failed, AcqType: {0}, error: {1}, InterfaceResMsg: {2}", typeof(T), ex.Message, strErrorInfo);
                bSuccess = false;
            }
            return bSuccess;
        }

        /// <summary>
        /// 保存dicom文件
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="DICOMParamType"></param>
        /// <param name="novelDICOMInfo"></param>
        /// <returns></returns>
        public bool SetSaveMultiDICOMParam<T>(T DICOMParamType, NovelDICOMInfo novelDICOMInfo)
        {
            // Saves a tomographic acquisition through SetANDSaveDcmFile, which takes the
            // acquisition record, the image folder and the output folder in one call. Unlike
            // SetSaveDICOMParam, it accepts only an object whose runtime type is exactly
            // NovelTomoScanParam. It needs the image folder to exist and hold files before
            // anything runs, and it calls neither SetDcmData nor SaveDcmFile.
            bool bSuccess = true;
            string strErrorInfo = "";
            // Any one of these seven conditions returns false before the try block. A gated tomo
            // object, or any other scan type, fails the last test.
            if ((null == DICOMParamType) ||
                (null == novelDICOMInfo.CurrentScanParam) ||
                (null == novelDICOMInfo.CurrentRegist) ||
                (null == novelDICOMInfo.strAcqImagePath) ||
                (!Directory.Exists(novelDICOMInfo.strAcqImagePath)) ||
                (0 >= Directory.EnumerateFiles(novelDICOMInfo.strAcqImagePath).ToList().Count) ||
                (typeof(NovelTomoScanParam) != DICOMParamType.GetType()))
            {
                // The logged list names only the null inputs. A missing or empty folder, or a
                // wrong type, therefore produces a message whose list is empty.
                string sErrorInfo = "";
                sErrorInfo += (null == DICOMParamType ? "Dicom param," : "");
                sErrorInfo += (null == novelDICOMInfo.CurrentScanParam ? "scan param," : "");
                sErrorInfo += (null == novelDICOMInfo.CurrentRegist ? "regist param," : "");
                sErrorInfo += (null == novelDICOMInfo.strAcqImagePath ? "image path," : "");
                NovelLog.WriteLog(Log4NetLevel.Error, "NovelMedicalStation", "NovelSPECTAcqDefine",
                    "Save dicom file failed, type is: {0}, error: {1} is null.", typeof(T).Name, sErrorInfo);
                return false;
            }
            try
            {
                //处理采集结果扫描时间为空的情况
                if (string.IsNullOrEmpty(novelDICOMInfo.strAcquisitionDate))
                {
                    // Same date and time filling as in SetSaveDICOMParam, because the tomo
                    // acquisition helper reads both values.
                    novelDICOMInfo.strAcquisitionDate = (DateTime.Now).ToString("yyyyMMdd");
                    NovelLog.WriteLog(Log4NetLevel.Error, "NovelMedicalStation", "SetSaveDICOMParam",
                        "error strAcquisitionDate is null, but can save DICOM", typeof(T).Name, strErrorInfo);
                }
                if (string.IsNullOrEmpty(novelDICOMInfo.strAcquisitionTime))
                {
                    novelDICOMInfo.strAcquisitionTime = (DateTime.Now).ToString("HHmmss.FFF");
                    NovelLog.WriteLog(Log4NetLevel.Error, "NovelMedicalStation", "SetSaveDICOMParam",
                        "error strAcquisitionTime is null, but can save DICOM", typeof(T).Name, strErrorInfo);
                }

                //根据位置数据修正table高度
                if ((null != novelDICOMInfo.FramePosList) && (0 < novelDICOMInfo.FramePosList.Count))
                {
                    if (null != novelDICOMInfo.CurrentScanParam.ScanLocationParam)
                    {
                        if ((null != novelDICOMInfo.FramePosList[0]) && (null != novelDICOMInfo.FramePosList[0].StAcqPos))
                        {
                            if (0 <= novelDICOMInfo.FramePosList[0].StAcqPos.FTableHeight)
                            {
                                double dCenterHeight = NovelMedicalPlatformConfig.Instance().GetConfigValueDouble(@"SystemConfig\ScanConfig\CenterHeight");
                                // Same table height rule as in SetSaveDICOMParam: centre height
                                // minus the first frame's table height, times 10, cut to long.
                                novelDICOMInfo.CurrentScanParam.ScanLocationParam.NTableHeight = (long)((dCenterHeight - novelDICOMInfo.FramePosList[0].StAcqPos.FTableHeight) * 10);
                            }
                        }
                    }
                }

                //创建保存文件接口
                INovelSaveDcmFileFactory factory = new NovelSaveDcmNMFactory();
                INovelSaveDcmFile SaveDcmFile = null;
                // The type test in the precondition means this branch is always taken. SaveDcmFile
                // is therefore set here, or the method returns false when the factory gives null.
                if (typeof(NovelTomoScanParam) == DICOMParamType.GetType())
                {
                    SaveDcmFile = factory.CreateNovelSaveDcmFile(DicomFileAPI.NOVEL_IMAGE_TYPE.NOVEL_TOMO);
                    if (null == SaveDcmFile) 
                    {
                        NovelLog.WriteLog(Log4NetLevel.Error, "NovelMedicalStation", "NovelSPECTAcqDefine",
                            "Save dicom file failed, type is: {0}, error: can not create the interface to save file.", typeof(T).Name);
                        return false;
                    } 
                }
                NovelLog.WriteLog(Log4NetLevel.Success, "NovelMedicalStation", "NovelSPECTAcqDefine",
                    "Create save dcm file interface, type is: {0}.", typeof(T).Name);
                //设置DB访问方式
                string sqlConnectString = NovelMedicalPlatformConfig.Instance().GetAttributeValue(@"SystemConfig\ACQDB", @"ConnectString");
                // From here the patient and study steps mirror SetSaveDICOMParam, each returning
                // false at the first failed Set* call.
                SaveDcmFile.SetDataAccessInfo(m_sqlType, sqlConnectString);
                // 设置患者基本信息
                PatientInfo _patientInfo = new PatientInfo();
                //获取注册信息
                ConfigPatientInfo(_patientInfo, novelDICOMInfo.CurrentRegist);
                NovelLog.WriteLog(Log4NetLevel.Success, "NovelMedicalStation", "NovelSPECTAcqDefine",
                    "Config patient info successed.");
                bSuccess = SaveDcmFile.SetPatientInfo(_patientInfo, ref strErrorInfo, false);
                if (!bSuccess)
                {
                    NovelLog.WriteLog(Log4NetLevel.Error, "NovelMedicalStation", "NovelSPECTAcqDefine",
                        "Save patient info to dicom file failed, type is: {0}, error: {1}.", typeof(T).Name, strErrorInfo);
                    return bSuccess;
                }
                NovelLog.WriteLog(Log4NetLevel.Success, "NovelMedicalStation", "NovelSPECTAcqDefine",
                    "Save patient info successed.");
                // 设置检查基本信息
                StudyInfo _studyInfo = new StudyInfo();
                ConfigStudyInfo(_studyInfo, novelDICOMInfo.CurrentRegist);
                NovelLog.WriteLog(Log4NetLevel.Success, "NovelMedicalStation", "NovelSPECTAcqDefine",
                    "Config study info successed.");
                bSuccess = SaveDcmFile.SetStudyInfo(_studyInfo, ref strErrorInfo, false);
                if (!bSuccess)
                {
                    NovelLog.WriteLog(Log4NetLevel.Error, "NovelMedicalStation", "NovelSPECTAcqDefine",
                        "Save study info to dicom file failed, type is: {0}, error: {1}.", typeof(T).Name, strErrorInfo);
                    return bSuccess;
                }
                NovelLog.WriteLog(Log4NetLevel.Success, "NovelMedicalStation", "NovelSPECTAcqDefine",
                    "Save study info successed.");

                //根据采集参数条件选择不同的保存接口进行保存。
                NovelGeneralScanParam genenralScanParam = null;
                // The exact type test already rules out null here; the check keeps the cast
                // guarded before genenralScanParam is read.
                NovelTomoScanParam tomoParam = DICOMParamType as NovelTomoScanParam;
                if (null == tomoParam)
                {
                    return false;
                }
                genenralScanParam = tomoParam.genenralScanParam;
                //获取探测器扫描参数信息
                NovelSaveDcmFileAPI.SeriesInfo _seriesInfo = new NovelSaveDcmFileAPI.SeriesInfo();
                ConfigSeriesInfo_Tomo(tomoParam, _seriesInfo, novelDICOMInfo.CurrentRegist);
                NovelLog.WriteLog(Log4NetLevel.Success, "NovelMedicalStation", "NovelSPECTAcqDefine",
                    "Config series info of TOMO successed.");
                bSuccess = SaveDcmFile.SetSeriesInfo(_seriesInfo, ref strErrorInfo, false);
                if (!bSuccess)
                {
                    NovelLog.WriteLog(Log4NetLevel.Error, "NovelMedicalStation", "NovelSPECTAcqDefine",
                        "Save TOMO series info to dicom file failed, type is: {0}, error: {1}.", typeof(T).Name, strErrorInfo);
                    return bSuccess;
                }
                NovelLog.WriteLog(Log4NetLevel.Success, "NovelMedicalStation", "NovelSPECTAcqDefine",
                    "Save series info of TOMO successed.");
                //获取成像采集信息
                NovelSaveDcmFileAPI.AcqParamInfo _acqParamInfo = new NovelSaveDcmFileAPI.AcqParamInfo();
                // Passing false leaves gating data out of the acquisition record.
                ConfigAcqParamInfo_Tomo(ref _acqParamInfo, tomoParam, novelDICOMInfo, false);
                NovelLog.WriteLog(Log4NetLevel.Success, "NovelMedicalStation", "NovelSPECTAcqDefine",
                    "Config acquire info of TOMO successed.");
                bSuccess = SaveDcmFile.SetAcqParamInfo(_acqParamInfo, ref strErrorInfo, false);
                if (!bSuccess)
                {
                    NovelLog.WriteLog(Log4NetLevel.Error, "NovelMedicalStation", "NovelSPECTAcqDefine",
                        "Save TOMO acquire info to dicom file failed, type is: {0}, error: {1}.", typeof(T).Name, strErrorInfo);
                    return bSuccess;
                }
                NovelLog.WriteLog(Log4NetLevel.Success, "NovelMedicalStation", "NovelSPECTAcqDefine",
                    "Save acquire info of TOMO successed.");
                AdminRecordInfo _adminRecordInfo = new AdminRecordInfo();
                // The administration record takes its drug lists from the tomo object's general
                // parameters, read just above.
                ConfigAdminRecordInfo(ref _adminRecordInfo, novelDICOMInfo, genenralScanParam);
                NovelLog.WriteLog(Log4NetLevel.Success, "NovelMedicalStation", "NovelSPECTAcqDefine",
                    "Config admin record info successed.");
                bSuccess = SaveDcmFile.SetAdminRecordInfo(_adminRecordInfo, ref strErrorInfo, false);
                if (!bSuccess)
                {
                    NovelLog.WriteLog(Log4NetLevel.Error, "NovelMedicalStation", "NovelSPECTAcqDefine",
                        "Save TOMO series info to dicom file failed, type is: {0}, error: {1}.", typeof(T).Name, strErrorInfo);
                    return bSuccess;
                }
                NovelLog.WriteLog(Log4NetLevel.Success, "NovelMedicalStation", "NovelSPECTAcqDefine",
                    "Save series info of TOMO successed.");
                //保存入库并生成DICOM文件
                string outPutPath = NovelMedicalPlatformConfig.Instance().GetConfigValue(@"SystemConfig\DICOMOutPutPath");
                //保存文件
                if (!string.IsNullOrEmpty(outPutPath))
                {
                    // When the configured output path is empty, no folder is created and the empty
                    // string is still passed on to SetANDSaveDcmFile.
                    if (!Directory.Exists(outPutPath))
                    {
                        Directory.CreateDirectory(outPutPath);
                    }
                }
                List<string> acqImageFileLists = new List<string>();
                string set3DName = "";
                // acqImageFileLists and set3DName are passed by ref for the interface to fill. The
                // result of this call becomes the method's result, and a failure is only logged.
                bSuccess = SaveDcmFile.SetANDSaveDcmFile(_acqParamInfo, novelDICOMInfo.strAcqImagePath, outPutPath, ref acqImageFileLists, ref set3DName, false);        //首先设置3维图像数据
                if (!bSuccess)
                {
                    NovelLog.WriteLog(Log4NetLevel.Error, "NovelMedicalStation", "NovelSPECTAcqDefine",
                        "Save DICOM param failed, AcqType: {0}, InterfaceResMsg: {1}", typeof(T), strErrorInfo);
                }
            }
            catch (Exception ex)
            {
                NovelLog.WriteLog(Log4NetLevel.Error, "NovelMedicalStation", "NovelSPECTAcqDefine",
                    "Save DICOM param failed, AcqType: {0}, error: {1}, InterfaceResMsg: {2}", typeof(T), ex.Message, strErrorInfo);
                bSuccess = false;
            }
            return bSuccess;
        }
        /// <summary>
        /// 保存管理员参数信息
        /// </summary>
        /// <param name="_adminRecordInfo"></param>
        /// <param name="novelDICOMInfo"></param>
        /// <param name="genenralScanParam"></param>
        private void ConfigAdminRecordInfo(ref NovelSaveDcmFileAPI.AdminRecordInfo _adminRecordInfo, NovelDICOMInfo novelDICOMInfo, NovelGeneralScanParam genenralScanParam)
        {
            //转换数据格式
            List<RadiopharmaceuticalInfo> tempRadiopharmaceuticalInfoList = new List<RadiopharmaceuticalInfo>();
            // Converts each medicinal entry and each intervention drug entry of genenralScanParam
            // into one info item, keeps list order, and stores both results as arrays; empty lists
            // give empty arrays. It also writes a collimator-based label into EnergyRange.
            List<InterventionDrugInfo> tempInterventionDrugInfoList = new List<InterventionDrugInfo>();
            foreach (NovelGeneralScanParam.MedicinalParam medicinalParam in genenralScanParam.medicinalParamList)
            {
                RadiopharmaceuticalInfo tempRadiopharmaceuticalInfo = new RadiopharmaceuticalInfo();
                tempRadiopharmaceuticalInfo.Radiopharmaceutical = medicinalParam.strMedicinalName;
                tempRadiopharmaceuticalInfo.RadiopharmaceuticalRoute = medicinalParam.strRadiopharmaceuticalRoute;
                tempRadiopharmaceuticalInfo.RadiopharmaceuticalVolume = medicinalParam.fRadiopharmaceuticalVolume.ToString();
                // The injection time is formatted with the "G" pattern of the current culture
                // (short date plus long time). The same text is used as both the start and the
                // stop time.
                tempRadiopharmaceuticalInfo.RadiopharmaceuticalStartTime = medicinalParam.tmInjectionTime.ToString("G");
                tempRadiopharmaceuticalInfo.RadiopharmaceuticalStopTime = tempRadiopharmaceuticalInfo.RadiopharmaceuticalStartTime;
                // The total dose comes from GetRadionuclideDose on the entry and is stored as
                // text.
                tempRadiopharmaceuticalInfo.RadionuclideTotalDose = medicinalParam.GetRadionuclideDose().ToString();
                tempRadiopharmaceuticalInfoList.Add(tempRadiopharmaceuticalInfo);
            }
            foreach (NovelGeneralScanParam.InterventionDrugParam interventionDrugParam in genenralScanParam.interventionDrugParamList)
            {
                InterventionDrugInfo tempInterventionDrugInfo = new InterventionDrugInfo();
                tempInterventionDrugInfo.InterventionDrugName = interventionDrugParam.strInterventionDrugName;
                tempInterventionDrugInfo.InterventionDrugStartTime = interventionDrugParam.tmInterventionDrugTime.ToString("G");
                tempInterventionDrugInfo.InterventionDrugStopTime = tempInterventionDrugInfo.InterventionDrugStartTime;
                // Dose and start time are written the same way as for the radiopharmaceuticals,
                // and the stop time again repeats the start time.
                tempInterventionDrugInfo.InterventionDrugDose = interventionDrugParam.fInterventionDrugDose.ToString();
                tempInterventionDrugInfoList.Add(tempInterventionDrugInfo);
            }
            _adminRecordInfo.interventionDrugInfo = tempInterventionDrugInfoList.ToArray();
            _adminRecordInfo.radiopharmaceuticalInfo = tempRadiopharmaceuticalInfoList.ToArray();

            // The label depends only on the collimator name in the current scan parameters. A name
            // starting with "H" gives "HE_Calibration"; any other name, empty or null, keeps
            // "LE_Calibration". DetImageParam must be non-null for this check to run.
            string sCollimator = "LE_Calibration";
            if (!string.IsNullOrEmpty(novelDICOMInfo.CurrentScanParam.DetImageParam.StrCollName) && novelDICOMInfo.CurrentScanParam.DetImageParam.StrCollName.StartsWith("H"))
            {
                sCollimator = "HE_Calibration";
            }
            _adminRecordInfo.EnergyRange = sCollimator;
        }
        /// <summary>
        /// 配置探测器扫描系列信息
        /// </summary>
        /// <param name="staticParam"></param>
        /// <param name="_seriesInfo"></param>
        /// <param name="currentRegist"></param>
        private void ConfigSeriesInfo_Static(NovelStaticScanParam staticParam, NovelSaveDcmFileAPI.SeriesInfo _seriesInfo, NovelDBDefine.DTO.Scan.RegisterDTO currentRegist)
        {
            // Series date and time are read from the clock when the record is built, not from the
            // acquisition time in NovelDICOMInfo. Every series helper in this class fills these
            // same fields in the same way from its own parameter type.
            _seriesInfo.SeriesDate = (DateTime.Now).ToString("yyyyMMdd");
            _seriesInfo.SeriesTime = (DateTime.Now).ToString("HHmmss.FFF");
            _seriesInfo.SeriesDescription = staticParam.genenralScanParam.strSeriesName;
            string OperatorsName = staticParam.genenralScanParam.strOperatorName;
            // A non-null operator name is replaced by the first entry of TotalPingYin when that
            // list has entries; otherwise the text is kept as given.
            if (null != OperatorsName
                && 0 < PinYinConverterHelp.GetTotalPingYin(staticParam.genenralScanParam.strOperatorName).TotalPingYin.Count)
            {
                OperatorsName = PinYinConverterHelp.GetTotalPingYin(staticParam.genenralScanParam.strOperatorName).TotalPingYin[0];
            }
            // The array is set only for a non-null, non-empty name. A null or empty name leaves
            // OperatorsName null, which the other series helpers reach through an explicit null
            // branch.
            _seriesInfo.OperatorsName = (null != staticParam.genenralScanParam.strOperatorName && "" != staticParam.genenralScanParam.strOperatorName) 
                ? new string[] { OperatorsName } 
                : null;
            // Body part names outside the fixed table in ConvertScanPart become an empty string.
            _seriesInfo.BodyPartExamined = ConvertScanPart(staticParam.genenralScanParam.strBodyPart);
            _seriesInfo.ProtocolName = currentRegist.CheckInfo.ProtocolName;
            // Position and orientation pairs that GetPatientPosition does not list leave
            // PatientPosition null.
            _seriesInfo.PatientPosition = GetPatientPosition(staticParam.locationScanParam.ePatientPosType, staticParam.locationScanParam.ePatientOrienType);
            // GetSeriesNumber and GetStudyNumber each return 1, so every series built in this
            // class passes 1 and 1 to CreateSeriesInstanceUID.
            _seriesInfo.SeriesNumber = GetSeriesNumber();
            UInt32 nStudyNumber = GetStudyNumber();
            _seriesInfo.SeriesInstanceUID = UIDHelper.CreateSeriesInstanceUID(nStudyNumber, _seriesInfo.SeriesNumber);
        }
        /// <summary>
        /// 配置静态成像采集信息
        /// </summary>
        /// <param name="_acqParamInfo"></param>
        /// <param name="staticParam"></param>
        /// <param name="novelDICOMInfo"></param>
        private void ConfigAcqParamInfo_Static(ref NovelSaveDcmFileAPI.AcqParamInfo _acqParamInfo, NovelStaticScanParam staticParam, NovelDICOMInfo novelDICOMInfo)
        {
            // Fills the acquisition record for a static scan from NovelDICOMInfo and the static
            // parameters. ScanParmInfo receives CurrentScanParam, including any table height
            // written earlier in SetSaveDICOMParam.
            _acqParamInfo.ScanParmInfo = novelDICOMInfo.CurrentScanParam;
            _acqParamInfo.AcquisitionNumber = novelDICOMInfo.ulAcquisitionNumber.ToString();
            _acqParamInfo.ActualFrameDuration = novelDICOMInfo.ulAcqTotalTime.ToString();
            // The "r" round-trip format writes the float so that it parses back to the same value;
            // the gamma count below uses it too.
            _acqParamInfo.CountRate = novelDICOMInfo.fMaxCountingRate.ToString("r");
            // nTableTraverse is divided by 10 as a double and formatted with the current culture,
            // so 125 becomes "12.5".
            _acqParamInfo.TableTraverse = ((double)staticParam.locationScanParam.nTableTraverse / 10).ToString();
            // The same three correction codes are written for every scan type in this class.
            _acqParamInfo.CorrectedImage = new string[] { "UNIF", "NRGY", "LIN" };
            _acqParamInfo.AcquisitionDate = novelDICOMInfo.strAcquisitionDate;
            _acqParamInfo.AcquisitionTime = novelDICOMInfo.strAcquisitionTime;
            // A plain concatenation with no separator: the eight-digit date followed directly by
            // the HHmmss.FFF time.
            _acqParamInfo.AcquisitionDateTime = novelDICOMInfo.strAcquisitionDate + novelDICOMInfo.strAcquisitionTime;
            _acqParamInfo.CountsAccumulated = novelDICOMInfo.dTotalGammaCount.ToString("r");
            // NovelAcqInfo and its three lists are created fresh, so earlier content in the record
            // is replaced. ConfigCurveInfo, called next, appends its items to listCurveItemSQ.
            _acqParamInfo.NovelAcqInfo = new DicomFileAPI.NovelAcqModuleInfo();
            _acqParamInfo.NovelAcqInfo.listNMAcqAngleItemSQ = new List<DicomFileAPI.NMAcqAngleInfoItem>();
            _acqParamInfo.NovelAcqInfo.listRoiItemSQ = new List<DicomFileAPI.RoiInfoItem>();
            _acqParamInfo.NovelAcqInfo.listCurveItemSQ = new List<DicomFileAPI.CurveInfoItem>();
            //配置曲线数据
            ConfigCurveInfo(ref _acqParamInfo, novelDICOMInfo);
            //配置探测器和能量窗信息
            DicomFileAPI.NovelAcqDetEnergyImageParams novelAcqDetEnergyImageParams = new DicomFileAPI.NovelAcqDetEnergyImageParams();
            // Detector mode, contour flag, view names, energy session, rotation and pan values
            // come from the static location and detector parameters.
            ConfigNovelAcqDetEnergyImageParam(ref novelAcqDetEnergyImageParams, staticParam.locationScanParam, staticParam.detectorImageParam);
            _acqParamInfo.NovelAcqInfo.NovelAcqDetEnergyImageParams = novelAcqDetEnergyImageParams;
            //配置停止条件参数设置
            DicomFileAPI.NovelAcqStop_StaticParams novelAcqStop_StaticParams = new DicomFileAPI.NovelAcqStop_StaticParams();
            // Stop criteria are filled for static scans only.
            ConfigStopParams_Static(ref novelAcqStop_StaticParams, staticParam.staticStopCriteria);
            _acqParamInfo.NovelAcqInfo.NovelAcqStop_StaticParams = novelAcqStop_StaticParams;
            //配置配准参数
            if (!string.IsNullOrEmpty(novelDICOMInfo.strNM2CTRegistrationMatrix))
            {
                // The comma-separated matrix text is stored as split, one string per element,
                // without parsing or counting; "1,0,0" becomes three entries. Split always returns
                // at least one element, so the guard below holds whenever this line runs.
                string[] strMatrixNM2CT = novelDICOMInfo.strNM2CTRegistrationMatrix.Split(',');
                if ((null != strMatrixNM2CT) && (0 < strMatrixNM2CT.Length))
                {
                    _acqParamInfo.NovelAcqInfo.RegistrationMatrix = strMatrixNM2CT;
                }
            }
            //配置采集角度信息
            foreach (var item in novelDICOMInfo.FramePosList)
            {
                DicomFileAPI.NMAcqAngleInfoItem stAcqAngleItem = new DicomFileAPI.NMAcqAngleInfoItem();
                stAcqAngleItem.R = item.StAcqPos.FGantryPos.ToString("r");	//探测器角度
                stAcqAngleItem.TableHeight = item.StAcqPos.FTableHeight.ToString("r"); //床面高度
                stAcqAngleItem.X1 = item.StAcqPos.FX1Pos.ToString("r");
                stAcqAngleItem.X2 = item.StAcqPos.FX2Pos.ToString("r");
                stAcqAngleItem.Y1 = item.StAcqPos.FY1Pos.ToString("r");
                stAcqAngleItem.Y2 = item.StAcqPos.FY2Pos.ToString("r");
                stAcqAngleItem.A1 = item.StAcqPos.FA1Pos.ToString("r");
                stAcqAngleItem.A2 = item.StAcqPos.FA2Pos.ToString("r");
                stAcqAngleItem.ZLowerTable = item.StAcqPos.FTableUnderPos.ToString("r");
                stAcqAngleItem.ZUpperTable = item.StAcqPos.FTableUpperPos.ToString("r");
                _acqParamInfo.NovelAcqInfo.listNMAcqAngleItemSQ.Add(stAcqAngleItem);
            }
            // A null radial list becomes a single "0" entry; an empty list stays an empty array.
            if (null != novelDICOMInfo.RadialPositionList)
            {
                _acqParamInfo.RadialPosition = novelDICOMInfo.RadialPositionList.ToArray();             //探头角度 R轴
            }
            else
            {
                _acqParamInfo.RadialPosition = new string[] { "0" };
            }
            // Image position is set only when the list has entries. The dynamic, calibration,
            // gated and whole-body helpers instead copy a non-null empty list as an empty array.
            if (null != novelDICOMInfo.ImagePositionPatientList && 0 < novelDICOMInfo.ImagePositionPatientList.Count)
            {
                _acqParamInfo.ImagePositionPatient = novelDICOMInfo.ImagePositionPatientList.ToArray();//图像位置 扫描图的ROI区框选
            }
            if(null != novelDICOMInfo.ImageOrientationPatient)
            {
                _acqParamInfo.ImageOrientationPatient = novelDICOMInfo.ImageOrientationPatient.ToArray();
            }
        }
        /// <summary>
        /// 配置探测器扫描系列信息
        /// </summary>
        /// <param name="dynamicParam"></param>
        /// <param name="_seriesInfo"></param>
        /// <param name="currentRegist"></param>
        private void ConfigSeriesInfo_Dynamic(NovelDynamicScanParam dynamicParam, NovelSaveDcmFileAPI.SeriesInfo _seriesInfo, NovelDBDefine.DTO.Scan.RegisterDTO currentRegist)
        {
            // Same series fields as the static helper. The non-null test on the operator name is
            // nested rather than combined, with the same outcome.
            _seriesInfo.SeriesDate = (DateTime.Now).ToString("yyyyMMdd");
            _seriesInfo.SeriesTime = (DateTime.Now).ToString("HHmmss.FFF");
            _seriesInfo.SeriesDescription = dynamicParam.genenralScanParam.strSeriesName;
            string OperatorsName = dynamicParam.genenralScanParam.strOperatorName;
            if (null != OperatorsName)
            {
                if(0 < PinYinConverterHelp.GetTotalPingYin(OperatorsName).TotalPingYin.Count)
                {
                    OperatorsName = PinYinConverterHelp.GetTotalPingYin(OperatorsName).TotalPingYin[0];
                }
                _seriesInfo.OperatorsName = (null != dynamicParam.genenralScanParam.strOperatorName && "" != dynamicParam.genenralScanParam.strOperatorName) 
                    ? new string[] { OperatorsName } 
                    : null;
            }
            else
            {
                _seriesInfo.OperatorsName = null;
            }
            _seriesInfo.BodyPartExamined = ConvertScanPart(dynamicParam.genenralScanParam.strBodyPart);
            _seriesInfo.ProtocolName = currentRegist.CheckInfo.ProtocolName;
            _seriesInfo.PatientPosition = GetPatientPosition(dynamicParam.locationScanParam.ePatientPosType, dynamicParam.locationScanParam.ePatientOrienType);
            _seriesInfo.SeriesNumber = GetSeriesNumber();
            UInt32 nStudyNumber = GetStudyNumber();
            _seriesInfo.SeriesInstanceUID = UIDHelper.CreateSeriesInstanceUID(nStudyNumber, _seriesInfo.SeriesNumber);
        }
        /// <summary>
        /// 配置动态成像采集信息
        /// </summary>
        /// <param name="_acqParamInfo"></param>
        /// <param name="dynamicParam"></param>
        /// <param name="novelDICOMInfo"></param>
        private void ConfigAcqParamInfo_Dynamic(ref NovelSaveDcmFileAPI.AcqParamInfo _acqParamInfo, NovelDynamicScanParam dynamicParam, NovelDICOMInfo novelDICOMInfo)
        {
            // Same base fields as the static helper, without stop criteria and without a
            // registration matrix.
            _acqParamInfo.ScanParmInfo = novelDICOMInfo.CurrentScanParam;
            _acqParamInfo.AcquisitionNumber = novelDICOMInfo.ulAcquisitionNumber.ToString();
            _acqParamInfo.ActualFrameDuration = novelDICOMInfo.ulAcqTotalTime.ToString();
            _acqParamInfo.CountRate = novelDICOMInfo.fMaxCountingRate.ToString("r");
            _acqParamInfo.TableTraverse = ((double)dynamicParam.locationScanParam.nTableTraverse / 10).ToString();
            _acqParamInfo.CorrectedImage = new string[] { "UNIF", "NRGY", "LIN" };
            _acqParamInfo.AcquisitionDate = novelDICOMInfo.strAcquisitionDate;
            _acqParamInfo.AcquisitionTime = novelDICOMInfo.strAcquisitionTime;
            _acqParamInfo.AcquisitionDateTime = novelDICOMInfo.strAcquisitionDate + novelDICOMInfo.strAcquisitionTime;
            _acqParamInfo.CountsAccumulated = novelDICOMInfo.dTotalGammaCount.ToString("r");
            _acqParamInfo.NovelAcqInfo = new DicomFileAPI.NovelAcqModuleInfo();
            _acqParamInfo.NovelAcqInfo.listNMAcqAngleItemSQ = new List<DicomFileAPI.NMAcqAngleInfoItem>();
            _acqParamInfo.NovelAcqInfo.listRoiItemSQ = new List<DicomFileAPI.RoiInfoItem>();
            _acqParamInfo.NovelAcqInfo.listCurveItemSQ = new List<DicomFileAPI.CurveInfoItem>();
            //配置曲线数据
            ConfigCurveInfo(ref _acqParamInfo, novelDICOMInfo);
            //配置探测器和能量窗信息
            DicomFileAPI.NovelAcqDetEnergyImageParams novelAcqDetEnergyImageParams = new DicomFileAPI.NovelAcqDetEnergyImageParams();
            // Uses the dynamic parameter's own location and detector settings.
            ConfigNovelAcqDetEnergyImageParam(ref novelAcqDetEnergyImageParams, dynamicParam.locationScanParam, dynamicParam.detectorImageParam);
            _acqParamInfo.NovelAcqInfo.NovelAcqDetEnergyImageParams = novelAcqDetEnergyImageParams;

            //配置采集角度信息
            foreach (var item in novelDICOMInfo.FramePosList)
            {
                // The list grows by one item per entry in FramePosList; nothing here limits its
                // length for scans with many frames.
                DicomFileAPI.NMAcqAngleInfoItem stAcqAngleItem = new DicomFileAPI.NMAcqAngleInfoItem();
                stAcqAngleItem.R = item.StAcqPos.FGantryPos.ToString("r");	//探测器角度
                stAcqAngleItem.TableHeight = item.StAcqPos.FTableHeight.ToString("r"); //床面高度
                stAcqAngleItem.X1 = item.StAcqPos.FX1Pos.ToString("r");
                stAcqAngleItem.X2 = item.StAcqPos.FX2Pos.ToString("r");
                stAcqAngleItem.Y1 = item.StAcqPos.FY1Pos.ToString("r");
                stAcqAngleItem.Y2 = item.StAcqPos.FY2Pos.ToString("r");
                stAcqAngleItem.A1 = item.StAcqPos.FA1Pos.ToString("r");
                stAcqAngleItem.A2 = item.StAcqPos.FA2Pos.ToString("r");
                stAcqAngleItem.ZLowerTable = item.StAcqPos.FTableUnderPos.ToString("r");
                stAcqAngleItem.ZUpperTable = item.StAcqPos.FTableUpperPos.ToString("r");
                _acqParamInfo.NovelAcqInfo.listNMAcqAngleItemSQ.Add(stAcqAngleItem);
            }
            if (null != novelDICOMInfo.RadialPositionList)
            {
                _acqParamInfo.RadialPosition = novelDICOMInfo.RadialPositionList.ToArray();             //探头角度 R轴
            }
            else
            {
                _acqParamInfo.RadialPosition = new string[] { "0" };
            }
            // Unlike the static helper, a non-null but empty position list is copied here as an
            // empty array.
            if (null != novelDICOMInfo.ImagePositionPatientList)
            {
                _acqParamInfo.ImagePositionPatient = novelDICOMInfo.ImagePositionPatientList.ToArray();//图像位置 扫描图的ROI区框选
            }
            if (null != novelDICOMInfo.ImageOrientationPatient)
            {
                _acqParamInfo.ImageOrientationPatient = novelDICOMInfo.ImageOrientationPatient.ToArray();
            }
        }
        /// <summary>
        /// 配置探测器扫描系列信息
        /// </summary>
        /// <param name="calibrationParam"></param>
        /// <param name="_seriesInfo"></param>
        /// <param name="currentRegist"></param>
        private void ConfigSeriesInfo_MPHCalibration(NovelMPHCalibrationScanParam calibrationParam, NovelSaveDcmFileAPI.SeriesInfo _seriesInfo, NovelDBDefine.DTO.Scan.RegisterDTO currentRegist)
        {
            // Series record for a calibration scan, built from the calibration parameter's general
            // and location settings like the other scan types.
            _seriesInfo.SeriesDate = (DateTime.Now).ToString("yyyyMMdd");
            _seriesInfo.SeriesTime = (DateTime.Now).ToString("HHmmss.FFF");
            _seriesInfo.SeriesDescription = calibrationParam.genenralScanParam.strSeriesName;
            string OperatorsName = calibrationParam.genenralScanParam.strOperatorName;
            if (null != OperatorsName)
            {
                if (0 < PinYinConverterHelp.GetTotalPingYin(OperatorsName).TotalPingYin.Count)
                {
                    OperatorsName = PinYinConverterHelp.GetTotalPingYin(OperatorsName).TotalPingYin[0];
                }
                _seriesInfo.OperatorsName = (null != calibrationParam.genenralScanParam.strOperatorName && "" != calibrationParam.genenralScanParam.strOperatorName)
                    ? new string[] { OperatorsName }
                    : null;
            }
            else
            {
                _seriesInfo.OperatorsName = null;
            }
            _seriesInfo.BodyPartExamined = ConvertScanPart(calibrationParam.genenralScanParam.strBodyPart);
            _seriesInfo.ProtocolName = currentRegist.CheckInfo.ProtocolName;
            _seriesInfo.PatientPosition = GetPatientPosition(calibrationParam.locationScanParam.ePatientPosType, calibrationParam.locationScanParam.ePatientOrienType);
            _seriesInfo.SeriesNumber = GetSeriesNumber();
            UInt32 nStudyNumber = GetStudyNumber();
            _seriesInfo.SeriesInstanceUID = UIDHelper.CreateSeriesInstanceUID(nStudyNumber, _seriesInfo.SeriesNumber);
        }
        /// <summary>
        /// 配置探测器效率校准扫描成像采集信息
        /// </summary>
        /// <param name="_acqParamInfo"></param>
        /// <param name="MPHCalibrationParam"></param>
        /// <param name="novelDICOMInfo"></param>
        private void ConfigAcqParamInfo_MPHCalibration(ref NovelSaveDcmFileAPI.AcqParamInfo _acqParamInfo, NovelMPHCalibrationScanParam MPHCalibrationParam, NovelDICOMInfo novelDICOMInfo)
        {
            // Calibration acquisition record with the same base fields and geometry as the dynamic
            // helper. Detector settings come from the calibration parameter, and no stop criteria
            // or registration matrix are added.
            _acqParamInfo.ScanParmInfo = novelDICOMInfo.CurrentScanParam;
            _acqParamInfo.AcquisitionNumber = novelDICOMInfo.ulAcquisitionNumber.ToString();
            _acqParamInfo.ActualFrameDuration = novelDICOMInfo.ulAcqTotalTime.ToString();
            _acqParamInfo.CountRate = novelDICOMInfo.fMaxCountingRate.ToString("r");
            _acqParamInfo.TableTraverse = ((double)MPHCalibrationParam.locationScanParam.nTableTraverse / 10).ToString();
            _acqParamInfo.CorrectedImage = new string[] { "UNIF", "NRGY", "LIN" };
            _acqParamInfo.AcquisitionDate = novelDICOMInfo.strAcquisitionDate;
            _acqParamInfo.AcquisitionTime = novelDICOMInfo.strAcquisitionTime;
            _acqParamInfo.AcquisitionDateTime = novelDICOMInfo.strAcquisitionDate + novelDICOMInfo.strAcquisitionTime;
            _acqParamInfo.CountsAccumulated = novelDICOMInfo.dTotalGammaCount.ToString("r");
            //创建和初始化数据容器
            _acqParamInfo.NovelAcqInfo = new DicomFileAPI.NovelAcqModuleInfo();
            _acqParamInfo.NovelAcqInfo.listNMAcqAngleItemSQ = new List<DicomFileAPI.NMAcqAngleInfoItem>();
            _acqParamInfo.NovelAcqInfo.listRoiItemSQ = new List<DicomFileAPI.RoiInfoItem>();
            _acqParamInfo.NovelAcqInfo.listCurveItemSQ = new List<DicomFileAPI.CurveInfoItem>();
            //配置曲线数据
            ConfigCurveInfo(ref _acqParamInfo, novelDICOMInfo);
            //配置探测器和能量窗信息
            DicomFileAPI.NovelAcqDetEnergyImageParams novelAcqDetEnergyImageParams = new DicomFileAPI.NovelAcqDetEnergyImageParams();
            ConfigNovelAcqDetEnergyImageParam(ref novelAcqDetEnergyImageParams, MPHCalibrationParam.locationScanParam, MPHCalibrationParam.detectorImageParam);
            _acqParamInfo.NovelAcqInfo.NovelAcqDetEnergyImageParams = novelAcqDetEnergyImageParams;
            //配置采集角度信息
            foreach (var item in novelDICOMInfo.FramePosList)
            {
                DicomFileAPI.NMAcqAngleInfoItem stAcqAngleItem = new DicomFileAPI.NMAcqAngleInfoItem();
                stAcqAngleItem.R = item.StAcqPos.FGantryPos.ToString("r");	//探测器角度
                stAcqAngleItem.TableHeight = item.StAcqPos.FTableHeight.ToString("r"); //床面高度
                stAcqAngleItem.X1 = item.StAcqPos.FX1Pos.ToString("r");
                stAcqAngleItem.X2 = item.StAcqPos.FX2Pos.ToString("r");
                stAcqAngleItem.Y1 = item.StAcqPos.FY1Pos.ToString("r");
                stAcqAngleItem.Y2 = item.StAcqPos.FY2Pos.ToString("r");
                stAcqAngleItem.A1 = item.StAcqPos.FA1Pos.ToString("r");
                stAcqAngleItem.A2 = item.StAcqPos.FA2Pos.ToString("r");
                stAcqAngleItem.ZLowerTable = item.StAcqPos.FTableUnderPos.ToString("r");
                stAcqAngleItem.ZUpperTable = item.StAcqPos.FTableUpperPos.ToString("r");
                _acqParamInfo.NovelAcqInfo.listNMAcqAngleItemSQ.Add(stAcqAngleItem);
            }
            if (null != novelDICOMInfo.RadialPositionList)
            {
                _acqParamInfo.RadialPosition = novelDICOMInfo.RadialPositionList.ToArray();             //探头角度 R轴
            }
            else
            {
                _acqParamInfo.RadialPosition = new string[] { "0" };
            }
            if (null != novelDICOMInfo.ImagePositionPatientList)
            {
                _acqParamInfo.ImagePositionPatient = novelDICOMInfo.ImagePositionPatientList.ToArray();//图像位置 扫描图的ROI区框选
            }
            if (null != novelDICOMInfo.ImageOrientationPatient)
            {
                _acqParamInfo.ImageOrientationPatient = novelDICOMInfo.ImageOrientationPatient.ToArray();
            }

        }
        /// <summary>
        /// 配置探测器扫描系列信息
        /// </summary>
        /// <param name="gatedParam"></param>
        /// <param name="_seriesInfo"></param>
        /// <param name="currentRegist"></param>
        private void ConfigSeriesInfo_Gated(NovelGatedScanParam gatedParam, NovelSaveDcmFileAPI.SeriesInfo _seriesInfo, NovelDBDefine.DTO.Scan.RegisterDTO currentRegist)
        {
            // Series record for gated scans, filled from gatedParam in the same way as for the
            // other types.
            _seriesInfo.SeriesDate = (DateTime.Now).ToString("yyyyMMdd");
            _seriesInfo.SeriesTime = (DateTime.Now).ToString("HHmmss.FFF");
            _seriesInfo.SeriesDescription = gatedParam.genenralScanParam.strSeriesName;
            string OperatorsName = gatedParam.genenralScanParam.strOperatorName;
            if (null != OperatorsName)
            {
                if (0 < PinYinConverterHelp.GetTotalPingYin(OperatorsName).TotalPingYin.Count)
                {
                    OperatorsName = PinYinConverterHelp.GetTotalPingYin(OperatorsName).TotalPingYin[0];
                }
                _seriesInfo.OperatorsName = (null != gatedParam.genenralScanParam.strOperatorName && "" != gatedParam.genenralScanParam.strOperatorName)
                    ? new string[] { OperatorsName }
                    : null;
            }
            else
            {
                _seriesInfo.OperatorsName = null;
            }
            _seriesInfo.BodyPartExamined = ConvertScanPart(gatedParam.genenralScanParam.strBodyPart);
            _seriesInfo.ProtocolName = currentRegist.CheckInfo.ProtocolName;
            _seriesInfo.PatientPosition = GetPatientPosition(gatedParam.locationScanParam.ePatientPosType, gatedParam.locationScanParam.ePatientOrienType);
            _seriesInfo.SeriesNumber = GetSeriesNumber();
            UInt32 nStudyNumber = GetStudyNumber();
            _seriesInfo.SeriesInstanceUID = UIDHelper.CreateSeriesInstanceUID(nStudyNumber, _seriesInfo.SeriesNumber);
        }
        /// <summary>
        /// 配置门控成像扫描成像采集信息
        /// </summary>
        /// <param name="_acqParamInfo"></param>
        /// <param name="gatedParam"></param>
        /// <param name="novelDICOMInfo"></param>
        private void ConfigAcqParamInfo_Gated(ref NovelSaveDcmFileAPI.AcqParamInfo _acqParamInfo, NovelGatedScanParam gatedParam, NovelDICOMInfo novelDICOMInfo)
        {
            // Gated acquisition record. After the shared base, curve, detector and geometry steps,
            // ConfigGatedInfo is called at the end to add time-slot and heartbeat data read from
            // the scan's stop criteria.
            _acqParamInfo.ScanParmInfo = novelDICOMInfo.CurrentScanParam;
            _acqParamInfo.AcquisitionNumber = novelDICOMInfo.ulAcquisitionNumber.ToString();
            _acqParamInfo.ActualFrameDuration = novelDICOMInfo.ulAcqTotalTime.ToString();
            _acqParamInfo.CountRate = novelDICOMInfo.fMaxCountingRate.ToString("r");
            _acqParamInfo.TableTraverse = ((double)gatedParam.locationScanParam.nTableTraverse / 10).ToString();
            _acqParamInfo.CorrectedImage = new string[] { "UNIF", "NRGY", "LIN" };
            _acqParamInfo.AcquisitionDate = novelDICOMInfo.strAcquisitionDate;
            _acqParamInfo.AcquisitionTime = novelDICOMInfo.strAcquisitionTime;
            _acqParamInfo.AcquisitionDateTime = novelDICOMInfo.strAcquisitionDate + novelDICOMInfo.strAcquisitionTime;
            _acqParamInfo.CountsAccumulated = novelDICOMInfo.dTotalGammaCount.ToString("r");
            //创建和初始化数据容器
            _acqParamInfo.NovelAcqInfo = new DicomFileAPI.NovelAcqModuleInfo();
            _acqParamInfo.NovelAcqInfo.listNMAcqAngleItemSQ = new List<DicomFileAPI.NMAcqAngleInfoItem>();
            _acqParamInfo.NovelAcqInfo.listRoiItemSQ = new List<DicomFileAPI.RoiInfoItem>();
            _acqParamInfo.NovelAcqInfo.listCurveItemSQ = new List<DicomFileAPI.CurveInfoItem>();
            //配置曲线数据
            ConfigCurveInfo(ref _acqParamInfo, novelDICOMInfo);
            //配置探测器和能量窗信息
            DicomFileAPI.NovelAcqDetEnergyImageParams novelAcqDetEnergyImageParams = new DicomFileAPI.NovelAcqDetEnergyImageParams();
            ConfigNovelAcqDetEnergyImageParam(ref novelAcqDetEnergyImageParams, gatedParam.locationScanParam, gatedParam.detectorImageParam);
            _acqParamInfo.NovelAcqInfo.NovelAcqDetEnergyImageParams = novelAcqDetEnergyImageParams;

            //配置采集角度信息
            foreach (var item in novelDICOMInfo.FramePosList)
            {
                DicomFileAPI.NMAcqAngleInfoItem stAcqAngleItem = new DicomFileAPI.NMAcqAngleInfoItem();
                stAcqAngleItem.R = item.StAcqPos.FGantryPos.ToString("r");	//探测器角度
                stAcqAngleItem.TableHeight = item.StAcqPos.FTableHeight.ToString("r"); //床面高度
                stAcqAngleItem.X1 = item.StAcqPos.FX1Pos.ToString("r");
                stAcqAngleItem.X2 = item.StAcqPos.FX2Pos.ToString("r");
                stAcqAngleItem.Y1 = item.StAcqPos.FY1Pos.ToString("r");
                stAcqAngleItem.Y2 = item.StAcqPos.FY2Pos.ToString("r");
                stAcqAngleItem.A1 = item.StAcqPos.FA1Pos.ToString("r");
                stAcqAngleItem.A2 = item.StAcqPos.FA2Pos.ToString("r");
                stAcqAngleItem.ZLowerTable = item.StAcqPos.FTableUnderPos.ToString("r");
                stAcqAngleItem.ZUpperTable = item.StAcqPos.FTableUpperPos.ToString("r");
                _acqParamInfo.NovelAcqInfo.listNMAcqAngleItemSQ.Add(stAcqAngleItem);
            }
            if (null != novelDICOMInfo.RadialPositionList)
            {
                _acqParamInfo.RadialPosition = novelDICOMInfo.RadialPositionList.ToArray();             //探头角度 R轴
            }
            else
            {
                _acqParamInfo.RadialPosition = new string[] { "0" };
            }
            if (null != novelDICOMInfo.ImagePositionPatientList)
            {
                _acqParamInfo.ImagePositionPatient = novelDICOMInfo.ImagePositionPatientList.ToArray();//图像位置 扫描图的ROI区框选
            }
            if (null != novelDICOMInfo.ImageOrientationPatient)
            {
                _acqParamInfo.ImageOrientationPatient = novelDICOMInfo.ImageOrientationPatient.ToArray();
            }
            //配置门控信息
            ConfigGatedInfo(ref _acqParamInfo, novelDICOMInfo);
        }
        /// <summary>
        /// 配置探测器扫描系列信息
        /// </summary>
        /// <param name="tomoParam"></param>
        /// <param name="_seriesInfo"></param>
        /// <param name="currentRegist"></param>
        private void ConfigSeriesInfo_Tomo(NovelTomoScanParam tomoParam, NovelSaveDcmFileAPI.SeriesInfo _seriesInfo, NovelDBDefine.DTO.Scan.RegisterDTO currentRegist)
        {
            // Used for both plain and gated tomo parameters, since a gated tomo object is accepted
            // as a NovelTomoScanParam.
            _seriesInfo.SeriesDate = (DateTime.Now).ToString("yyyyMMdd");
            _seriesInfo.SeriesTime = (DateTime.Now).ToString("HHmmss.FFF");
            _seriesInfo.SeriesDescription = tomoParam.genenralScanParam.strSeriesName;
            string OperatorsName = tomoParam.genenralScanParam.strOperatorName;
            if (null != OperatorsName)
            {
                if (0 < PinYinConverterHelp.GetTotalPingYin(OperatorsName).TotalPingYin.Count)
                {
                    OperatorsName = PinYinConverterHelp.GetTotalPingYin(OperatorsName).TotalPingYin[0];
                }
                _seriesInfo.OperatorsName = (null != tomoParam.genenralScanParam.strOperatorName && "" != tomoParam.genenralScanParam.strOperatorName)
                    ? new string[] { OperatorsName }
                    : null;
            }
            else
            {
                _seriesInfo.OperatorsName = null;
            }
            _seriesInfo.BodyPartExamined = ConvertScanPart(tomoParam.genenralScanParam.strBodyPart);
            _seriesInfo.ProtocolName = currentRegist.CheckInfo.ProtocolName;
            _seriesInfo.PatientPosition = GetPatientPosition(tomoParam.locationScanParam.ePatientPosType, tomoParam.locationScanParam.ePatientOrienType);
            _seriesInfo.SeriesNumber = GetSeriesNumber();
            UInt32 nStudyNumber = GetStudyNumber();
            _seriesInfo.SeriesInstanceUID = UIDHelper.CreateSeriesInstanceUID(nStudyNumber, _seriesInfo.SeriesNumber);
        }
        /// <summary>
        /// 配置断层成像扫描成像采集信息
        /// </summary>
        /// <param name="_acqParamInfo"></param>
        /// <param name="tomoParam"></param>
        /// <param name="novelDICOMInfo"></param>
        private void ConfigAcqParamInfo_Tomo(ref NovelSaveDcmFileAPI.AcqParamInfo _acqParamInfo, NovelTomoScanParam tomoParam, NovelDICOMInfo novelDICOMInfo, bool bIsGatedTomo)
        {
            // Tomo acquisition record, shared by plain and gated tomo saves. bIsGatedTomo decides
            // whether gating data is appended after the geometry fields.
            _acqParamInfo.ScanParmInfo = novelDICOMInfo.CurrentScanParam;
            _acqParamInfo.AcquisitionNumber = novelDICOMInfo.ulAcquisitionNumber.ToString();
            _acqParamInfo.ActualFrameDuration = novelDICOMInfo.ulAcqTotalTime.ToString();
            _acqParamInfo.CountRate = novelDICOMInfo.fMaxCountingRate.ToString("r");
            _acqParamInfo.TableTraverse = ((double)tomoParam.locationScanParam.nTableTraverse / 10).ToString();
            _acqParamInfo.CorrectedImage = new string[] { "UNIF", "NRGY", "LIN" };
            _acqParamInfo.AcquisitionDate = novelDICOMInfo.strAcquisitionDate;
            _acqParamInfo.AcquisitionTime = novelDICOMInfo.strAcquisitionTime;
            _acqParamInfo.AcquisitionDateTime = novelDICOMInfo.strAcquisitionDate + novelDICOMInfo.strAcquisitionTime;
            _acqParamInfo.CountsAccumulated = novelDICOMInfo.dTotalGammaCount.ToString("r");
            //创建和初始化数据容器
            _acqParamInfo.NovelAcqInfo = new DicomFileAPI.NovelAcqModuleInfo();
            _acqParamInfo.NovelAcqInfo.listNMAcqAngleItemSQ = new List<DicomFileAPI.NMAcqAngleInfoItem>();
            _acqParamInfo.NovelAcqInfo.listRoiItemSQ = new List<DicomFileAPI.RoiInfoItem>();
            _acqParamInfo.NovelAcqInfo.listCurveItemSQ = new List<DicomFileAPI.CurveInfoItem>();
            //配置曲线数据
            ConfigCurveInfo(ref _acqParamInfo, novelDICOMInfo);
            //配置探测器和能量窗信息
            DicomFileAPI.NovelAcqDetEnergyImageParams novelAcqDetEnergyImageParams = new DicomFileAPI.NovelAcqDetEnergyImageParams();
            ConfigNovelAcqDetEnergyImageParam(ref novelAcqDetEnergyImageParams, tomoParam.locationScanParam, tomoParam.detectorImageParam);
            _acqParamInfo.NovelAcqInfo.NovelAcqDetEnergyImageParams = novelAcqDetEnergyImageParams;
            //配置配准参数
            if (!string.IsNullOrEmpty(novelDICOMInfo.strNM2CTRegistrationMatrix))
            {
                // As in the static helper, the NM-to-CT matrix text is stored element by element
                // when present. The generic ConfigAcqParamInfo_Tomo<T> instead looks the matrix up
                // through GetRegistrationMatrix.
                string[] strMatrixNM2CT = novelDICOMInfo.strNM2CTRegistrationMatrix.Split(',');
                if ((null != strMatrixNM2CT) && (0 < strMatrixNM2CT.Length))
                {
                    _acqParamInfo.NovelAcqInfo.RegistrationMatrix = strMatrixNM2CT;
                }
            }
            //配置采集角度信息
            foreach (var item in novelDICOMInfo.FramePosList)
            {
                DicomFileAPI.NMAcqAngleInfoItem stAcqAngleItem = new DicomFileAPI.NMAcqAngleInfoItem();
                stAcqAngleItem.R = item.StAcqPos.FGantryPos.ToString("r");	//探测器角度
                stAcqAngleItem.TableHeight = item.StAcqPos.FTableHeight.ToString("r"); //床面高度
                stAcqAngleItem.X1 = item.StAcqPos.FX1Pos.ToString("r");
                stAcqAngleItem.X2 = item.StAcqPos.FX2Pos.ToString("r");
                stAcqAngleItem.Y1 = item.StAcqPos.FY1Pos.ToString("r");
                stAcqAngleItem.Y2 = item.StAcqPos.FY2Pos.ToString("r");
                stAcqAngleItem.A1 = item.StAcqPos.FA1Pos.ToString("r");
                stAcqAngleItem.A2 = item.StAcqPos.FA2Pos.ToString("r");
                stAcqAngleItem.ZLowerTable = item.StAcqPos.FTableUnderPos.ToString("r");
                stAcqAngleItem.ZUpperTable = item.StAcqPos.FTableUpperPos.ToString("r");
                _acqParamInfo.NovelAcqInfo.listNMAcqAngleItemSQ.Add(stAcqAngleItem);
            }
            if (null != novelDICOMInfo.RadialPositionList)
            {
                _acqParamInfo.RadialPosition = novelDICOMInfo.RadialPositionList.ToArray();             //探头角度 R轴
            }
            else
            {
                _acqParamInfo.RadialPosition = new string[] { "0" };
            }
            // Only non-empty position lists are copied, as in the static helper.
            if (null != novelDICOMInfo.ImagePositionPatientList && 0 < novelDICOMInfo.ImagePositionPatientList.Count)
            {
                _acqParamInfo.ImagePositionPatient = novelDICOMInfo.ImagePositionPatientList.ToArray();//图像位置 扫描图的ROI区框选
            }
            if (null != novelDICOMInfo.ImageOrientationPatient)
            {
                _acqParamInfo.ImageOrientationPatient = novelDICOMInfo.ImageOrientationPatient.ToArray();
            }
            //门控断层成像场合
            if(bIsGatedTomo)
            {
                //配置门控信息
                ConfigGatedInfo(ref _acqParamInfo, novelDICOMInfo);
            }
        }
        /// <summary>
        /// 配置全身成像扫描成像采集信息
        /// </summary>
        /// <param name="_acqParamInfo"></param>
        /// <param name="wholeBodyParam"></param>
        /// <param name="novelDICOMInfo"></param>
        private void ConfigAcqParamInfo_WholeBody(ref NovelSaveDcmFileAPI.AcqParamInfo _acqParamInfo, NovelWholeBodyScanParam wholeBodyParam, NovelDICOMInfo novelDICOMInfo)
        {
            // Whole-body acquisition record. Besides the shared fields, it sets
            // ScanProgressionDirection from the orientation: head first gives HEAD_TO_FEET, feet
            // first gives FEET_TO_HEAD, and any other orientation leaves it unset. It also sets
            // technique codes, scan velocity and scan length. Detector settings are filled before
            // the curves here; the order does not matter, because curve saving only appends to
            // listCurveItemSQ.
            _acqParamInfo.ScanParmInfo = novelDICOMInfo.CurrentScanParam;
            _acqParamInfo.AcquisitionNumber = novelDICOMInfo.ulAcquisitionNumber.ToString();
            _acqParamInfo.ActualFrameDuration = novelDICOMInfo.ulAcqTotalTime.ToString();
            _acqParamInfo.CountRate = novelDICOMInfo.fMaxCountingRate.ToString("r");
            // Same traverse scaling as the other helpers: the stored value divided by 10.
            _acqParamInfo.TableTraverse = ((double)wholeBodyParam.locationScanParam.nTableTraverse / 10).ToString();
            _acqParamInfo.CorrectedImage = new string[] { "UNIF", "NRGY", "LIN" };
            _acqParamInfo.AcquisitionDate = novelDICOMInfo.strAcquisitionDate;
            _acqParamInfo.AcquisitionTime = novelDICOMInfo.strAcquisitionTime;
            _acqParamInfo.AcquisitionDateTime = novelDICOMInfo.strAcquisitionDate + novelDICOMInfo.strAcquisitionTime;
            _acqParamInfo.CountsAccumulated = novelDICOMInfo.dTotalGammaCount.ToString("r");
            //配置扫描方向信息
            if(NovelScanLocationParam.NovelPatientOrientationType.NovelPatientOrientationHeadFirst == wholeBodyParam.locationScanParam.ePatientOrienType)
            {
                //头尾方向
                _acqParamInfo.ScanProgressionDirection = "HEAD_TO_FEET";
            }
            else if(NovelScanLocationParam.NovelPatientOrientationType.NovelPatientOrientationFeetFirst == wholeBodyParam.locationScanParam.ePatientOrienType)
            {
                //尾头方向
                _acqParamInfo.ScanProgressionDirection = "FEET_TO_HEAD";
            }
            //配置扫描技术信息
            if(wholeBodyParam.locationScanParam.bBodyContour)
            {
                //按照身体轮廓
                _acqParamInfo.WholeBodyTechnique = new string[2];
                // With body contour, the technique array has two slots and the second holds "PCN";
                // without it, there is one slot. Slot 0 is set below in both cases, so a contour
                // scan yields "1PS" or "MSP" followed by "PCN".
                _acqParamInfo.WholeBodyTechnique[1] = "PCN";
            }
            else
            {
                //没有按照身体轮廓
                _acqParamInfo.WholeBodyTechnique = new string[1];
            }
            //扫描技术
            if(NovelWholeBodyScanStopCriteria.WholeBodyScanMode.EnumSinglePass == wholeBodyParam.wbStopCriteria.eScanMode)
            {
                //单通道
                _acqParamInfo.WholeBodyTechnique[0] = "1PS";
            }
            else
            {
                // Any scan mode other than single pass gives "MSP".
                _acqParamInfo.WholeBodyTechnique[0] = "MSP";
            }
            //床面扫描速度
            _acqParamInfo.ScanVelocity = (wholeBodyParam.wbStopCriteria.nTableScanSpeedWB*10).ToString();
            //扫描范围
            int nScanRange = (int)(Math.Abs(wholeBodyParam.wbStopCriteria.dStopScanWB - wholeBodyParam.wbStopCriteria.dStartScanWB) * 10);
            // ScanVelocity, set just above, is the table speed times 10, so 15 gives "150".
            // ScanLength is the absolute distance between start and stop times 10, cut to int: a
            // start of 20 and a stop of 180 give 1600, in either order.
            _acqParamInfo.ScanLength = nScanRange.ToString();
            //创建和初始化数据容器
            _acqParamInfo.NovelAcqInfo = new DicomFileAPI.NovelAcqModuleInfo();
            // The module info is created only at this point; the whole-body scalar fields set
            // above sit on the record itself and are not touched by it.
            _acqParamInfo.NovelAcqInfo.listNMAcqAngleItemSQ = new List<DicomFileAPI.NMAcqAngleInfoItem>();
            _acqParamInfo.NovelAcqInfo.listRoiItemSQ = new List<DicomFileAPI.RoiInfoItem>();
            _acqParamInfo.NovelAcqInfo.listCurveItemSQ = new List<DicomFileAPI.CurveInfoItem>();
            //配置探测器和能量窗信息
            DicomFileAPI.NovelAcqDetEnergyImageParams novelAcqDetEnergyImageParams = new DicomFileAPI.NovelAcqDetEnergyImageParams();
            ConfigNovelAcqDetEnergyImageParam(ref novelAcqDetEnergyImageParams, wholeBodyParam.locationScanParam, wholeBodyParam.detectorImageParam);
            _acqParamInfo.NovelAcqInfo.NovelAcqDetEnergyImageParams = novelAcqDetEnergyImageParams;
            //配置曲线数据
            ConfigCurveInfo(ref _acqParamInfo, novelDICOMInfo);
            //配置采集角度信息
            foreach (var item in novelDICOMInfo.FramePosList)
            {
                DicomFileAPI.NMAcqAngleInfoItem stAcqAngleItem = new DicomFileAPI.NMAcqAngleInfoItem();
                stAcqAngleItem.R = item.StAcqPos.FGantryPos.ToString("r");	//探测器角度
                stAcqAngleItem.TableHeight = item.StAcqPos.FTableHeight.ToString("r"); //床面高度
                stAcqAngleItem.X1 = item.StAcqPos.FX1Pos.ToString("r");
                stAcqAngleItem.X2 = item.StAcqPos.FX2Pos.ToString("r");
                stAcqAngleItem.Y1 = item.StAcqPos.FY1Pos.ToString("r");
                stAcqAngleItem.Y2 = item.StAcqPos.FY2Pos.ToString("r");
                stAcqAngleItem.A1 = item.StAcqPos.FA1Pos.ToString("r");
                stAcqAngleItem.A2 = item.StAcqPos.FA2Pos.ToString("r");
                stAcqAngleItem.ZLowerTable = item.StAcqPos.FTableUnderPos.ToString("r");
                stAcqAngleItem.ZUpperTable = item.StAcqPos.FTableUpperPos.ToString("r");
                _acqParamInfo.NovelAcqInfo.listNMAcqAngleItemSQ.Add(stAcqAngleItem);
            }
            if (null != novelDICOMInfo.RadialPositionList)
            {
                _acqParamInfo.RadialPosition = novelDICOMInfo.RadialPositionList.ToArray();             //探头角度 R轴
            }
            else
            {
                _acqParamInfo.RadialPosition = new string[] { "0" };
            }
            if (null != novelDICOMInfo.ImagePositionPatientList)
            {
                _acqParamInfo.ImagePositionPatient = novelDICOMInfo.ImagePositionPatientList.ToArray();//图像位置 扫描图的ROI区框选
            }
            if (null != novelDICOMInfo.ImageOrientationPatient)
            {
                _acqParamInfo.ImageOrientationPatient = novelDICOMInfo.ImageOrientationPatient.ToArray();
            }

        }
        /// <summary>
        /// 配置扫描系列信息信息
        /// </summary>
        /// <param name="wholeBodyParam"></param>
        /// <param name="_seriesInfo"></param>
        /// <param name="currentRegist"></param>
        private void ConfigSeriesInfo_Wholebody(NovelWholeBodyScanParam wholeBodyParam, NovelSaveDcmFileAPI.SeriesInfo _seriesInfo, NovelDBDefine.DTO.Scan.RegisterDTO currentRegist)
        {
            // Series record for whole-body scans, filled the same way as for the other scan types.
            _seriesInfo.SeriesDate = (DateTime.Now).ToString("yyyyMMdd");
            _seriesInfo.SeriesTime = (DateTime.Now).ToString("HHmmss.FFF");
            _seriesInfo.SeriesDescription = wholeBodyParam.genenralScanParam.strSeriesName;
            string OperatorsName = wholeBodyParam.genenralScanParam.strOperatorName;
            if (null != OperatorsName)
            {
                if (0 < PinYinConverterHelp.GetTotalPingYin(OperatorsName).TotalPingYin.Count)
                {
                    OperatorsName = PinYinConverterHelp.GetTotalPingYin(OperatorsName).TotalPingYin[0];
                }
                _seriesInfo.OperatorsName = (null != wholeBodyParam.genenralScanParam.strOperatorName && "" != wholeBodyParam.genenralScanParam.strOperatorName)
                    ? new string[] { OperatorsName }
                    : null;
            }
            else
            {
                _seriesInfo.OperatorsName = null;
            }
            _seriesInfo.BodyPartExamined = ConvertScanPart(wholeBodyParam.genenralScanParam.strBodyPart);
            _seriesInfo.ProtocolName = currentRegist.CheckInfo.ProtocolName;
            _seriesInfo.PatientPosition = GetPatientPosition(wholeBodyParam.locationScanParam.ePatientPosType, wholeBodyParam.locationScanParam.ePatientOrienType);
            _seriesInfo.SeriesNumber = GetSeriesNumber();
            UInt32 nStudyNumber = GetStudyNumber();
            _seriesInfo.SeriesInstanceUID = UIDHelper.CreateSeriesInstanceUID(nStudyNumber, _seriesInfo.SeriesNumber);
        }
        /// <summary>
        /// 设置病人位置信息
        /// </summary>
        /// <param name="ePatientPosType">病人方位</param>
        /// <param name="ePatientOrienType">病人朝向信息</param>
        /// <returns>Dicom标准的病人位置编码</returns>
        private string GetPatientPosition(NovelScanLocationParam.NovelPatientPositionType ePatientPosType, NovelScanLocationParam.NovelPatientOrientationType ePatientOrienType)
        {
            // Looks up orientation first, then position, to get the DICOM patient position code. A
            // null result means the pair is not in the table.
            string sPatPos = null;
            switch (ePatientOrienType)
            {
                case NovelScanLocationParam.NovelPatientOrientationType.NovelPatientOrientationHeadFirst:
                    {
                        switch (ePatientPosType)
                        {
                            case NovelScanLocationParam.NovelPatientPositionType.NovelPatientPositionProne:
                                {
                                    sPatPos = "HFP";		//HFP		HEAD FIRST-PROME
                                    break;
                                }
                            case NovelScanLocationParam.NovelPatientPositionType.NovelPatientPositionSupine:
                                {
                                    sPatPos = "HFS";					//HFS		HEAD FIRST-SUPINE
                                    break;
                                }
                            case NovelScanLocationParam.NovelPatientPositionType.NovelPatientPositionDecubitusRight:
                                {
                                    sPatPos = "HFDR";				//HFDR		HEAD FIRST-DECUBITUS RIGHT
                                    break;
                                }
                            case NovelScanLocationParam.NovelPatientPositionType.NovelPatientPositionDecubitusLeft:
                                {
                                    sPatPos = "HFDL";				//HFDL		HEAD FIRST-DECUBITUS LEFT
                                    break;
                                }
                            default:
                                break;
                        }
                        break;
                    }
                case NovelScanLocationParam.NovelPatientOrientationType.NovelPatientOrientationFeetFirst:
                    {
                        switch (ePatientPosType)
                        {
                            case NovelScanLocationParam.NovelPatientPositionType.NovelPatientPositionProne:
                                {
                                    sPatPos = "FFP";		//FFP		FEET FIRST-PROME
                                    break;
                                }
                            case NovelScanLocationParam.NovelPatientPositionType.NovelPatientPositionSupine:
                                {
                                    sPatPos = "FFS";				//FFS		FEET FIRST-SUPINE
                                    break;
                                }
                            case NovelScanLocationParam.NovelPatientPositionType.NovelPatientPositionDecubitusRight:
                                {
                                    sPatPos = "FFDR";			//FFDR		FEET FIRST-DECUBITUS RIGHT
                                    break;
                                }
                            case NovelScanLocationParam.NovelPatientPositionType.NovelPatientPositionDecubitusLeft:
                                {
                                    sPatPos = "FFDL";			//FFDL		FEET FIRST-DECUBITUS LEFT
                                    break;
                                }
                            default:
                                break;
                        }
                        break;
                    }
                case NovelScanLocationParam.NovelPatientOrientationType.NovelPatientOrientationLeftFirst:
                    {
                        switch (ePatientPosType)
                        {
                            case NovelScanLocationParam.NovelPatientPositionType.NovelPatientPositionProne:
                                {
                                    // Left-first and right-first orientations have only prone and
                                    // supine codes; decubitus positions under them return null.
                                    sPatPos = "LFP";					//LFP		LEFT FIRST-PRONE
                                    break;
                                }
                            case NovelScanLocationParam.NovelPatientPositionType.NovelPatientPositionSupine:
                                {
                                    sPatPos = "LFS";					//LFS		LEFT FIRST-SUPINE
                                    break;
                                }
                            default:
                                break;
                        }
                        break;
                    }
                case NovelScanLocationParam.NovelPatientOrientationType.NovelPatientOrientationRightFirst:
                    {
                        switch (ePatientPosType)
                        {
                            case NovelScanLocationParam.NovelPatientPositionType.NovelPatientPositionProne:
                                {
                                    sPatPos = "RFP";					//RFP		RIGHT FIRST-PROME
                                    break;
                                }
                            case NovelScanLocationParam.NovelPatientPositionType.NovelPatientPositionSupine:
                                {
                                    sPatPos = "RFS";					//RFS		RIGHT FIRST-SUPINE
                                    break;
                                }
                            default:
                                break;
                        }
                        break;
                    }
                case NovelScanLocationParam.NovelPatientOrientationType.NovelPatientOrientationAnteriorFirst:
                    {
                        switch (ePatientPosType)
                        {
                            case NovelScanLocationParam.NovelPatientPositionType.NovelPatientPositionDecubitusRight:
                                {
                                    // Anterior-first and posterior-first orientations have only
                                    // the two decubitus codes; prone or supine under them return
                                    // null.
                                    sPatPos = "AFDR";			//AFDR		ANTERIOR FIRST-DECUBITUS RIGHT
                                    break;
                                }
                            case NovelScanLocationParam.NovelPatientPositionType.NovelPatientPositionDecubitusLeft:
                                {
                                    sPatPos = "AFDL";			//AFDL		ANTERIOR FIRST-DECUBITUS LEFT
                                    break;
                                }
                            default:
                                break;
                        }
                        break;
                    }
                case NovelScanLocationParam.NovelPatientOrientationType.NovelPatientOrientationPosteriorFirst:
                    {
                        switch (ePatientPosType)
                        {
                            case NovelScanLocationParam.NovelPatientPositionType.NovelPatientPositionDecubitusRight:
                                {
                                    sPatPos = "PFDR";			//PFDR		POSTERIOR FIRST-DECUBITUS RIGHT
                                    break;
                                }
                            case NovelScanLocationParam.NovelPatientPositionType.NovelPatientPositionDecubitusLeft:
                                {
                                    sPatPos = "PFDL";			//PFDL		POSTERIOR FIRST-DECUBITUS LEFT
                                    break;
                                }
                            default:
                                break;
                        }
                        break;
                    }
                default:
                    break;
            }
            return sPatPos;
        }
        /// <summary>
        /// 返回系列号
        /// </summary>
        /// <returns></returns>
        private UInt32 GetSeriesNumber()
        {
            //临时测试为1
            return 1;
        }
        /// <summary>
        /// 返回检查号
        /// </summary>
        /// <returns></returns>
        private UInt32 GetStudyNumber()
        {
            //临时测试为1
            return 1;
        }
        /// <summary>
        /// 配置检查信息
        /// </summary>
        /// <param name="_studyInfo"></param>
        /// <param name="currentRegist"></param>
        private void ConfigStudyInfo(NovelSaveDcmFileAPI.StudyInfo _studyInfo, NovelDBDefine.DTO.Scan.RegisterDTO currentRegist)
        {
            // Fills the study record from the registration's CheckInfo. With no registration or no
            // CheckInfo, the record is left as created and only an error is logged. Study date and
            // time come from the clock at this call.
            if ((null != currentRegist) &&
                (null != currentRegist.CheckInfo))
            {
                string patientAge = currentRegist.CheckInfo.PatientAge;
                if (null != patientAge)
                {
                    // Ages are padded on the left to four characters: "5Y" becomes "005Y" and
                    // "45Y" becomes "045Y". Strings of any other length, including the empty
                    // string, are kept unchanged.
                    if (2 == patientAge.Length)
                    {
                        patientAge = "00" + patientAge;
                    }
                    else if (3 == patientAge.Length)
                    {
                        patientAge = "0" + patientAge;
                    }
                }
                else
                {
                    // A null age is written as "000D".
                    patientAge = "000D";
                }
                _studyInfo.PatientAge = patientAge;
                NovelLog.WriteLog(Log4NetLevel.Debug, "NovelMedicalStation", "ConfigStudyInfo"," aft _studyInfo.PatientAge = patientAge");

                if (!string.IsNullOrEmpty(currentRegist.CheckInfo.PatientSize))
                {
                    float _fPatientSize = 0;
                    // A size that parses as a float is divided by 100, so "175" becomes "1.75". A
                    // size that fails to parse leaves PatientSize untouched, while an empty or
                    // null size becomes "0".
                    if (float.TryParse(currentRegist.CheckInfo.PatientSize, out _fPatientSize))
                    {
                        _studyInfo.PatientSize = (_fPatientSize / 100).ToString();
                    }
                }
                else
                {
                    _studyInfo.PatientSize = "0";
                }
                if (!string.IsNullOrEmpty(currentRegist.CheckInfo.PatientWeight))
                {
                    // Weight is copied as text without parsing; empty or null becomes "0".
                    _studyInfo.PatientWeight = currentRegist.CheckInfo.PatientWeight;
                }
                else
                {
                    _studyInfo.PatientWeight = "0";
                }
                NovelLog.WriteLog(Log4NetLevel.Debug, "NovelMedicalStation", "ConfigStudyInfo", " aft _studyInfo PatientWeight");

                // The 14-character stamp is split into an 8-character date and a 6-character time,
                // so a clock reading of 14:05:09 gives StudyTime "140509". The length test always
                // holds for this format.
                string sStudyDateTemp = (DateTime.Now).ToString("yyyyMMddHHmmss");
                if (0 < sStudyDateTemp.Length)
                {
                    _studyInfo.StudyDate = sStudyDateTemp.Substring(0, 8);
                    _studyInfo.StudyTime = sStudyDateTemp.Substring(8, sStudyDateTemp.Length - 8);
                }
                _studyInfo.AccessionNumber = currentRegist.CheckInfo.AccessionNumber;
                NovelLog.WriteLog(Log4NetLevel.Debug, "NovelMedicalStation", "ConfigStudyInfo", " aft _studyInfoAccessionNumber");

                // The diagnostician's name goes to ReferringPhysiciansName, replaced by its first
                // TotalPingYin entry when there is one. An empty or null name leaves the field
                // unset.
                if(!string.IsNullOrEmpty(currentRegist.CheckInfo.DiagnosticianName))
                {
                    string DiagnosticianName = null;
                    if (null != currentRegist.CheckInfo.DiagnosticianName &&
                        0 < PinYinConverterHelp.GetTotalPingYin(currentRegist.CheckInfo.DiagnosticianName).TotalPingYin.Count)
                    {
                        DiagnosticianName = PinYinParse.Plan.PinYinConverterHelp.GetTotalPingYin(currentRegist.CheckInfo.DiagnosticianName).TotalPingYin[0];
                    }
                    else
                    {
                        DiagnosticianName = currentRegist.CheckInfo.DiagnosticianName;
                    }
                    if (null != DiagnosticianName)
                    {
                        _studyInfo.ReferringPhysiciansName = DiagnosticianName;
                    }
                }
                _studyInfo.StudyDescription = currentRegist.CheckInfo.CheckDescription;
                NovelLog.WriteLog(Log4NetLevel.Debug, "NovelMedicalStation", "ConfigStudyInfo", " aft _studyInfo.StudyDescription ");

                if (!string.IsNullOrEmpty(currentRegist.CheckInfo.ApplyDoctorName))
                {
                    // The apply doctor text is a comma-separated list. Blank entries are skipped,
                    // and each remaining name becomes its first TotalPingYin entry or stays as
                    // given, so "A,,B" yields two names. The array is set only when at least one
                    // name remains.
                    string[] sApplyDocNameList = currentRegist.CheckInfo.ApplyDoctorName?.Split(',');
                    if ((null != sApplyDocNameList) && (0 != sApplyDocNameList.Length))
                    {
                        List<string> sApplyDocNameModifV = new List<string>();
                        foreach (string sApplyName in sApplyDocNameList)
                        {
                            if (!string.IsNullOrEmpty(sApplyName))
                            {
                                string sApplyDocNameTemp = null;
                                if (null != sApplyName && 
                                    0 < PinYinConverterHelp.GetTotalPingYin(sApplyName).TotalPingYin.Count)
                                {
                                    sApplyDocNameTemp = PinYinParse.Plan.PinYinConverterHelp.GetTotalPingYin(sApplyName).TotalPingYin[0];
                                }
                                else
                                {
                                    sApplyDocNameTemp = sApplyName;
                                }
                                if (null != sApplyDocNameTemp)
                                {
                                    sApplyDocNameModifV.Add(sApplyDocNameTemp);
                                }
                            }
                        }
                        if (0 < sApplyDocNameModifV.Count)
                        {
                            _studyInfo.NameOfPhysiciansReadingStudy = sApplyDocNameModifV.ToArray();
                        }
                    }
                }
                NovelLog.WriteLog(Log4NetLevel.Debug, "NovelMedicalStation", "ConfigStudyInfo", " aft _studyInfo.NameOfPhysiciansReadingStudy");

                // Study UID and ID are copied as stored in CheckInfo; no new values are generated
                // here.
                _studyInfo.StudyInstanceUID = currentRegist.CheckInfo.StudyUID;
                NovelLog.WriteLog(Log4NetLevel.Debug, "NovelMedicalStation", "ConfigStudyInfo", " aft _studyInfo.StudyInstanceUID");

                _studyInfo.StudyID = currentRegist.CheckInfo.StudyID;
                NovelLog.WriteLog(Log4NetLevel.Debug, "NovelMedicalStation", "ConfigStudyInfo", " aft _studyInfo.StudyID");

                // GetStudyNumber returns 1, the same value the series helpers pass when building
                // series UIDs.
                _studyInfo.StudySN = GetStudyNumber();
                NovelLog.WriteLog(Log4NetLevel.Debug, "NovelMedicalStation", "ConfigStudyInfo", " aft _studyInfo.StudySN");
            }
            else
            {
                NovelLog.WriteLog(Log4NetLevel.Error, "NovelMedicalStation", "ConfigStudyInfo", "RegisterDTO currentRegist is null");
            }
        }
        /// <summary>
        /// 配置患者信息
        /// </summary>
        /// <param name="_patientInfo"></param>
        /// <param name="currentRegist"></param>
        private void ConfigPatientInfo(NovelSaveDcmFileAPI.PatientInfo _patientInfo, NovelDBDefine.DTO.Scan.RegisterDTO currentRegist)
        {
            // Fills the patient record from the registration's Patient, which must be non-null
            // here. A non-null name is replaced by its first TotalPingYin entry when that list has
            // entries.
            _patientInfo.PatientName = currentRegist.Patient.PatientName;
            if (null != _patientInfo.PatientName)
            {
                if (0 < PinYinConverterHelp.GetTotalPingYin(_patientInfo.PatientName).TotalPingYin.Count)
                {
                    _patientInfo.PatientName = PinYinConverterHelp.GetTotalPingYin(_patientInfo.PatientName).TotalPingYin[0];
                }
            }
            _patientInfo.PatientID = currentRegist.Patient.PatientID;
            // The birthday is formatted as yyyyMMdd. QualityControlSubject is written as "NO" for
            // every patient.
            _patientInfo.PatientBirthDate = (currentRegist.Patient.Birthday).ToString("yyyyMMdd");
            _patientInfo.PatientSex = currentRegist.Patient.Sex;
            _patientInfo.QualityControlSubject = "NO";
            _patientInfo.EthnicGroup = currentRegist.Patient.EthnicGroup;
            _patientInfo.PatientComments = currentRegist.Patient.Comments;
            // Other names are split on commas; a null value stays null.
            _patientInfo.OtherPatientNames = currentRegist.Patient.OtherNames?.Split(',');
            // The boolean IdentityRemoved flag is written as the text "YES" or "NO".
            if (currentRegist.Patient.IdentityRemoved)
            {
                _patientInfo.PatientIdentityRemoved = "YES";
            }
            else
            {
                _patientInfo.PatientIdentityRemoved = "NO";
            }
        }
        /// <summary>
        /// 转换扫描部位
        /// </summary>
        /// <param name="strInputScanPart"></param>
        /// <returns></returns>
        private string ConvertScanPart(string strInputScanPart)
        {
            // Matches the Chinese body part names exactly, character for character, to English
            // labels. Any other text, including null, returns an empty string.
            string strRslt = "";
            if("肺部" == strInputScanPart)
            {
                strRslt = "Lung";
            }
            else if ("心脏" == strInputScanPart)
            {
                strRslt = "Cardiac";
            }
            else if ("肝脏" == strInputScanPart)
            {
                strRslt = "Liver";
            }
            else if ("肾脏" == strInputScanPart)
            {
                strRslt = "Kidney";
            }
            else if ("胃部" == strInputScanPart)
            {
                strRslt = "Stomach";
            }
            else if ("全身" == strInputScanPart)
            {
                strRslt = "WholeBody";
            }
            else if ("四肢" == strInputScanPart)
            {
                strRslt = "Limb";
            }
            else if ("甲状腺" == strInputScanPart)
            {
                strRslt = "Thyroid";
            }
            else if ("唾液腺" == strInputScanPart)
            {
                strRslt = "SalivaryGlands";
            }
            return strRslt;
        }
        /// <summary>
        /// 保存曲线数据
        /// </summary>
        /// <param name="_acqParamInfo"></param>
        /// <param name="novelDICOMInfo"></param>
        private void ConfigCurveInfo(ref NovelSaveDcmFileAPI.AcqParamInfo _acqParamInfo, NovelDICOMInfo novelDICOMInfo)
        {
            // A detector's curve list is added only when it is non-null and non-empty. Detector 1
            // curves come before detector 2 curves, and the index 0 or 1 selects the DET1 or DET2
            // labels.
            if(null != novelDICOMInfo.Detector1EnergyCurveList && 0 < novelDICOMInfo.Detector1EnergyCurveList.Count)
            {
                SaveCurveInfo(ref _acqParamInfo, novelDICOMInfo.Detector1EnergyCurveList, 0);
            }
            if (null != novelDICOMInfo.Detector2EnergyCurveList && 0 < novelDICOMInfo.Detector2EnergyCurveList.Count)
            {
                SaveCurveInfo(ref _acqParamInfo, novelDICOMInfo.Detector2EnergyCurveList, 1);
            }
        }
        /// <summary>
        /// 配置探测器和能量窗信息
        /// </summary>
        /// <param name="acqSetparams"></param>
        /// <param name="novelLocationParam"></param>
        /// <param name="novelDetectorImaging"></param>
        private void ConfigNovelAcqDetEnergyImageParam(ref DicomFileAPI.NovelAcqDetEnergyImageParams acqSetparams, NovelScanLocationParam novelLocationParam, NovelDetectorImaging novelDetectorImaging)
        {
            //探测器模式类型采集示意图，头或胸部-LARGE ,小器官-SMALL， 其他-REGULAR
            acqSetparams.GantryDetectorMode = ((UInt16)novelLocationParam.eDetectorMode).ToString();
            //是否采用身体轮廓
            acqSetparams.ContourTracing = (novelLocationParam.bBodyContour ? 1 : 0).ToString();
            //探测器0-> det1、1->det2
            foreach (NovelDetectorImaging.NovelSingleDetectorInfo novelSingleDetectorInfo in novelDetectorImaging.vecSingleDetectorInfo)
            {
                // Each detector entry is matched by its index value, and a null entry is skipped.
                // If several entries share an index, the last entry's view name is kept.
                // vecSingleDetectorInfo must be non-null for this loop.
                if (null != novelSingleDetectorInfo 
                    && NovelDetectorImaging.NovelDetectorIndex.EnumNovelDetectorIndexEUAL == novelSingleDetectorInfo.eDetectorIndex)
                {
                    acqSetparams.FirstViewName = novelSingleDetectorInfo.strDetViewID;
                }
                if (null != novelSingleDetectorInfo
                    && NovelDetectorImaging.NovelDetectorIndex.EnumNovelDetectorIndexEUBL == novelSingleDetectorInfo.eDetectorIndex)
                {
                    acqSetparams.SecondViewName = novelSingleDetectorInfo.strDetViewID;
                }
            }
            //多能量窗类型 UNIFORM/MULTI SESSION等
            acqSetparams.EnergySession = novelDetectorImaging.strEnergySession;
            //原始元数旋转
            acqSetparams.Ratation = novelDetectorImaging.dRotate.ToString();
            //左右调节 float
            acqSetparams.PanX = novelDetectorImaging.dPanX.ToString();
            //上下调节 float
            acqSetparams.PanY = novelDetectorImaging.dPanY.ToString();
        }
        /// <summary>
        /// 配置停止条件-静态
        /// </summary>
        /// <param name="acqStopparams"></param>
        /// <param name="novelParam"></param>
        private void ConfigStopParams_Static(ref DicomFileAPI.NovelAcqStop_StaticParams acqStopparams, NovelStaticScanStopCriteria novelParam)
        {
            // Boolean flags are written as "1" or "0".
            acqStopparams.StopOnTime = (novelParam.bStopOnTime ? 1 : 0).ToString();
            // nTotalTime is read as milliseconds. The "G" TimeSpan format always shows days and
            // seven fraction digits, so 90000 ms becomes "0:00:01:30.0000000", with the current
            // culture's decimal separator.
            TimeSpan timeSpan = TimeSpan.FromMilliseconds(novelParam.nTotalTime);
            acqStopparams.ScanTime = timeSpan.ToString("G");
            acqStopparams.StopOnCounts = (novelParam.bStopByCounts ? 1 : 0).ToString();
            acqStopparams.StopCounts = novelParam.nTotalKCounts.ToString();
            // The detector choice is stored as its numeric enum value.
            acqStopparams.ReachOnType = ((UInt16)novelParam.eReachOnDetector).ToString();
            acqStopparams.EnergySet = novelParam.strReachOnEnergySet;
        }
        /// <summary>
        /// 配置门控成像数据
        /// </summary>
        /// <param name="_acqParamInfo"></param>
        /// <param name="novelDICOMInfo"></param>
        private void ConfigGatedInfo(ref NovelSaveDcmFileAPI.AcqParamInfo _acqParamInfo, NovelDICOMInfo novelDICOMInfo)
        {
            // Creates a fresh gated list on each call, so calling it twice on one record keeps
            // only the second result. It then sets NumberOfTimeSlot from the gate parameters and
            // adds one gated item per well-formed heartbeat entry.
            _acqParamInfo.listAcqGatedInfo = new List<NovelSaveDcmFileAPI.AcqGatedInfo>();
            //保存时间槽信息
            if (null != novelDICOMInfo.CurrentScanParam.StropCriteria &&
                null != novelDICOMInfo.CurrentScanParam.StropCriteria.GateScanParam)
            {
                // Frame type 0 takes the slot count from NImagesPerCycle, narrowed to UInt16. Any
                // other frame type derives it from the last frame info entry.
                if (0 == novelDICOMInfo.CurrentScanParam.StropCriteria.GateScanParam.NFrameType)
                {
                    //按周期或者跳动数
                    _acqParamInfo.NumberOfTimeSlot = (UInt16)novelDICOMInfo.CurrentScanParam.StropCriteria.GateScanParam.NImagesPerCycle;
                }
                else
                {
                    //按时间
                    if (null != novelDICOMInfo.FrameInfoList && 0 < novelDICOMInfo.FrameInfoList.Count)
                    {
                        // The last entry is split on '-' and used only when it has at least four
                        // parts; its first part is the slot count, so "16-x-y-z" gives 16. A first
                        // part that does not parse gives 0.
                        string[] strFrameTemp = novelDICOMInfo.FrameInfoList[novelDICOMInfo.FrameInfoList.Count - 1].Split('-');
                        if (4 <= strFrameTemp.Length)
                        {
                            UInt16 nNumberOfTimeSlot = 0;
                            UInt16.TryParse(strFrameTemp[0], out nNumberOfTimeSlot);
                            _acqParamInfo.NumberOfTimeSlot = nNumberOfTimeSlot;
                        }
                    }
                    else
                    {
                        NovelLog.WriteLog(Log4NetLevel.Error, "NovelMedicalStation", "ConfigGatedInfo"
                                , "tomoFrameList is null, NumberOfTimeSlot is not save to DICOM");
                    }
                }
            }

            //保存门控数据
            if (null != novelDICOMInfo.HeartbeatInfoList && 0 < novelDICOMInfo.HeartbeatInfoList.Count)
            {
                // Each entry is expected as two numbers joined by '_'. Entries with any other
                // number of parts are skipped without a log entry.
                foreach (string szHeartbeatInfo in novelDICOMInfo.HeartbeatInfoList)
                {
                    string[] szHeartbeatInfoSplit = szHeartbeatInfo.Split('_');
                    if ((null != szHeartbeatInfoSplit) && (2 == szHeartbeatInfoSplit.Length))
                    {
                        NovelSaveDcmFileAPI.AcqGatedInfo acqGatedInfo = new NovelSaveDcmFileAPI.AcqGatedInfo();
                        acqGatedInfo.IntervalsAcquired = szHeartbeatInfoSplit[0];
                        int nReceivedValue = 0;
                        Int32.TryParse(szHeartbeatInfoSplit[0], out nReceivedValue);
                        int nTotalValue = 0;
                        Int32.TryParse(szHeartbeatInfoSplit[1], out nTotalValue);
                        // The first number is stored as text for IntervalsAcquired, and the
                        // rejected count is the second number minus the first: "120_130" gives
                        // "120" and "10". A number that fails to parse counts as 0.
                        acqGatedInfo.IntervalsRejected = (nTotalValue - nReceivedValue).ToString();
                        //获取心率数据
                        if (0 < novelDICOMInfo.iAvgBpm && null != novelDICOMInfo.CurrentScanParam.StropCriteria.GateScanParam)
                        {
                            // Rate limits and slot times are filled only when the average rate is
                            // positive and gate parameters are present. Otherwise the item keeps
                            // just the two interval counts.
                            double dRateMfInterval = 0;
                            int nWindows = novelDICOMInfo.CurrentScanParam.StropCriteria.GateScanParam.VecBpmWin.Count;
                            if (0 < nWindows)
                            {
                                NmScanStopCriteria.Types.AdvancedGatedScanParam.Types.AverageBeatWindow averageBeatWindow =
                                novelDICOMInfo.CurrentScanParam.StropCriteria.GateScanParam.VecBpmWin[nWindows - 1];
                                if (null != averageBeatWindow)
                                {
                                    // Only the last beat window counts. Its NAcceptedWindow is a
                                    // percentage, so 50 gives 0.5. With no window, the factor
                                    // stays 0 and both limits equal the average.
                                    dRateMfInterval = averageBeatWindow.NAcceptedWindow / 100.0;
                                }
                            }
                            // The limits are the average rate scaled down and up by that factor,
                            // then cut to int: an average of 60 with 0.5 gives 30 and 90.
                            acqGatedInfo.LowRRValue = ((int)(novelDICOMInfo.iAvgBpm * (1 - dRateMfInterval))).ToString();
                            acqGatedInfo.HighRRValue = ((int)(novelDICOMInfo.iAvgBpm * (1 + dRateMfInterval))).ToString();
                            acqGatedInfo.listTimeSlotTime = new List<string>();
                            // Per-cycle framing gives one slot time: 60000 divided by the average
                            // rate, then by images per cycle, in integer steps, so 60 and 8 give
                            // 125. Time framing copies NMsPerImage, and other frame types add no
                            // slot time.
                            if (0 == novelDICOMInfo.CurrentScanParam.StropCriteria.GateScanParam.NFrameType)
                            {
                                //按周期数
                                acqGatedInfo.listTimeSlotTime.Add((60 * 1000 / (int)novelDICOMInfo.iAvgBpm / novelDICOMInfo.CurrentScanParam.StropCriteria.GateScanParam.NImagesPerCycle).ToString());
                            }
                            else if (1 == novelDICOMInfo.CurrentScanParam.StropCriteria.GateScanParam.NFrameType)
                            {
                                //按时间间隔
                                acqGatedInfo.listTimeSlotTime.Add(novelDICOMInfo.CurrentScanParam.StropCriteria.GateScanParam.NMsPerImage.ToString());
                            }
                        }
                        _acqParamInfo.listAcqGatedInfo.Add(acqGatedInfo);
                    }
                }
            }
        }
        /// <summary>
        /// 保存曲线信息
        /// </summary>
        /// <param name="_acqParamInfo"></param>
        /// <param name="detectorEnergyCurveList">探测器数据曲线列表</param>
        private void SaveCurveInfo(ref NovelSaveDcmFileAPI.AcqParamInfo _acqParamInfo, List<List<ulong>> detectorEnergyCurveList, int iDetIndex)
        {
            // These guards let curves be saved even on a record whose module info or curve list
            // was not created yet. Items already present are kept, and new ones are appended.
            if (null == _acqParamInfo.NovelAcqInfo)
            {
                _acqParamInfo.NovelAcqInfo = new DicomFileAPI.NovelAcqModuleInfo();
            }
            if (null == _acqParamInfo.NovelAcqInfo.listCurveItemSQ)
            {
                _acqParamInfo.NovelAcqInfo.listCurveItemSQ = new List<DicomFileAPI.CurveInfoItem>();
            }
            // Each inner list is one curve of counts, and a count's position in the list becomes
            // its X value.
            foreach (List<ulong> iEnergyCurveData in detectorEnergyCurveList)
            {
                DicomFileAPI.CurveInfoItem curvetemp = new DicomFileAPI.CurveInfoItem();
                curvetemp.CurveDimensions = 2;                           //二维
                curvetemp.NumberOfPoints = (UInt16)iEnergyCurveData.Count;	//曲线中点的个数
                curvetemp.TypeOfData = "POLY";                           //数据类型，多边形
                curvetemp.CurveDescription = (0 == iDetIndex ? "DET1_EnergySpectrum" : "DET2_EnergySpectrum");              //曲线描述,
                curvetemp.AxisUnits = new string[] { "CNTS", "CNTS" };                 //坐标轴单位
                curvetemp.AxisLabels = new string[] { "Dao", "Count" };					//坐标轴标签，一维只有一个轴 二维定义两个
                curvetemp.DataValueRepresentation = 4;                      //数据值属性，4无符号长整型 数据值的最小值和最大值来自总共数据值的最小和最大值
                // The Y range is tracked while the points are interleaved. The maximum starts at 0
                // and the minimum at the first count, so an empty curve has both at 0.
                ulong maxCoordinateY = 0;
                ulong minCoordinateY = (0 < iEnergyCurveData.Count) ? iEnergyCurveData[0] : 0;
                List<ulong> encodeData = new List<ulong>();
                for (int i = 0; i < iEnergyCurveData.Count; i++)
                {
                    if (maxCoordinateY < iEnergyCurveData[i])
                    {
                        maxCoordinateY = iEnergyCurveData[i];
                    }
                    if (minCoordinateY > iEnergyCurveData[i])
                    {
                        minCoordinateY = iEnergyCurveData[i];
                    }
                    // Points are stored as X,Y pairs with X as the index: counts {3, 7} give the
                    // sequence 0, 3, 1, 7.
                    encodeData.Add((ulong)i);
                    encodeData.Add(iEnergyCurveData[i]);
                }
                // The Y coordinate values are held in 16 bits, so a count above 65535 is stored as
                // 65535. NumberOfPoints and the X maximum are cast to 16 bits without a check.
                curvetemp.MinimumCoordinateValue = new UInt16[] { 0, (UInt16)Math.Min(minCoordinateY, UInt16.MaxValue) };  //X和Y的最小值Xmin和Ymin		                                  
                curvetemp.MaximumCoordinateValue = new UInt16[] { (UInt16)iEnergyCurveData.Count, (UInt16)Math.Min(maxCoordinateY, UInt16.MaxValue) };               //X和Y的最大值 Xmax和Ymax
                // The X range text runs from 0 to the point count, for example "0,2" for two
                // points.
                curvetemp.CurveRange = new string[] { ("0," + iEnergyCurveData.Count.ToString()) }; //以回车符分隔选择示例数据曲线的范围
                curvetemp.CurveDataDescriptor = new UInt16[] { 1, 1 };      //曲线数据
                curvetemp.CoordinateStartValue = new UInt16[2];             //横坐标起始点
                curvetemp.CoordinateStepValue = new UInt16[] { 1, 1 };      //横坐标每格几个
                curvetemp.CurveLabel = (0 == iDetIndex ? "DET1_EnergySpectrum" : "DET2_EnergySpectrum");                   //曲线标签
                curvetemp.CurveColor = new string[] { "255", "0", "0", "1" };
                // ULongToBytes turns each value into eight little-endian bytes, so a curve of n
                // points yields 16·n bytes; {3, 7} gives 32 bytes.
                List<byte> ConvertResList = new List<byte>();
                foreach (ulong data in encodeData)
                {
                    ULongToBytes(ConvertResList, data);
                }
                curvetemp.CurveData = ConvertResList.ToArray();
                _acqParamInfo.NovelAcqInfo.listCurveItemSQ.Add(curvetemp);
            }
        }
        /// <summary>
        /// 将ulong转换为8个byte
        /// </summary>
        /// <param name="ConvertResList">转换结果列表</param>
        /// <param name="uInputData">输入的数据</param>
        public void ULongToBytes(List<byte> ConvertResList, ulong uInputData)
        {
            // Writes the least significant byte first: 0x0102 appends 02 and 01 followed by six
            // zero bytes. The list is extended in place and nothing is returned.
            ConvertResList.Add((byte)((uInputData >> 0) & 0xff));
            ConvertResList.Add((byte)((uInputData >> 8) & 0xff));
            ConvertResList.Add((byte)((uInputData >> 16) & 0xff));
            ConvertResList.Add((byte)((uInputData >> 24) & 0xff));
            ConvertResList.Add((byte)((uInputData >> 32) & 0xff));
            ConvertResList.Add((byte)((uInputData >> 40) & 0xff));
            ConvertResList.Add((byte)((uInputData >> 48) & 0xff));
            ConvertResList.Add((byte)((uInputData >> 56) & 0xff));
        }
        /// <summary>
        /// 配置断时成像采集参数
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="_acqParamInfo"></param>
        /// <param name="tomoParam"></param>
        /// <param name="novelDICOMInfo"></param>
        public void ConfigAcqParamInfo_Tomo<T>(ref NovelSaveDcmFileAPI.AcqParamInfo _acqParamInfo, T tomoParam, NovelDICOMInfo novelDICOMInfo)
        {
            // Generic variant of the tomo acquisition helper. It accepts any parameter object with
            // a public locationScanParam field that holds an nTableTraverse field, read by
            // reflection through GetTableTraverse. Detector settings and gating data are not
            // filled here. The registration matrix is looked up by energy range, detector mode and
            // collimator instead of being taken from strNM2CTRegistrationMatrix.
            _acqParamInfo.ScanParmInfo = novelDICOMInfo.CurrentScanParam;
            _acqParamInfo.AcquisitionNumber = novelDICOMInfo.ulAcquisitionNumber.ToString();
            _acqParamInfo.ActualFrameDuration = novelDICOMInfo.ulAcqTotalTime.ToString();
            _acqParamInfo.CountRate = novelDICOMInfo.fMaxCountingRate.ToString("r");
            // The value read by reflection is scaled like in the typed helpers, so 125 becomes
            // "12.5".
            int nTableTraverse = GetTableTraverse(tomoParam);
            _acqParamInfo.TableTraverse = ((double)nTableTraverse / 10).ToString();

            _acqParamInfo.CorrectedImage = new string[] { "UNIF", "NRGY", "LIN" };
            _acqParamInfo.AcquisitionDate = novelDICOMInfo.strAcquisitionDate;
            _acqParamInfo.AcquisitionTime = novelDICOMInfo.strAcquisitionTime;
            _acqParamInfo.AcquisitionDateTime = novelDICOMInfo.strAcquisitionDate + novelDICOMInfo.strAcquisitionTime;
            _acqParamInfo.CountsAccumulated = novelDICOMInfo.dTotalGammaCount.ToString("r");
            //创建和初始化数据容器
            _acqParamInfo.NovelAcqInfo = new DicomFileAPI.NovelAcqModuleInfo();
            _acqParamInfo.NovelAcqInfo.listNMAcqAngleItemSQ = new List<DicomFileAPI.NMAcqAngleInfoItem>();
            _acqParamInfo.NovelAcqInfo.listRoiItemSQ = new List<DicomFileAPI.RoiInfoItem>();
            // Curve data is added next, followed by the looked-up registration matrix.
            // NDetectorMode from the scan parameters is cast to GantryDetectorMode for that
            // lookup, and a lookup that finds nothing leaves RegistrationMatrix null.
            _acqParamInfo.NovelAcqInfo.listCurveItemSQ = new List<DicomFileAPI.CurveInfoItem>();
            //配置曲线数据
            ConfigCurveInfo(ref _acqParamInfo, novelDICOMInfo);
            //配置配准参数
            _acqParamInfo.NovelAcqInfo.RegistrationMatrix = GetRegistrationMatrix(novelDICOMInfo.CurrentScanParam.EwParam.NEnergyRange,
                                                                                  (NovelScanLocationParam.GantryDetectorMode)novelDICOMInfo.CurrentScanParam.ScanLocationParam.NDetectorMode,
                                                                                  novelDICOMInfo.CurrentScanParam.DetImageParam.StrCollName);
            //配置采集角度信息
            foreach (var item in novelDICOMInfo.FramePosList)
            {
                DicomFileAPI.NMAcqAngleInfoItem stAcqAngleItem = new DicomFileAPI.NMAcqAngleInfoItem();
                stAcqAngleItem.R = item.StAcqPos.FGantryPos.ToString("r");	//探测器角度
                stAcqAngleItem.TableHeight = item.StAcqPos.FTableHeight.ToString("r"); //床面高度
                stAcqAngleItem.X1 = item.StAcqPos.FX1Pos.ToString("r");
                stAcqAngleItem.X2 = item.StAcqPos.FX2Pos.ToString("r");
                stAcqAngleItem.Y1 = item.StAcqPos.FY1Pos.ToString("r");
                stAcqAngleItem.Y2 = item.StAcqPos.FY2Pos.ToString("r");
                stAcqAngleItem.A1 = item.StAcqPos.FA1Pos.ToString("r");
                stAcqAngleItem.A2 = item.StAcqPos.FA2Pos.ToString("r");
                stAcqAngleItem.ZLowerTable = item.StAcqPos.FTableUnderPos.ToString("r");
                stAcqAngleItem.ZUpperTable = item.StAcqPos.FTableUpperPos.ToString("r");
                _acqParamInfo.NovelAcqInfo.listNMAcqAngleItemSQ.Add(stAcqAngleItem);
            }
            if (null != novelDICOMInfo.RadialPositionList)
            {
                _acqParamInfo.RadialPosition = novelDICOMInfo.RadialPositionList.ToArray();             //探头角度 R轴
            }
            else
            {
                _acqParamInfo.RadialPosition = new string[] { "0" };
            }
            if (null != novelDICOMInfo.ImagePositionPatientList && 0 < novelDICOMInfo.ImagePositionPatientList.Count)
            {
                _acqParamInfo.ImagePositionPatient = novelDICOMInfo.ImagePositionPatientList.ToArray();     //图像位置 扫描图的ROI区框选
            }
            if (null != novelDICOMInfo.ImageOrientationPatient)
            {
                _acqParamInfo.ImageOrientationPatient = novelDICOMInfo.ImageOrientationPatient.ToArray();
            }
        }
        /// <summary>
        /// Reads the table traverse value by reflection so the generic helper can take any
        /// parameter type; a null parameter gives 0. GetField finds only public fields, so
        /// locationScanParam and nTableTraverse must both be public fields, not properties.
        /// Convert.ToInt32 then converts whatever numeric type the field holds.
        /// </summary>
        private int GetTableTraverse<T>(T param)
        {
            Int32 nTableTraverse = 0;
            if(null != param)
            {
                Type paramType = param.GetType();
                FieldInfo scanLocationFieldInfo = paramType.GetField("locationScanParam");
                object locationScanParamData = (null != scanLocationFieldInfo) ? scanLocationFieldInfo.GetValue(param) : null;
                FieldInfo tableTraverseFieldInfo = locationScanParamData?.GetType()?.GetField("nTableTraverse");
                nTableTraverse = Convert.ToInt32(tableTraverseFieldInfo.GetValue(locationScanParamData));
            }
            return nTableTraverse;
        }
        /// <summary>
        /// 获取配准矩阵
        /// </summary>
        /// <param name="nEnergyRange"></param>
        /// <param name="nDetMode"></param>
        /// <param name="Collimator"></param>
        /// <returns></returns>
        private string[] GetRegistrationMatrix(int nEnergyRange, NovelScanLocationParam.GantryDetectorMode nDetMode, string Collimator)
        {
            // Looks up the NM-to-CT registration for the energy range, detector letter and
            // collimator, and returns it as 16 strings in row-major 4×4 order: three rows of three
            // coefficients plus a translation, then 0, 0, 0, 1. Returns null when the lookup
            // returns null or throws.
            string[] strMatrixNM2CT = null;
            string detector = "";
            // One head maps to "H", large two heads to "L" and four heads to "V". Any other mode
            // passes an empty detector string to the lookup.
            switch (nDetMode)			//当前SPECT系统的扫描模式
            {
                case NovelScanLocationParam.GantryDetectorMode.GantryDetectorOneHead:
                    {
                        detector = "H";
                        break;
                    }
                case NovelScanLocationParam.GantryDetectorMode.GantryDetectorLargeTwoHeads:
                    {
                        detector = "L";
                        break;
                    }
                case NovelScanLocationParam.GantryDetectorMode.GantryDetectorFourHeads:
                    {
                        detector = "V";
                        break;
                    }
                default:
                    break;
            }
            try
            {
                Novel_REG_CalibrationHelper.REGMatrixParam matrixTemp = novelREGCalibrationHelper.Get_REGMatrixParam(nEnergyRange, detector, Collimator);
                if (null != matrixTemp)
                {
                    // The registrationMatrixValues field is cleared and reused on every call, so this
                    // method is not reentrant on the shared Instance.
                    registrationMatrixValues.Clear();
                    registrationMatrixValues.Add(matrixTemp.X1);
                    registrationMatrixValues.Add(matrixTemp.X2);
                    registrationMatrixValues.Add(matrixTemp.X3);
                    registrationMatrixValues.Add(matrixTemp.TX);
                    registrationMatrixValues.Add(matrixTemp.Y1);
                    registrationMatrixValues.Add(matrixTemp.Y2);
                    registrationMatrixValues.Add(matrixTemp.Y3);
                    registrationMatrixValues.Add(matrixTemp.TY);
                    registrationMatrixValues.Add(matrixTemp.Z1);
                    registrationMatrixValues.Add(matrixTemp.Z2);
                    registrationMatrixValues.Add(matrixTemp.Z3);
                    registrationMatrixValues.Add(matrixTemp.TZ);
                    // This fixed bottom row turns the 12 looked-up values into a full homogeneous
                    // 4×4 matrix.
                    registrationMatrixValues.Add(0);
                    registrationMatrixValues.Add(0);
                    registrationMatrixValues.Add(0);
                    registrationMatrixValues.Add(1);
                    strMatrixNM2CT = new string[registrationMatrixValues.Count];
                    for (int i = 0; i < strMatrixNM2CT.Length; i++)
                    {
                        // Each float is formatted with the default ToString of the current
                        // culture.
                        strMatrixNM2CT[i] = registrationMatrixValues[i].ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                // A failed lookup is logged and not rethrown; the caller then stores null as the
                // matrix.
                NovelLog.WriteLog(Log4NetLevel.Error, "NovelMedicalStation",
                    "GetRegistrationMatrix", "GetRegistrationMatrix catch ex, error: {0}", ex.Message);
            }
            return strMatrixNM2CT;
        }
    }
}
