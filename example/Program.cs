/*
 * Fills a static scan parameter set, a registration record and an acquisition record, then hands
 * all three to the save helper and prints its answer. The output folder comes from the platform
 * configuration and is listed before the save. Listing it first lets only the files the save added
 * be printed afterward.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NMScanDataTypeDef;
using NovelDBDefine.DTO.Scan;
using NovelMedicalPlatformConfigNS;
using NovelSPECTAcqDefine;

// Saves one static acquisition of two 64x64 sample frames as the workstation does, then prints the
// result and the DICOM file written into the configured output folder.
NovelStaticScanParam staticParam = new NovelStaticScanParam();
staticParam.genenralScanParam.strSeriesName = "Thyroid static";
staticParam.genenralScanParam.strOperatorName = "王芳";
staticParam.genenralScanParam.strBodyPart = "甲状腺";
// GetRadionuclideDose on this entry gives 185 - 4.5 = 180.5, in whatever unit both activities are
// entered.
staticParam.genenralScanParam.medicinalParamList.Add(new NovelGeneralScanParam.MedicinalParam
{
    strMedicinalName = "Tc99m-Pertechnetate",
    strRadiopharmaceuticalRoute = "IV",
    fRadiopharmaceuticalVolume = 1.5f,
    tmInjectionTime = DateTime.Now.AddMinutes(-20),
    fActivityBeforeInjection = 185,
    fResidualActivity = 4.5f
});
staticParam.locationScanParam.ePatientPosType = NovelScanLocationParam.NovelPatientPositionType.NovelPatientPositionSupine;
staticParam.locationScanParam.ePatientOrienType = NovelScanLocationParam.NovelPatientOrientationType.NovelPatientOrientationHeadFirst;
staticParam.detectorImageParam.strEnergySession = "UNIFORM";
staticParam.staticStopCriteria.bStopOnTime = true;
// nTotalTime is in milliseconds, so 300000 is five minutes; ulAcqTotalTime below carries the same
// value.
staticParam.staticStopCriteria.nTotalTime = 300000;

RegisterDTO regist = new RegisterDTO();
regist.Patient.PatientName = "张三";
regist.Patient.PatientID = "P0001";
regist.Patient.Birthday = new DateTime(1970, 5, 1);
regist.Patient.Sex = "M";
regist.CheckInfo.PatientAge = "56Y";
regist.CheckInfo.PatientSize = "172";
regist.CheckInfo.PatientWeight = "68";
regist.CheckInfo.StudyID = "S0001";
regist.CheckInfo.StudyUID = "2.25.2718281828459045235360287471352662497";

NovelDICOMInfo info = new NovelDICOMInfo();
info.CurrentScanParam = new NmScanEntireProtoParam { ScanLocationParam = new NmScanLocationParam(), DetImageParam = new NmDetImageParam { StrCollName = "LEHR" } };
info.CurrentRegist = regist;
info.strAcqImagePath = Path.Combine(AppContext.BaseDirectory, "frames");
info.ulAcquisitionNumber = 1;
info.ulAcqTotalTime = 300000;
info.dTotalGammaCount = 1250000;
info.fMaxCountingRate = 4200;
info.FramePosList = new List<AcqInfoNotify> { new AcqInfoNotify { StAcqPos = new NmAcqPosition { FTableHeight = 45.5f } } };

string outPutPath = NovelMedicalPlatformConfig.Instance().GetConfigValue(@"SystemConfig\DICOMOutPutPath");
// A folder that does not exist yet gives an empty snapshot, so every file found after the save
// counts as new.
HashSet<string> before = new HashSet<string>(Directory.Exists(outPutPath) ? Directory.GetFiles(outPutPath) : new string[0]);
bool result = NovelSPECTSaveDICOMParamHelper.Instance.SetSaveDICOMParam(staticParam, info);
Console.WriteLine("SetSaveDICOMParam: " + result);
// Paths are compared exactly as GetFiles returns them, so a file rewritten under a name that was
// already there is not printed.
foreach (string file in Directory.GetFiles(outPutPath).Where(f => !before.Contains(f)))
{
    Console.WriteLine("written: " + file);
}
