using System;
using Elnenor.Library.Enums;

namespace Elnenor.Library.Formatting
{
    /// <summary>
    /// A static text step: its text is written as it is, and on extraction the same text is
    /// taken off the start of the remaining string (nothing is extracted from it).
    /// </summary>
    public class MtsTextFormattingStep : MtsFormattingStep
    {
        public MtsTextFormattingStep()
            : base(MtsFormattingStepType.StaticText, MtsFormattingDataType.Text)
        {
        }

        internal override string GenerateDataString(object data)
        {
            return TextString;
        }

        /// <summary>The text stands in the template's format string as it is.</summary>
        public override string GetStepFormatString()
        {
            return TextString;
        }

        internal override object ExtractData(string wholeString, ref string dataString)
        {
            if (!string.IsNullOrEmpty(TextString) && dataString != null && dataString.StartsWith(TextString, StringComparison.Ordinal))
                dataString = dataString.Substring(TextString.Length);
            Completed = true;
            LastExtractedData = null;
            return null;
        }
    }

    /// <summary>
    /// A variable step: it writes the value of its variable (asset name, current date or time,
    /// current or OS user, computer name) through its formatter; on extraction it takes its part
    /// of the string off like a data step and keeps the value, which has no field to go into.
    /// </summary>
    public class MtsVariableFormattingStep : MtsFormattingStep
    {
        public MtsVariableFormattingStep()
            : base(MtsFormattingStepType.Variable)
        {
            VariableType = MtsCalculatedVariable.AssetName;
        }

        internal override string GenerateDataString(object data)
        {
            CasObject obj = data as CasObject;
            object val;
            switch (VariableType)
            {
                case MtsCalculatedVariable.AssetName:
                    val = obj == null ? null : obj.ObjectName;
                    break;
                case MtsCalculatedVariable.CurrentDate:
                    val = DateTime.Now.Date;
                    break;
                case MtsCalculatedVariable.CurrentTime:
                    val = new CasTimeCode(DateTime.Now.TimeOfDay.Ticks, 100);
                    break;
                case MtsCalculatedVariable.CurrentUser:
                    val = obj != null && obj.OwnerProject != null && obj.OwnerProject.CurrentUser != null ? obj.OwnerProject.CurrentUser.Username : null;
                    break;
                case MtsCalculatedVariable.ComputerName:
                    val = Environment.MachineName;
                    break;
                case MtsCalculatedVariable.OSUser:
                    val = Environment.UserName;
                    break;
                default:
                    val = null;
                    break;
            }
            if (val == null)
                return null;
            return DoLengthOperations(Formatter.Format(val));
        }

        internal override object ExtractData(string wholeString, ref string dataString)
        {
            int datStart, datEnd;
            string str = Formatter.ExtractString(dataString, out datStart, out datEnd);
            object output = null;
            if (datEnd > -1)
            {
                int remStart = datStart > 0 ? datStart : 0;
                if (remStart > 0)
                    datEnd -= datStart;
                dataString = dataString.Remove(remStart, datEnd + 1);
                output = Formatter.Parse(str);
            }
            Completed = true;
            LastExtractedData = output;
            return null;
        }
    }
}
