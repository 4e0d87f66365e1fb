using System.Text.RegularExpressions;
using Elnenor.Library.Database;
using Elnenor.Utility;

namespace Elnenor.Library
{
    /// <summary>
    /// Builds names from a naming format such as "[1009]_[1079]": each field ID in square brackets
    /// is replaced by the object's value of that field. A leading "=" marks a constructed default
    /// value of a field and is dropped.
    /// </summary>
    public class MtsCustomNameFormatter
    {
        private static readonly Regex FieldPattern = new Regex(@"\[(\d+)\]");

        public MtsCustomNameFormatter()
        {
            ReplaceInvalidChars = true;
        }

        public MtsCustomNameFormatter(string namingFormat) : this()
        {
            NamingFormat = namingFormat;
        }

        public string NamingFormat { get; set; }

        /// <summary>
        /// When set (the default), characters a file name cannot hold become '_'.
        /// </summary>
        public bool ReplaceInvalidChars { get; set; }

        /// <summary>
        /// The formatted name, or the object's name when there is no format or it gives nothing.
        /// </summary>
        public string GetCustomName(CasObject obj)
        {
            string name = null;
            if (!string.IsNullOrEmpty(NamingFormat))
            {
                string format = NamingFormat.StartsWith("=") ? NamingFormat.Substring(1) : NamingFormat;
                name = FieldPattern.Replace(format, m => obj.Metadata.GetString(int.Parse(m.Groups[1].Value)) ?? "");
            }
            if (string.IsNullOrEmpty(name))
                name = obj.ObjectName;
            return ReplaceInvalidChars ? MtsFileHelper.ReplaceInvalidChars(name, '_') : name;
        }

        /// <summary>
        /// The format that names a file after its object: the name field.
        /// </summary>
        public static string GetDefaultNamingFormat(ICasProjectDatabase database)
        {
            return "[" + CFields.Elnenor_Name + "]";
        }

        /// <summary>
        /// The project's fields the expression names, each once, in order.
        /// </summary>
        public static CasFieldCollection GetDependentFieldsFromExpression(string expression, MLProject project)
        {
            CasFieldCollection fields = new CasFieldCollection();
            if (string.IsNullOrEmpty(expression))
                return fields;
            foreach (Match m in FieldPattern.Matches(expression))
            {
                CasField field = project.Database.FieldGet(int.Parse(m.Groups[1].Value), true);
                if (field != null && !fields.Contains(field))
                    fields.Add(field);
            }
            return fields;
        }
    }
}
