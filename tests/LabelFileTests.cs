using System;
using System.IO;
using LabelEditor;
using LabelEditor.Objects;
using Xunit;

namespace LabelDesigner.Tests
{
    public class LabelFileTests
    {
        [Fact]
        public void Save_as_copies_the_label_files_into_the_package_beside_the_files_there()
        {
            string dir = Path.Combine(Path.GetTempPath(), "bag-" + Guid.NewGuid().ToString("N"));
            string from = Path.Combine(dir, "from"), bag = Path.Combine(dir, "bag");
            Directory.CreateDirectory(from);
            Directory.CreateDirectory(bag);
            File.WriteAllText(Path.Combine(from, "logo.png"), "background");
            File.WriteAllText(Path.Combine(from, "items.csv"), "Code\n1\n");
            File.WriteAllText(Path.Combine(bag, "logo.png"), "another picture");
            File.WriteAllText(Path.Combine(bag, "items.csv"), "Code\n1\n");
            string oldLabel = DataManager.theLabelFile;
            try
            {
                // A label beside its files, saved as a package into a folder that holds another
                // logo.png and a copy of its data file, as DoSaveAsFile joins the parts.
                DataManager.theLabelFile = Path.Combine(from, "label.wdf");
                var labelProperty = new LabelProperty { BackgroundFile = new SuperFileName(DataManager.theLabelFile, Path.Combine(from, "logo.png")) };
                var dataManager = new DataManager { ConnectionString = new SuperFileName(DataManager.theLabelFile, Path.Combine(from, "items.csv")) };
                dataManager.UpdateActualDataFile(DataManager.theLabelFile, Path.Combine(bag, "label.wdf"));
                foreach (ISaveAsUpdateBag part in new ISaveAsUpdateBag[] { dataManager, labelProperty })
                {
                    part.saveAsBag(bag, from);
                    ((IOpenAsBag)part).SetSuperFileNameForOpenBag(bag);
                }

                Assert.Equal("\\logo(1).png", labelProperty.BackgroundFile.RelativeName);
                Assert.Equal("background", File.ReadAllText(Path.Combine(bag, "logo(1).png")));
                Assert.Equal("another picture", File.ReadAllText(Path.Combine(bag, "logo.png")));
                Assert.Equal("\\items.csv", dataManager.ConnectionString.AbsoluteName);
                Assert.Equal(3, Directory.GetFiles(bag).Length);
                // A copy of the name without the bag folder (pasted, previewed, printed) finds it
                // beside the saved label.
                var copy = new SuperFileName { AbsoluteName = "\\logo(1).png", RelativeName = "\\logo(1).png" };
                Assert.Equal(Path.Combine(bag, "logo(1).png"), copy.GetActualName(Path.Combine(bag, "label.wdf")));
            }
            finally
            {
                DataManager.theLabelFile = oldLabel;
                Directory.Delete(dir, true);
            }
        }
    }
}
