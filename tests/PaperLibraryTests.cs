/*
 * Loads the shipped paper library and filters its groups through an ini file. Then checks that
 * each stock's background picture extracts to a temporary PNG.
 */
using System.IO;
using System.Linq;
using Beldator.Utilities;
using LabelEditor;
using Milelix.PaperLibrary;
using Xunit;

namespace LabelDesigner.Tests
{
    public class PaperLibraryTests
    {
        [Fact]
        public void Shipped_stocks_load_with_their_background_pictures()
        {
            // as PapersInfo.PaperLibrary joins it, and each stock's picture as the label-properties
            // dialog and DesignerCanvas.RefreshLabelTypeBackgroundImage take it
            Papers papers = Papers.Load(PaperSync.GetLibraryFile());
            Assert.False(new PaperSync().SyncLocal(ref papers, false, "none.ini"));
            // With none.ini every shipped stock survives the filter. Each is named group/paper for
            // the lookups below.
            papers = PaperFilter.Filter(papers, "none.ini");
            var types = papers.Groups.SelectMany(g => g.Papers.Select(p => g.Name + "/" + p)).ToList();
            Assert.Equal(new[] { "Labels/40x30", "Labels/60x40", "Tags/30x50" }, types);
            foreach (string type in types)
            {
                using (TempFile picture = PapersInfo.LoadPaperImage(type))
                {
                    Assert.EndsWith(".png", picture.Name);
                    // The first four bytes must open the PNG signature, showing that real image
                    // data was written and not just a file name.
                    Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, File.ReadAllBytes(picture.Name).Take(4));
                }
            }
            Assert.Null(PapersInfo.LoadPaperImage(null));
        }

        [Fact]
        public void The_ini_keeps_only_the_groups_it_names()
        {
            string ini = Path.GetTempFileName();
            // Only Groups under [Papers] counts, and spaces around the equals sign are allowed;
            // the Labels entry under [Other] is ignored.
            File.WriteAllText(ini, "[Other]\nGroups=Labels\n[Papers]\nGroups = Tags\n");
            Papers papers = PaperFilter.Filter(Papers.Load(PaperSync.GetLibraryFile()), ini);
            File.Delete(ini);
            Assert.Equal(new[] { "Tags" }, papers.Groups.Select(g => g.Name));
        }
    }
}
