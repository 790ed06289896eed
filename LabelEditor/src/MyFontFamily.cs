using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Markup;
using System.Windows.Media;

namespace LabelEditor
{
    /// <summary>
    /// Entry of the font list. There is one shared entry per font, so an entry found by
    /// GetMyFontFamily can be selected in any combo box filled from AllFontFamilies. An entry with
    /// the Source "-" stands for no single font and is listed last.
    /// </summary>
    public class MyFontFamily
    {
        public FontFamily FontFamily { get; private set; }
        public string Source { get { return FontFamily.Source; } }

        private static List<MyFontFamily> _allFontFamilies;

        /// <summary>
        /// The system fonts sorted by shown name, then the "-" entry. Built on first use.
        /// </summary>
        public static List<MyFontFamily> AllFontFamilies
        {
            get
            {
                if (_allFontFamilies == null)
                {
                    _allFontFamilies = Fonts.SystemFontFamilies.Select(f => new MyFontFamily(f)).OrderBy(f => f.ToString(), StringComparer.CurrentCultureIgnoreCase).ToList();
                    _allFontFamilies.Add(new MyFontFamily(new FontFamily("-")));
                }
                return _allFontFamilies;
            }
        }

        protected MyFontFamily(FontFamily fontFamily)
        {
            FontFamily = fontFamily;
        }

        /// <summary>
        /// Returns the shared entry of a font by its source, ignoring case, or null when the font
        /// is not listed.
        /// </summary>
        public static MyFontFamily GetMyFontFamily(string source)
        {
            return AllFontFamilies.FirstOrDefault(f => string.Equals(f.Source, source, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The font's name in the user's language when it has one, else its source.
        /// </summary>
        public override string ToString()
        {
            string name;
            if (FontFamily.FamilyNames.TryGetValue(XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentUICulture.IetfLanguageTag), out name))
                return name;
            return Source;
        }
    }
}
