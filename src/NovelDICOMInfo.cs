/*
 * Groups the values collected for one acquisition as public fields: scan protocol and
 * registration, image path, acquisition number, date and time text, count and time totals, frame
 * and position lists, per-detector energy curves and heartbeat data. The class has no behavior, so
 * callers fill and read these fields directly.
 */
using System.Collections.Generic;
using NMScanDataTypeDef;

namespace NovelSPECTAcqDefine
{
    public class NovelDICOMInfo
    {
        public NmScanEntireProtoParam CurrentScanParam = null;
        public NovelDBDefine.DTO.Scan.RegisterDTO CurrentRegist = null;

        public string strAcqImagePath = null;        //采集图像保存路径

        public ulong ulAcquisitionNumber = 0;       // 采集号

        public string strAcquisitionDate = null;        //采集日期
        public string strAcquisitionTime = null;        //采集时间
        public float fMaxCountingRate = 0;          //最大计数率       21D9 1119
        public double dTotalGammaCount = 0.0;         //总计数        累加projectdata 
        public ulong ulAcqTotalTime = 0;      //采集总时间        累加

        //新气球使用参数
        public List<AcqInfoNotify> FramePosList = null;        //探头和图像位置信息list
        public List<string> RadialPositionList = null;      //加到headinfo里面去  录采集配置信息尖尖 22211008

        //新增球数据使用的DICOM参数
        public List<string> FrameInfoList;       //录 S帧开始时间，E帧结束时间  没有专门的DICOM标记，后期可以加一个专用标记
        public List<string> ROIInfoList;        //录 rio半径   加到1D11 1003字段
        public string strNM2CTRegistrationMatrix;    //33 01 1214  4*4的矩阵，原版列举16个数据，拼接在一个字符串里面
        public List<string> ImagePositionPatientList;     //录 扫描的床位置 "0020,0032"
        public List<string> ImageOrientationPatient;     //20 37 门方向及位置  135* collimater  值:index   29 01 1007[135180] string

        /// <summary>
        /// Nested lists of unsigned counts, with one inner list per entry for detector 1 and a
        /// matching field for detector 2 below; both start null.
        /// </summary>
        public List<List<ulong>>  Detector1EnergyCurveList = null;
        public List<List<ulong>>  Detector2EnergyCurveList = null;

        public List<string> HeartbeatInfoList = null;
        public ulong iAvgBpm = 0;
    }
}
