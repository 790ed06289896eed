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
            var names = new HashSet<string>();
            Assembly lib = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LabelEditorLibrary.dll"));
            using (var reader = new ResourceReader(lib.GetManifestResourceStream("LabelEditorLibrary.g.resources")))
                foreach (DictionaryEntry entry in reader)
                    names.Add((string)entry.Key);

            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "LabelDesigner.sln")))
                root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
            var uris = new[] { "006_LabelEditor", "007_LabelEditorApp" }
                .SelectMany(part => Directory.GetFiles(Path.Combine(root, part, "src"), "*.cs", SearchOption.AllDirectories))
                .SelectMany(file => Regex.Matches(File.ReadAllText(file), "\"(/?)LabelEditorLibrary;component/([^\"]+\\.(cur|png))\"").Cast<Match>())
                .ToList();
            Assert.NotEmpty(uris);
            foreach (Match uri in uris)
            {
                Assert.True(uri.Groups[1].Value == "/", uri.Value + " lacks its leading /");
                Assert.Contains(uri.Groups[2].Value.ToLowerInvariant(), names);
            }
            Assert.Contains("themes/generic.baml", names);
            Assert.Contains("resources/style/zh-cn.baml", names);
        }
    }
}
