using System;
using System.Globalization;
using System.IO;

namespace NovelSPECTAcqDefine
{
    /// <summary>
    /// NM到CT配准校准：从随程序发布的校准文件 Novel_REG_Calibration.csv 读取
    /// </summary>
    public class Novel_REG_CalibrationHelper
    {
        /// <summary>
        /// The file beside the assembly: one line an entry, "energy range, detector code (H, L, V),
        /// collimator, X1, X2, X3, TX, Y1, Y2, Y3, TY, Z1, Z2, Z3, TZ"; lines starting with # are
        /// comments.
        /// </summary>
        private static readonly string CalibrationFile = Path.Combine(AppContext.BaseDirectory, "Novel_REG_Calibration.csv");

        /// <summary>
        /// 配准矩阵参数：旋转(X1..Z3)与平移(TX, TY, TZ)
        /// </summary>
        public class REGMatrixParam
        {
            public float X1, X2, X3, TX;
            public float Y1, Y2, Y3, TY;
            public float Z1, Z2, Z3, TZ;
        }

        /// <summary>
        /// The entry for the energy range, detector code and collimator, or null when the file has none.
        /// </summary>
        public REGMatrixParam Get_REGMatrixParam(int energyRange, string detectorCode, string collimator)
        {
            foreach (string line in File.ReadAllLines(CalibrationFile))
            {
                string[] fields = line.Split(',');
                if (line.StartsWith("#") || 15 != fields.Length ||
                    energyRange.ToString() != fields[0].Trim() || detectorCode != fields[1].Trim() || collimator != fields[2].Trim())
                {
                    continue;
                }
                float[] v = Array.ConvertAll(fields[3..], f => float.Parse(f, CultureInfo.InvariantCulture));
                return new REGMatrixParam
                {
                    X1 = v[0], X2 = v[1], X3 = v[2], TX = v[3],
                    Y1 = v[4], Y2 = v[5], Y3 = v[6], TY = v[7],
                    Z1 = v[8], Z2 = v[9], Z3 = v[10], TZ = v[11]
                };
            }
            return null;
        }
    }
}
