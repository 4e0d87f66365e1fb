namespace Playout
{
    using System;
    using System.Reflection;

    /// <summary>
    /// The product's names, from the assembly's product attribute.
    /// </summary>
    internal static class ProductData
    {
        public static string ProductNameShort
        {
            get { return ((AssemblyProductAttribute)Attribute.GetCustomAttribute(typeof(ProductData).Assembly, typeof(AssemblyProductAttribute))).Product; }
        }
    }

    /// <summary>
    /// Texts of the message window.
    /// </summary>
    internal static class Strings
    {
        internal static class Common
        {
            public const string DonotShowTxt = "Do not show this message again";
        }
    }

    /// <summary>
    /// The reading direction of the user interface language.
    /// </summary>
    internal static class TranslationCentral
    {
        public static System.Windows.Forms.RightToLeft ApplicationDirection
        {
            get
            {
                return System.Globalization.CultureInfo.CurrentUICulture.TextInfo.IsRightToLeft
                    ? System.Windows.Forms.RightToLeft.Yes : System.Windows.Forms.RightToLeft.No;
            }
        }
    }

    internal static class CPublic
    {
        /// <summary>
        /// Applies an item's inline style ("color: white; background-color: #202020") to a form.
        /// </summary>
        internal static class ExternalStyle
        {
            public static void ApplyStyles(System.Windows.Forms.Form form, string css)
            {
                foreach (string declaration in css.Split(';'))
                {
                    string[] pair = declaration.Split(new[] { ':' }, 2);
                    if (pair.Length != 2)
                        continue;
                    string name = pair[0].Trim().ToLowerInvariant();
                    System.Drawing.Color color = System.Drawing.ColorTranslator.FromHtml(pair[1].Trim());
                    if (name == "color")
                        form.ForeColor = color;
                    else if (name == "background-color")
                        form.BackColor = color;
                }
            }
        }
    }
}
