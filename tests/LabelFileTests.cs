/*
 * Covers saving a label as a package. The data manager and the label properties each copy the
 * files they reference into the package folder and then point at the copies. When a file of that
 * name is already there, the copy gets a numbered name.
 */
using System;
using System.IO;
using LabelEditor;
using Beldator.Utilities;
using LabelEditor.Objects;
using Xunit;

namespace LabelDesigner.Tests
{
    public class LabelFileTests
    {
        [Fact]
        public void Save_as_copies_the_label_files_into_the_package_beside_the_files_there()
        {
            // A fresh folder per run keeps runs apart. Both subfolders get a logo.png and
            // items.csv with different contents, so a copy that overwrote a file instead of
            // renaming would be caught.
            string dir = Path.Combine(Path.GetTempPath(), "bag-" + Guid.NewGuid().ToString("N"));
            string from = Path.Combine(dir, "from"), bag = Path.Combine(dir, "bag");
            Directory.CreateDirectory(from);
            Directory.CreateDirectory(bag);
            File.WriteAllText(Path.Combine(from, "logo.png"), "background");
            File.WriteAllText(Path.Combine(from, "items.csv"), "Code\n1\n");
            File.WriteAllText(Path.Combine(bag, "logo.png"), "another picture");
            File.WriteAllText(Path.Combine(bag, "items.csv"), "Code\n2\n");
            // theLabelFile is static and shared, so its old value is kept here and restored in the
            // finally block.
            string oldLabel = DataManager.theLabelFile;
            try
            {
                // A label beside its picture and text data, saved as a package into a folder that
                // holds another logo.png and items.csv, as DoSaveAsFile joins the parts.
                DataManager.theLabelFile = Path.Combine(from, "label.wdf");
                var labelProperty = new LabelProperty { BackgroundFile = new SuperFileName(DataManager.theLabelFile, Path.Combine(from, "logo.png")) };
                var dataManager = new DataManager { ExternalDataType = ExternalDataType.Text, ConnectionString = new SuperFileName(DataManager.theLabelFile, Path.Combine(from, "items.csv")) };
                dataManager.DataTableDesc = new TableDesc(new TableName(TableType.Table, "items.csv"), new System.Collections.ArrayList());
                // The data manager is told the label's new path inside the package before any part
                // copies its files.
                dataManager.UpdateActualDataFile(DataManager.theLabelFile, Path.Combine(bag, "label.wdf"));
                foreach (ISaveAsUpdateBag part in new ISaveAsUpdateBag[] { dataManager, labelProperty })
                {
                    // Each part copies first and only then rebases its names on the package, so
                    // the copies are taken from the source folder.
                    part.saveAsBag(bag, from);
                    ((IOpenAsBag)part).SetSuperFileNameForOpenBag(bag);
                }

                Assert.Equal("\\logo(1).png", labelProperty.BackgroundFile.RelativeName);
                Assert.Equal("background", File.ReadAllText(Path.Combine(bag, "logo(1).png")));
                Assert.Equal("another picture", File.ReadAllText(Path.Combine(bag, "logo.png")));
                // The text source reads its own copy: the table is the file.
                Assert.Equal("\\items(1).csv", dataManager.ConnectionString.AbsoluteName);
                Assert.Equal("items(1).csv", dataManager.DataTableDesc.Name.Name);
                // Two files were already there and two copies were added; the label file itself is
                // never written.
                Assert.Equal(4, Directory.GetFiles(bag).Length);
            }
            finally
            {
                DataManager.theLabelFile = oldLabel;
                Directory.Delete(dir, true);
            }
        }
    }
}
