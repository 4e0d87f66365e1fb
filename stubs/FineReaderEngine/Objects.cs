// Stand-in objects of the OCR engine (see Engine.cs): images, layouts, text and parameters as the
// stand-in engine hands them out. Members the OCR code doesn't call throw NotSupportedException.
using System.Collections.Generic;
using FRE = FREngine;

namespace FineReaderEngine
{
    /// <summary>
    /// An opened image; Source is the file, or the DIB values, it was opened from.
    /// </summary>
    public sealed class OpenedImage : FRE.ImageDocument
    {
        public OpenedImage(string source)
        {
            Source = source;
        }

        public string Source { get; private set; }

        public void ChangeResolution(int NewResolution) { throw Engine.NotInStandIn(); }
        public void Transform(FRE.RotationTypeEnum Rotation, bool Mirror, bool Invert) { throw Engine.NotInStandIn(); }
        public void Modify(FRE.ImageModification Modification) { throw Engine.NotInStandIn(); }
        public void SaveModified() { throw Engine.NotInStandIn(); }
        public void WriteRectImage(string FileName, FRE.Region Rects, FRE.PrepareImageMode PrepareMode) { throw Engine.NotInStandIn(); }
        public void ConvertCoordinates(FRE.ImageTypeEnum FromPage, FRE.ImageTypeEnum ToPage, ref int x, ref int y) { throw Engine.NotInStandIn(); }
        public void GetTextBackgroundColor(int Left, int Top, int Right, int Bottom, int Flags, ref int TextColor, ref int BackgroundColor) { throw Engine.NotInStandIn(); }
        public void SaveImage(string FileName) { throw Engine.NotInStandIn(); }
        public int SaveImageDocToMemory() { throw Engine.NotInStandIn(); }
    }

    public sealed class PageLayout : FRE.Layout
    {
        readonly LayoutBlocks blocks = new LayoutBlocks();

        public FRE.BlocksCollection Blocks { get { return blocks; } }

        public void CopyFrom(FRE.Layout From)
        {
            blocks.CopyFrom(From.Blocks);
        }

        public void SaveToFile(string Path) { throw Engine.NotInStandIn(); }
        public void LoadFromFile(string Path) { throw Engine.NotInStandIn(); }
        public int SaveToMemory() { throw Engine.NotInStandIn(); }
        public void LoadFromMemory(int HGlobal) { throw Engine.NotInStandIn(); }
        public void LoadBlocks(string templateFileName, FRE.PageProcessingParams processingParams) { throw Engine.NotInStandIn(); }
    }

    public sealed class LayoutBlocks : FRE.BlocksCollection
    {
        readonly List<FRE.block> items = new List<FRE.block>();

        public int Count { get { return items.Count; } }

        public FRE.block Item(int Index)
        {
            return items[Index];
        }

        public void Insert(FRE.block block, int Index)
        {
            items.Insert(Index, block);
        }

        public void Add(FRE.block block)
        {
            items.Add(block);
        }

        public void Remove(int Index)
        {
            items.RemoveAt(Index);
        }

        public void RemoveAll()
        {
            items.Clear();
        }

        public void CopyFrom(FRE.BlocksCollection From)
        {
            items.Clear();
            for (int i = 0; i < From.Count; i++)
            {
                items.Add(From.Item(i));
            }
        }
    }

    public sealed class RecognizedText : FRE.PlainText
    {
        public RecognizedText(string text)
        {
            Text = text;
        }

        public string Text { get; private set; }

        public int get_Top(int Index) { throw Engine.NotInStandIn(); }
        public int get_Right(int Index) { throw Engine.NotInStandIn(); }
        public int get_Bottom(int Index) { throw Engine.NotInStandIn(); }
        public int get_CharConfidence(int Index) { throw Engine.NotInStandIn(); }
        public void SaveToTextFile(string Path, bool SaveAsUnicode) { throw Engine.NotInStandIn(); }
        public void SaveToAsciiXMLFile(string Path) { throw Engine.NotInStandIn(); }
    }

    /// <summary>
    /// The form templates of one template file.
    /// </summary>
    public sealed class TemplatesSet : FRE.FormTemplatesSet
    {
        public TemplatesSet(string fileName)
        {
            FileName = fileName;
        }

        public string FileName { get; private set; }
    }

    public sealed class ProcessingParams : FRE.PageProcessingParams
    {
        readonly BarcodeSettings barcodeParams = new BarcodeSettings();

        public FRE.BarcodeParams BarcodeParams { get { return barcodeParams; } }

        public void CopyFrom(FRE.PageProcessingParams From)
        {
            barcodeParams.CopyFrom(From.BarcodeParams);
        }

        public void SaveToFile(string Path) { throw Engine.NotInStandIn(); }
        public void LoadFromFile(string Path) { throw Engine.NotInStandIn(); }
        public int SaveToMemory() { throw Engine.NotInStandIn(); }
        public void LoadFromMemory(int HGlobal) { throw Engine.NotInStandIn(); }
    }

    public sealed class BarcodeAnalysisSettings : FRE.BarcodeAnalysisParams
    {
        readonly BarcodeSettings barcodeParameters = new BarcodeSettings();

        public FRE.BarcodeParams BarcodeParameters { get { return barcodeParameters; } }

        public void CopyFrom(FRE.BarcodeAnalysisParams From)
        {
            barcodeParameters.CopyFrom(From.BarcodeParameters);
        }

        public void SaveToFile(string Path) { throw Engine.NotInStandIn(); }
        public void LoadFromFile(string Path) { throw Engine.NotInStandIn(); }
        public int SaveToMemory() { throw Engine.NotInStandIn(); }
        public void LoadFromMemory(int HGlobal) { throw Engine.NotInStandIn(); }
    }

    /// <summary>
    /// Barcode settings. The OCR code sets none of them, so there is nothing to copy.
    /// </summary>
    public sealed class BarcodeSettings : FRE.BarcodeParams
    {
        public void CopyFrom(FRE.BarcodeParams From)
        {
        }

        public void SaveToFile(string Path) { throw Engine.NotInStandIn(); }
        public void LoadFromFile(string Path) { throw Engine.NotInStandIn(); }
        public int SaveToMemory() { throw Engine.NotInStandIn(); }
        public void LoadFromMemory(int HGlobal) { throw Engine.NotInStandIn(); }
    }

    /// <summary>
    /// The parameters of one recognized character, filled by IParagraph.GetCharParams.
    /// </summary>
    public sealed class CharacterParams : FRE.CharParams
    {
        public bool IsSuspicious { get; private set; }

        public void CopyFrom(FRE.CharParams From)
        {
            IsSuspicious = From.IsSuspicious;
        }

        public void SetFont(string Face, FRE.FontTypeEnum Type) { throw Engine.NotInStandIn(); }
        public void SetRect(int Left, int Top, int Right, int Bottom) { throw Engine.NotInStandIn(); }
        public FRE.CharacterRecognitionVariants GetCharacterRecognitionVariants() { throw Engine.NotInStandIn(); }
        public FRE.WordRecognitionVariants GetWordRecognitionVariants() { throw Engine.NotInStandIn(); }
    }
}
