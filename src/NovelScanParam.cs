/*
 * Plain parameter holders for one acquisition: general data (series, operator, body part, drugs),
 * patient and table location, detector imaging, and the static and whole-body stop criteria. The
 * class for each acquisition type bundles the general, location and imaging blocks; the static
 * class adds its stop criteria, the whole-body class adds its own, and the gated tomographic class
 * only inherits the tomographic one. Every reference field of a block starts as null or as a new
 * instance, and each parameter object creates its own blocks. The only computed value is the
 * injected dose.
 */
using System;
using System.Collections.Generic;

namespace NovelSPECTAcqDefine
{
    /// <summary>
    /// 通用扫描参数：序列、操作者、部位、药物
    /// </summary>
    public class NovelGeneralScanParam
    {
        public string strSeriesName = null;
        public string strOperatorName = null;
        public string strBodyPart = null;
        /// <summary>
        /// Both drug lists start empty rather than null, so callers can Add to them at once, as the
        /// example does.
        /// </summary>
        public List<MedicinalParam> medicinalParamList = new List<MedicinalParam>();
        public List<InterventionDrugParam> interventionDrugParamList = new List<InterventionDrugParam>();

        /// <summary>
        /// 放射性药物
        /// </summary>
        public class MedicinalParam
        {
            public string strMedicinalName = null;
            public string strRadiopharmaceuticalRoute = null;
            public float fRadiopharmaceuticalVolume = 0;
            /// <summary>
            /// With no initializer this is DateTime.MinValue until it is set.
            /// </summary>
            public DateTime tmInjectionTime;
            public float fActivityBeforeInjection = 0;     //注射前测得的活度
            public float fResidualActivity = 0;            //注射后针筒残留活度

            /// <summary>
            /// 注射剂量：注射前活度减去残留活度
            /// </summary>
            public float GetRadionuclideDose()
            {
                // Nothing clamps the result, so a residual larger than the pre-injection activity
                // gives a negative dose; 185 - 4.5 gives 180.5.
                return fActivityBeforeInjection - fResidualActivity;
            }
        }

        /// <summary>
        /// 介入药物
        /// </summary>
        public class InterventionDrugParam
        {
            public string strInterventionDrugName = null;
            public DateTime tmInterventionDrugTime;
            public float fInterventionDrugDose = 0;
        }
    }

    /// <summary>
    /// 病人位置、床和探头模式
    /// </summary>
    public class NovelScanLocationParam
    {
        /// <summary>
        /// Enum fields with no initializer take value 0, the first declared member: Prone,
        /// HeadFirst and OneHead.
        /// </summary>
        public NovelPatientPositionType ePatientPosType;
        public NovelPatientOrientationType ePatientOrienType;
        public int nTableTraverse = 0;          //床移动距离 mm
        public bool bBodyContour = false;       //身体轮廓
        public GantryDetectorMode eDetectorMode;

        /// <summary>
        /// Members are numbered 0 to 3 in the order they are declared, so reordering them changes
        /// their numeric values and the default of every field that is left unset.
        /// </summary>
        public enum NovelPatientPositionType
        {
            NovelPatientPositionProne,
            NovelPatientPositionSupine,
            NovelPatientPositionDecubitusRight,
            NovelPatientPositionDecubitusLeft
        }

        public enum NovelPatientOrientationType
        {
            NovelPatientOrientationHeadFirst,
            NovelPatientOrientationFeetFirst,
            NovelPatientOrientationLeftFirst,
            NovelPatientOrientationRightFirst,
            NovelPatientOrientationAnteriorFirst,
            NovelPatientOrientationPosteriorFirst
        }

        public enum GantryDetectorMode
        {
            GantryDetectorOneHead,
            GantryDetectorLargeTwoHeads,
            GantryDetectorFourHeads
        }
    }

    /// <summary>
    /// 探测器成像参数
    /// </summary>
    public class NovelDetectorImaging
    {
        /// <summary>
        /// Starts empty; each entry pairs a detector index with its view ID.
        /// </summary>
        public List<NovelSingleDetectorInfo> vecSingleDetectorInfo = new List<NovelSingleDetectorInfo>();
        public string strEnergySession = null;
        public double dRotate = 0;
        public double dPanX = 0;
        public double dPanY = 0;

        public enum NovelDetectorIndex
        {
            EnumNovelDetectorIndexEUAL,
            EnumNovelDetectorIndexEUBL
        }

