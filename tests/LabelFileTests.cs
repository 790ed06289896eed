using System;
using System.IO;
using CommonLibrary.Comm;
using LabelEditor;
using Xunit;

namespace LabelDesigner.Tests
{
    public class LabelFileTests
    {
        /// <summary>
        /// Runs test with a new folder holding logo.png, which is deleted afterwards.
        /// </summary>
        private static void WithPicture(Action<string, string> test)
        {
            string dir = Path.Combine(Path.GetTempPath(), "bag-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string file = Path.Combine(dir, "logo.png");
            File.WriteAllText(file, "png");
            try
            {
                test(dir, file);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void Saving_a_package_into_the_folder_its_files_are_in_keeps_them()
        {
            WithPicture((dir, file) =>
            {
                Assert.Equal("\\logo.png", FileBagHelp.CopyFile(dir, file));
                Assert.Equal("png", File.ReadAllText(file));
            });
        }

        [Fact]
        public void A_package_name_without_its_bag_folder_is_found_beside_the_label()
        {
            // As a copy of a package's picture (pasted, previewed, printed) names it: no BagPath.
            WithPicture((dir, file) =>
            {
                var name = new SuperFileName { AbsoluteName = "\\logo.png", RelativeName = "\\logo.png" };
                Assert.Equal(file, name.GetActualName(Path.Combine(dir, "label.wdf")));
            });
        }
    }
}
