/*
 * Checks that a version archive is extracted over the program folder. Same-named files are
 * overwritten and subfolders are created, while files the archive does not carry are left
 * untouched.
 */
using System.IO;
using System.IO.Compression;
using ApplicationUpdater;
using Xunit;

namespace LabelDesigner.Tests
{
    public class UpdaterTests
    {
        [Fact]
        public void A_version_archive_replaces_the_programs_files_and_leaves_the_others()
        {
            string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            string app = Path.Combine(root, "app");
            Directory.CreateDirectory(app);
            File.WriteAllText(Path.Combine(app, "LabelEditorApp.exe"), "old");
            // The archive has no copy of this user file, which shows that replacement goes entry
            // by entry rather than wiping the folder.
            File.WriteAllText(Path.Combine(app, "user.wdf"), "mine");
            string archive = Path.Combine(root, "2.0.0.0.zip");
            using (ZipArchive zip = ZipFile.Open(archive, ZipArchiveMode.Create))
            {
                using (var w = new StreamWriter(zip.CreateEntry("LabelEditorApp.exe").Open())) w.Write("new");
                // An entry with a folder path checks that missing subdirectories are created.
                using (var w = new StreamWriter(zip.CreateEntry("Template/a.wdf").Open())) w.Write("tpl");
            }

            Updater.ReplaceFiles(archive, app);

            Assert.Equal("new", File.ReadAllText(Path.Combine(app, "LabelEditorApp.exe")));
            Assert.Equal("tpl", File.ReadAllText(Path.Combine(app, "Template", "a.wdf")));
            Assert.Equal("mine", File.ReadAllText(Path.Combine(app, "user.wdf")));
            Directory.Delete(root, true);
        }
    }
}
