namespace Elnenor.Library.Formatting
{
    /// <summary>
    /// What a formatting step does: take data from the source text, insert static text or a
    /// variable, go back to the start of the source, or pass the whole value on (bulk).
    /// </summary>
    public enum MtsFormattingStepType
    {
        Data = 0,
        StaticText = 1,
        Variable = 2,
        ToStart = 3,
        Bulk = 4
    }

    /// <summary>
    /// How a step reads the value it extracts.
    /// </summary>
    public enum MtsFormattingDataType
    {
        Text = 0,
        Number = 1,
        DateTime = 2,
        Time = 3,
        Boolean = 4
    }

    /// <summary>
    /// How a data step cuts its part out of the source text.
    /// </summary>
    public enum MtsStringExtractionMethod
    {
        FixedLength = 0,
        VariableLength = 1,
        Regex = 2,
        ConcatenateValues = 3
    }
}
