/*
 * Keeps one shared static instance of an otherwise empty helper class.
 */
namespace NovelSPECTAcqDefine
{
    public class NovelCTDICOMParamHelper
    {
        public NovelCTDICOMParamHelper()
        {
        }

        public static NovelCTDICOMParamHelper Instance = new NovelCTDICOMParamHelper();
    }
}
