/*
 * Catches missing embedded resources. Every cursor and image pack URI written in the editor's
 * source must appear among the resource keys compiled into the library assembly, and the theme
 * dictionaries the controls need must be there too.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Text.RegularExpressions;
using Xunit;

namespace LabelDesigner.Tests
{
    public class PackResourceTests
    {
        [Fact]
        public void Every_cursor_image_and_dictionary_the_editor_loads_is_in_its_assembly()
        {
            Func<string, HashSet<string>> resources = name =>
            {
                var keys = new HashSet<string>();
                Assembly asm = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name + ".dll"));
                // WPF compiles XAML and resource files into the assembly's name.g.resources
                // stream, keyed by lowercase relative path, which is why the URIs are lowercased
                // before lookup.
                using (var reader = new ResourceReader(asm.GetManifestResourceStream(name + ".g.resources")))
                    foreach (DictionaryEntry entry in reader)
                        keys.Add((string)entry.Key);
                return keys;
            };
            var names = resources("LabelEditorLibrary");

            string root = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the test output folder to the folder holding the solution file, where
            // the source projects live.
            while (!File.Exists(Path.Combine(root, "LabelDesigner.sln")))
                root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
            var uris = new[] { "LabelEditor", "LabelEditorApp" }
                .SelectMany(part => Directory.GetFiles(Path.Combine(root, part, "src"), "*.cs", SearchOption.AllDirectories))
                .SelectMany(file => Regex.Matches(File.ReadAllText(file), "\"/?LabelEditorLibrary;component/([^\"]+\\.(cur|png))\"").Cast<Match>())
                .ToList();
            // Without this check the loop below would pass trivially if the pattern matched
            // nothing.
            Assert.NotEmpty(uris);
            foreach (Match uri in uris)
                Assert.Contains(uri.Groups[1].Value.ToLowerInvariant(), names);
            Assert.Contains("themes/generic.baml", names);
            Assert.Contains("resources/style/zh-cn.baml", names);
            // BarcodeControl's DefaultStyleKey is looked up in its own assembly's theme dictionary.
            Assert.Contains("themes/generic.baml", resources("Milelix.PixelAlignControl"));
        }
    }
}