        public class NovelSingleDetectorInfo
        {
            /// <summary>
            /// Defaults to EUAL, the first member, when it is not set.
            /// </summary>
            public NovelDetectorIndex eDetectorIndex;
            public string strDetViewID = null;
        }
    }

    /// <summary>
    /// 静态采集停止条件
    /// </summary>
    public class NovelStaticScanStopCriteria
    {
        /// <summary>
        /// Each flag goes with its own limit: bStopOnTime with nTotalTime and bStopByCounts with
        /// nTotalKCounts. Both flags are false by default.
        /// </summary>
        public bool bStopOnTime = false;
        /// <summary>
        /// As milliseconds in an int, the largest value is 2147483647, about 24.8 days.
        /// </summary>
        public int nTotalTime = 0;              //ms
        public bool bStopByCounts = false;
        public int nTotalKCounts = 0;
        /// <summary>
        /// Defaults to EUAL when it is not set, like the other detector index fields.
        /// </summary>
        public NovelDetectorImaging.NovelDetectorIndex eReachOnDetector;
        public string strReachOnEnergySet = null;
    }

    /// <summary>
    /// 全身采集停止条件
    /// </summary>
    public class NovelWholeBodyScanStopCriteria
    {
        public WholeBodyScanMode eScanMode;
        /// <summary>
        /// Speed is in cm/min, and the start and stop positions are in cm.
        /// </summary>
        public int nTableScanSpeedWB = 0;       //cm/min
        public double dStartScanWB = 0;         //cm
        public double dStopScanWB = 0;          //cm

        public enum WholeBodyScanMode
        {
            /// <summary>
            /// This is the only declared member, so it is also the value an unset eScanMode has.
            /// </summary>
            EnumSinglePass
        }
    }

    public class NovelWholeBodyScanParam
    {
        /// <summary>
        /// Each new parameter object creates its own blocks, so two objects share a block only if
        /// one is assigned to the other.
        /// </summary>
        public NovelGeneralScanParam genenralScanParam = new NovelGeneralScanParam();
        public NovelScanLocationParam locationScanParam = new NovelScanLocationParam();
        public NovelDetectorImaging detectorImageParam = new NovelDetectorImaging();
        public NovelWholeBodyScanStopCriteria wbStopCriteria = new NovelWholeBodyScanStopCriteria();
    }

    public class NovelStaticScanParam
    {
        public NovelGeneralScanParam genenralScanParam = new NovelGeneralScanParam();
        public NovelScanLocationParam locationScanParam = new NovelScanLocationParam();
        public NovelDetectorImaging detectorImageParam = new NovelDetectorImaging();
        /// <summary>
        /// Only the static parameter class carries a static stop-criteria block.
        /// </summary>
        public NovelStaticScanStopCriteria staticStopCriteria = new NovelStaticScanStopCriteria();
    }

    public class NovelDynamicScanParam
    {
        public NovelGeneralScanParam genenralScanParam = new NovelGeneralScanParam();
        public NovelScanLocationParam locationScanParam = new NovelScanLocationParam();
        public NovelDetectorImaging detectorImageParam = new NovelDetectorImaging();
    }

    public class NovelGatedScanParam
    {
        public NovelGeneralScanParam genenralScanParam = new NovelGeneralScanParam();
        public NovelScanLocationParam locationScanParam = new NovelScanLocationParam();
        public NovelDetectorImaging detectorImageParam = new NovelDetectorImaging();
    }

    public class NovelTomoScanParam
    {
        public NovelGeneralScanParam genenralScanParam = new NovelGeneralScanParam();
        public NovelScanLocationParam locationScanParam = new NovelScanLocationParam();
        public NovelDetectorImaging detectorImageParam = new NovelDetectorImaging();
    }

    /// <summary>
    /// 门控断层：断层参数加门控（门控参数在扫描协议的停止条件里）
    /// </summary>
    public class NovelGatedTomoScanParam : NovelTomoScanParam
    {
    }

    /// <summary>
    /// MPH校准采集（静态采集）
    /// </summary>
    public class NovelMPHCalibrationScanParam
    {
        /// <summary>
        /// Holds the same three blocks as the other types and has no stop-criteria block.
        /// </summary>
        public NovelGeneralScanParam genenralScanParam = new NovelGeneralScanParam();
        public NovelScanLocationParam locationScanParam = new NovelScanLocationParam();
        public NovelDetectorImaging detectorImageParam = new NovelDetectorImaging();
    }
}
