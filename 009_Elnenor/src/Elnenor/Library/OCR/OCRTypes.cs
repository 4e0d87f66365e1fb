using System;
using System.Collections.Generic;
using FRE = FREngine;

namespace Elnenor.Library.OCR
{
    /// <summary>The kind of a form template's block.</summary>
    public enum FormBlockType
    {
        Text,
        Checkmark,
        CheckmarkGroup,
        Barcode
    }

    /// <summary>
    /// Recognized text, with one flag per character telling whether the engine was unsure of it
    /// (empty when the engine gave none).
    /// </summary>
    [Serializable]
    public class AnalyzedText
    {
        public AnalyzedText(string text) : this(text, new bool[0])
        {
        }

        public AnalyzedText(string text, bool[] suspiciousChars)
        {
            Text = text ?? string.Empty;
            SuspiciousChars = suspiciousChars ?? new bool[0];
        }

        public string Text { get; private set; }
        public bool[] SuspiciousChars { get; private set; }

        /// <summary>The texts one after the other, with their flags.</summary>
        public static AnalyzedText operator +(AnalyzedText left, AnalyzedText right)
        {
            if (left == null) return right;
            if (right == null) return left;
            bool[] flags = new bool[left.SuspiciousChars.Length + right.SuspiciousChars.Length];
            left.SuspiciousChars.CopyTo(flags, 0);
            right.SuspiciousChars.CopyTo(flags, left.SuspiciousChars.Length);
            return new AnalyzedText(left.Text + right.Text, flags);
        }

        public override string ToString()
        {
            return Text;
        }
    }

    /// <summary>
    /// The page processing settings an analysis runs with: the engine's parameters are loaded
    /// from a saved parameters file when one is set.
    /// </summary>
    [Serializable]
    public class OCROptions
    {
        public string ProcessingParamsFile { get; set; }

        /// <summary>Writes these options into the engine's page processing parameters.</summary>
        public void Save(ref FRE.PageProcessingParams pageProcessingParams)
        {
            if (pageProcessingParams != null && !string.IsNullOrEmpty(ProcessingParamsFile) && System.IO.File.Exists(ProcessingParamsFile))
                pageProcessingParams.LoadFromFile(ProcessingParamsFile);
        }
    }

    /// <summary>
    /// What is analyzed: an image file, or (without a file) an image in memory given by its three
    /// DIB parameters; and the options of the analysis.
    /// </summary>
    public class AnalyzeInput
    {
        public AnalyzeInput()
        {
            Options = new OCROptions();
        }

        public string FilePath { get; set; }
        public int[] ImageParameters { get; set; }
        public OCROptions Options { get; set; }
    }

    /// <summary>
    /// The result of an analysis: the page layout (its blocks), the document information and
    /// the recognized text.
    /// </summary>
    public struct AnalyzeOutput
    {
        public static readonly AnalyzeOutput Empty = new AnalyzeOutput();

        public FRE.Layout Layout { get; set; }
        public FRE.documentInfo DocumentInfo { get; set; }
        public AnalyzedText Text { get; private set; }

        public bool IsEmpty { get { return Layout == null && Text == null; } }

        public void SetAnalyzedText(AnalyzedText text)
        {
            Text = text;
        }
    }

    public enum AnalyzeJobState
    {
        Waiting,
        Delayed,
        Completed,
        Canceled
    }

    public class JobCompletedEventArgs : EventArgs
    {
        public AnalyzeJob Job { get; set; }
    }

    /// <summary>
    /// One piece of work for the OCR thread: the action run with the thread's engine, its state
    /// (a job that sets Delayed is queued again), and who is told when it completed.
    /// </summary>
    public class AnalyzeJob
    {
        public Action<FineReader, AnalyzeJob> JobAction { get; set; }
        public AnalyzeJobState State { get; set; }
        public EventHandler<JobCompletedEventArgs> JobCompleted { get; set; }
        public AnalyzeInput Input { get; set; }
        public AnalyzeOutput Output { get; set; }
        public object Tag { get; set; }
    }

    /// <summary>A form template block whose text goes into a field.</summary>
    [Serializable]
    public class OCRFieldBlockMatch
    {
        public OCRFieldBlockMatch(string blockName, CasField field)
        {
            BlockName = blockName;
            Field = field;
        }

        public string BlockName { get; set; }
        public CasField Field { get; set; }
    }

    /// <summary>
    /// An OCR form template of the project: its file and which block fills which field.
    /// </summary>
    [Serializable]
    public class OCRTemplate
    {
        public OCRTemplate()
        {
            TemplateID = -1;
            Matches = new List<OCRFieldBlockMatch>();
        }

        public int TemplateID { get; set; }
        public string TemplateName { get; set; }
        public string TemplateFilePath { get; set; }
        public List<OCRFieldBlockMatch> Matches { get; private set; }
    }
}
