namespace LabelEditor.Objects
{
    public interface IOpenAsBag
    {
        void SetSuperFileNameForOpenBag(string BagPath);
    }

    public interface ISaveAsUpdateBag
    {
        void saveAsBag(string SavePath, string OpenFileCacheTempPath);
    }
}
