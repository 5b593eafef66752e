// Stand-in for the platform's DICOM writer factory (NovelSaveDcmFactory): creates the save
// interface for an image type. The NM factory creates a NovelSaveDcmNM writer for each NM type.
using DicomFileAPI;
using NovelSaveDcmFileAPI;

namespace NovelSaveDcmFactory
{
    public interface INovelSaveDcmFileFactory
    {
        INovelSaveDcmFile CreateNovelSaveDcmFile(NOVEL_IMAGE_TYPE imageType);
    }
}

namespace NovelSaveDcmFactory.NM
{
    public class NovelSaveDcmNMFactory : INovelSaveDcmFileFactory
    {
        public INovelSaveDcmFile CreateNovelSaveDcmFile(NOVEL_IMAGE_TYPE imageType)
        {
            return new NovelSaveDcmNM(imageType);
        }
    }
}
