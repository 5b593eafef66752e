// Stand-in for the platform's DICOM file library (DicomFileAPI): the NM image types and the data
// of the Novel NM acquisition module, as the acquisition library fills them. NovelSaveDcmNM
// writes the module into one private block.
using System;
using System.Collections.Generic;

namespace DicomFileAPI
{
    public enum NOVEL_IMAGE_TYPE
    {
        NOVEL_WHOLE_BODY,
        NOVEL_STATIC,
        NOVEL_DYNAMIC,
        NOVEL_GATED,
        NOVEL_TOMO,
        NOVEL_GATED_TOMO
    }

    public class NovelAcqModuleInfo
    {
        public List<NMAcqAngleInfoItem> listNMAcqAngleItemSQ;
        public List<RoiInfoItem> listRoiItemSQ;
        public List<CurveInfoItem> listCurveItemSQ;
        public NovelAcqDetEnergyImageParams NovelAcqDetEnergyImageParams;
        public NovelAcqStop_StaticParams NovelAcqStop_StaticParams;
        /// <summary>The NM-to-CT registration, a 4x4 matrix row by row.</summary>
        public string[] RegistrationMatrix;
    }

    /// <summary>Gantry, detector and table positions of one frame.</summary>
    public class NMAcqAngleInfoItem
    {
        public string R;
        public string TableHeight;
        public string X1;
        public string X2;
        public string Y1;
        public string Y2;
        public string A1;
        public string A2;
        public string ZLowerTable;
        public string ZUpperTable;
    }

    /// <summary>A region of interest; the acquisition library creates its list and adds none.</summary>
    public class RoiInfoItem
    {
    }

    /// <summary>One curve, written into a curve group 50xx.</summary>
    public class CurveInfoItem
    {
        public UInt16 CurveDimensions;
        public UInt16 NumberOfPoints;
        public string TypeOfData;
        public string CurveDescription;
        public string[] AxisUnits;
        public string[] AxisLabels;
        public UInt16 DataValueRepresentation;
        public UInt16[] MinimumCoordinateValue;
        public UInt16[] MaximumCoordinateValue;
        public string[] CurveRange;
        public UInt16[] CurveDataDescriptor;
        public UInt16[] CoordinateStartValue;
        public UInt16[] CoordinateStepValue;
        public string CurveLabel;
        public string[] CurveColor;
        public byte[] CurveData;
    }

    public class NovelAcqDetEnergyImageParams
    {
        public string GantryDetectorMode;
        public string ContourTracing;
        public string FirstViewName;
        public string SecondViewName;
        public string EnergySession;
        public string Ratation;
        public string PanX;
        public string PanY;
    }

    public class NovelAcqStop_StaticParams
    {
        public string StopOnTime;
        public string ScanTime;
        public string StopOnCounts;
        public string StopCounts;
        public string ReachOnType;
        public string EnergySet;
    }
}
