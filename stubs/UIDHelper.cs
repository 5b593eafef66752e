// Stand-in for the platform's DICOM UID service (NovelDicomHelper): every UID is "2.25." followed
// by a new random UUID read as one unsigned number, which is unique without a registered root.
using System;
using System.Numerics;

namespace NovelDicomHelper
{
    public static class UIDHelper
    {
        public static string CreateSeriesInstanceUID(uint studyNumber, uint seriesNumber)
        {
            return NewUID();
        }

        internal static string NewUID()
        {
            return "2.25." + new BigInteger(Guid.NewGuid().ToByteArray(), isUnsigned: true).ToString();
        }
    }
}
