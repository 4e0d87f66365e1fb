/*
 * Describes an export template: its name, output file name and extension, code and required file
 * contents, processing hooks and flags. AsString and FromString turn the scalar settings into a
 * "Key=Value;" text and back. GUID, the two file dictionaries and the hook interfaces are not part
 * of that text and are stored or set separately.
 */
using Elnenor.Utility.ExportTemplate.Types;
using System;
using System.Collections.Generic;
using System.Text;

namespace Elnenor.Library
{
    public class MtsExportTemplate
    {
        /// <summary>
        /// The defaults give an output file named template.xml, allow file copying and create empty
        /// dictionaries ready for Add.
        /// </summary>
        public MtsExportTemplate()
        {
            Name = "";
            CodeFileContents = new Dictionary<string, string>();
            RequiredFileContents = new Dictionary<string, byte[]>();
            OutputFileExtension = "xml";
            OutputFileName = "template";
            CanCopyFiles = true;
            DisallowedCharactersInFileNames = "";
        }

        /// <summary>
        /// The output file name is taken from the template name. The passed dictionaries are stored
        /// as given, so later changes by the caller show up here and a null argument stays null.
        /// </summary>
        public MtsExportTemplate(string name, Dictionary<string, string> fileContents, Dictionary<string, byte[]> requiredFileContents)
        {
            Name = name;
            OutputFileName = name;
            OutputFileExtension = "xml";
            CodeFileContents = fileContents;
            RequiredFileContents = requiredFileContents;
            CanCopyFiles = true;
            DisallowedCharactersInFileNames = "";
        }


        public string Name { get; set; }
        public Dictionary<string, string> CodeFileContents { get; set; }
        public Dictionary<string, byte[]> RequiredFileContents { get; set; }
        public string GUID { get; set; }
        public string OutputFileName { get; set; }
        public string OutputFileExtension { get; set; }
        public string DisallowedCharactersInFileNames { get; set; }

        /// <summary>
        /// Can copy archived asset files with an un-randomized local device name under multiple sub paths.
        /// </summary>
        public bool CanCopyFiles { get; set; }

        /// <summary>
        /// If true this template will run for each asset. If false this template will run for all of the assets in the list collectively.
        /// </summary>
        public bool RunsForEachAsset { get; set; }

        public IElnenorTemplateEngineContextProcessor ContextProcessor { get; set; }
        public IElnenorTemplateEngineCustomNameRules CustomNameRules { get; set; }
        public IElnenorTemplateEnginePostAction PostAction { get; set; }
        public IElnenorTemplateEnginePreAction PreAction { get; set; }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Name and OutputFileName Report, extension xml, CanCopyFiles true and RunsForEachAsset
        /// false give
        /// "Name=Report;OutputFileName=Report;OutputFileExtension=xml;CanCopyFiles=True;RunsForEachAsset=False;".
        /// Text values are written as they are, so they must not contain ';' or '=' to read back
        /// unchanged.
        /// </summary>
        public string AsString()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("Name={0};", Name);
            sb.AppendFormat("OutputFileName={0};", OutputFileName);
            sb.AppendFormat("OutputFileExtension={0};", OutputFileExtension);
            sb.AppendFormat("CanCopyFiles={0};", CanCopyFiles);
            sb.AppendFormat("RunsForEachAsset={0};", RunsForEachAsset);
            // Disallowed characters are written as ASCII hex bytes joined by dashes, so "/:"
            // becomes "2F-3A" and cannot clash with the separators. Characters outside ASCII are
            // encoded as '?'.
            if (!String.IsNullOrEmpty(DisallowedCharactersInFileNames))
                sb.AppendFormat("DisallowedCharactersInFileNames={0};", BitConverter.ToString(Encoding.ASCII.GetBytes(DisallowedCharactersInFileNames)));
            return sb.ToString();
        }

        public void FromString(string values)
        {
            // Empty entries are dropped, pieces without '=' are skipped and unknown keys are
            // ignored. Keys that are absent leave the current values. Only the text between the
            // first and second '=' is taken as the value.
            string[] splits = values.Split(";".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

            foreach (string item in splits)
            {
                string[] halves = item.Split('=');

                if (halves.Length < 2)
                    continue;

                switch (halves[0])
                {
                    case "Name":
                        Name = halves[1];
                        break;
                    case "OutputFileName":
                        OutputFileName = halves[1];
                        break;
                    case "OutputFileExtension":
                        OutputFileExtension = halves[1];
                        break;
                    case "CanCopyFiles":
                        // Convert.ToBoolean accepts True or False in any letter case and throws
                        // FormatException for any other text.
                        CanCopyFiles = Convert.ToBoolean(halves[1]);
                        break;
                    case "RunsForEachAsset":
                        RunsForEachAsset = Convert.ToBoolean(halves[1]);
                        break;
                    case "DisallowedCharactersInFileNames":
                        // Reverses AsString: each dash-separated hex pair is parsed as a byte and
                        // cast to a char, so "2F-3A" becomes "/:".
                        DisallowedCharactersInFileNames = new string(Array.ConvertAll<string, char>(halves[1].Split('-'), x => (char)byte.Parse(x, System.Globalization.NumberStyles.HexNumber)));
                        break;
                }
            }
        }
    }
}
