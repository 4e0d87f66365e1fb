/*
 * Wraps an OCR engine loaded through a native loader and exposes recognition, barcode extraction
 * and form-template matching over image files or raw image buffers. The constructor loads the
 * engine at once, and the Engine property, through CheckEngine, retries the load whenever no
 * engine is held. Each recognition call first writes the caller's options into one shared
 * page-processing parameter object, so settings carry from one call to the next on the same
 * instance. GetAnalyzedText turns each layout block into text plus per-character suspicious flags,
 * and RecognizePage joins these across every block. An opened form-template set is cached in
 * static fields, so all instances share it, keyed by file name.
 */
using System;
using System.Collections.Generic;
using System.Text;

using FRE = FREngine;
using System.IO;
using System.Runtime.InteropServices;

namespace Elnenor.Library.OCR
{
    public sealed class FineReader
    {
        /// <summary>
        /// The return value of Initialize is ignored here, so a failed load does not stop
        /// construction; the failure goes to the informer and m_Engine stays null.
        /// </summary>
        internal FineReader(string serialNumber)
        {
            this.m_SerialNumber = serialNumber;

            this.OCROptions = new Elnenor.Library.OCR.OCROptions();

            Initialize();
        }

        #region parameters

        const string DllPath = @"FineReader\bin\FREngine.dll";

        /// <summary>
        /// The file is read by relative name, so it resolves against the process's current
        /// directory. Its whole content is returned unchanged, including any trailing line break,
        /// and a fixed fallback string is returned when the file is absent.
        /// </summary>
        public static string SERIAL
        {
            get
            {
                if (File.Exists("finereaderserial.txt"))
                {
                    string dev = File.ReadAllText("finereaderserial.txt");
                    return dev;
                }

                return "XXXX-XXXX-XXXX-XXXX-XXXX";
            }
        }

        readonly string m_SerialNumber;

        /// <summary>
        /// Static, so one cached template set and its file name are shared by every FineReader
        /// instance and replaced whenever any instance opens a different file.
        /// </summary>
        static FRE.FormTemplatesSet m_OpenedTemplateSet;
        static string m_OpenedTemplateSetFileName;

        /// <summary>
        /// Created once per engine load in Initialize, then passed by ref to each Options.Save, so
        /// every recognition call reuses and overwrites this one object.
        /// </summary>
        FRE.PageProcessingParams m_PageProcessingParams;
        #endregion

        #region public properties

        public OCROptions OCROptions
        {
            get;
            set;
        }

        public bool IsEngineLoaded
        {
            get
            {
                bool value = false;

                try
                {
                    // Only reports whether a reference is held; unlike Engine, it never triggers a
                    // load attempt.
                    value = m_Engine != null;
                }
                catch (Exception exception)
                {
                    Elnenor.MAM.Services.ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg(exception));
                }

                return value;
            }
        }

        public FRE.IEngine Engine
        {
            get
            {
                CheckEngine();

                return m_Engine;
            }
        }

        public string SerialNumber
        {
            get
            {
                return m_SerialNumber;
            }
        }
        #endregion

        #region private methods

        // The engine's two exports: load the engine for a serial number, and unload it.
        static uint GetEngineObject(string devSN, string reserved1, string reserved2, ref FRE.IEngine engine)
        {
            return FineReaderEngine.EngineLoader.GetEngineObject(devSN, reserved1, reserved2, ref engine);
        }

        private static uint DeinitializeEngine()
        {
            return FineReaderEngine.EngineLoader.DeinitializeEngine();
        }
        #endregion

        #region public methods

        #region initialization
        FRE.IEngine m_Engine;

        /// <summary>
        /// This is idempotent and returns true at once if an engine already exists. An engine that
        /// doesn't load (the loader hands back none) or any exception is reported to the informer,
        /// leaves m_Engine null and returns false, so later calls through CheckEngine try again.
        /// </summary>
        bool Initialize()
        {
            if (m_Engine != null)
            {
                return true;
            }

            try
            {
                // The loader's status code is used only in the error text: a null engine with
                // status 255 gives a message ending in "(0x000000FF)".
                uint result = GetEngineObject(m_SerialNumber, null, null, ref m_Engine);
                if (m_Engine == null)
                {
                    throw new FineReaderException(String.Format("{0} (0x{1:X8})", FineReaderException.EngineNotStarted, result));
                }

                // Throwing here also falls into the catch below, so an engine without page
                // parameters is discarded too.
                m_PageProcessingParams = m_Engine.CreatePageProcessingParams();
            }
            catch (Exception exception)
            {
                m_Engine = null;
                Elnenor.MAM.Services.ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg(exception));
                return false;
            }

            return true;
        }

        public bool Deinitialize()
        {
            if (Engine == null) return true;

            // Both references are cleared and the collector and finalizers run before the unload,
            // so the managed wrappers around engine objects are released while the engine is still
            // loaded. The unload's status code is ignored; only an exception yields false.
            m_PageProcessingParams = null;
            m_Engine = null;

            GC.Collect();
            GC.WaitForPendingFinalizers();

            try
            {
                DeinitializeEngine();
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        public void SetParentWindowForEngine(Int32 parentWindowHandle, String windowTitle)
        {
            CheckEngine();

            Engine.ParentWindow = parentWindowHandle;
            Engine.ApplicationTitle = windowTitle;
        }
        #endregion

        public static AnalyzedText GetAnalyzedText(FRE.block _block, FRE.CharParams charParams)
        {
            StringBuilder sb = new StringBuilder();
            List<bool> suspiciousChars = new List<bool>();
            // Picture blocks and any type not listed add no text; every case below appends to the
            // same builder.
            switch (_block.Type)
            {
                case FRE.BlockTypeEnum.BT_PICTURE:
                    {
                        break;
                    }
                case FRE.BlockTypeEnum.BT_TEXT:
                case FRE.BlockTypeEnum.BT_BARCODE:
                    {
                        FRE.Paragraphs ts;
                        if (_block.Type == FRE.BlockTypeEnum.BT_BARCODE)
                        {
                            ts = _block.BarcodeBlockProperties.Text.Paragraphs;
                        }
                        else
                        {
                            ts = _block.TextBlockProperties.Text.Paragraphs;
                        }
                        // Characters are copied one at a time so that, when charParams is given,
                        // each one gets a matching suspicious flag. With charParams null the flag
                        // array stays empty even though text is returned.
                        for (int j = 0; j < ts.Count; j++)
                        {

                            FRE.Paragraph p = ts.Item(j);
                            for (int k = 0; k < p.Length; k++)
                            {
                                Char c = p.Text[k];

                                if (charParams != null)
                                {
                                    p.GetCharParams(k, charParams);
                                    suspiciousChars.Add(charParams.IsSuspicious);
                                }

                                sb.Append(c);
                            }
                        }
                        break;
                    }
                case FRE.BlockTypeEnum.BT_CHECKMARK:
                    {
                        // The check state's enum name is written followed by a line break, unlike
                        // the other cases.
                        sb.AppendLine(_block.CheckmarkBlockProperties.CheckmarkState.ToString());
                        break;
                    }
                case FRE.BlockTypeEnum.BT_CHECKBOX_GROUP:
                    {
                        List<String> names = new List<string>();

                        // Only members that are checkmarks and are checked count: a group of A, B
                        // and C with A and C checked yields "A;C", and with none checked it yields
                        // an empty string.
                        for (int g = 0; g < _block.CheckmarkGroupProperties.Count; g++)
                        {
                            FRE.block checkmark = _block.CheckmarkGroupProperties.Item(g);

                            if (checkmark.Type == FRE.BlockTypeEnum.BT_CHECKMARK && checkmark.CheckmarkBlockProperties.CheckmarkState == FRE.CheckmarkCheckStateEnum.CCS_CHECKED)
                            {
                                names.Add(checkmark.Name);
                            }
                        }

                        sb.Append(String.Join(";", names.ToArray()));

                        break;
                    }
            }

            return new AnalyzedText(sb.ToString(), suspiciousChars.ToArray());
        }

        /// <summary>
        /// Recognizes text in given image file.
        /// </summary>
        /// <returns>
        /// Text from given image.
        /// </returns>
        public AnalyzeOutput RecognizeImageAsPlainText(AnalyzeInput analyzeInput)
        {
            // Save may replace the shared parameter object by ref, so the options apply to this
            // call and stay in place for later ones.
            analyzeInput.Options.Save(ref m_PageProcessingParams);

            FRE.PlainText result;

            AnalyzeOutput output = default(AnalyzeOutput);

            // An empty path selects the raw-image route, where ImageParameters supplies the three
            // values passed to PrepareAndOpenDib.
            if (String.IsNullOrEmpty(analyzeInput.FilePath))
            {
                FRE.ImageDocument imageDocument = prepareImage(analyzeInput.ImageParameters);
                result = this.Engine.RecognizeImageDocumentAsPlainText(imageDocument, m_PageProcessingParams, null);
            }
            else
            {
                result = this.Engine.RecognizeImageAsPlainText(analyzeInput.FilePath, m_PageProcessingParams, null);
            }
            AnalyzedText output1 = new AnalyzedText(result.Text);
            output.SetAnalyzedText(output1);

            return output;
        }

        public AnalyzeOutput RecognizePage(AnalyzeInput analyzeInput)
        {
            // Returns Empty rather than loading: IsEngineLoaded does not go through CheckEngine.
            if (!IsEngineLoaded)
            {
                return AnalyzeOutput.Empty;
            }

            FRE.ImageDocument imageDocument;
            // Without image parameters the file path is opened; otherwise the first three entries
            // of ImageParameters describe the in-memory image.
            if (analyzeInput.ImageParameters == null)
            {
                imageDocument = prepareImage(analyzeInput.FilePath);
            }
            else
            {
                imageDocument = this.Engine.PrepareAndOpenDib(analyzeInput.ImageParameters[0], analyzeInput.ImageParameters[1], analyzeInput.ImageParameters[2], null);
            }

            analyzeInput.Options.Save(ref m_PageProcessingParams);


            AnalyzeOutput output = new AnalyzeOutput
            {
                Layout = this.Engine.CreateLayout(),
            };


            this.Engine.AnalyzeAndRecognizePage(imageDocument, m_PageProcessingParams, output.Layout, output.DocumentInfo);


            // One CharParams object is reused for every character of every block; GetAnalyzedText
            // refills it before reading each flag.
            FRE.CharParams charParams = m_Engine.CreateCharParams();
            AnalyzedText analyzedText = new AnalyzedText(String.Empty, new bool[0]);

            // Blocks are added in layout order with +=, so the result's text and flags follow that
            // order.
            for (int i = 0; i < output.Layout.Blocks.Count; i++)
            {
                FRE.block _block = output.Layout.Blocks.Item(i);

                analyzedText += GetAnalyzedText(_block, charParams);
            }
            output.SetAnalyzedText(analyzedText);

            return output;
        }

        public AnalyzeOutput ExtractBarcodes(AnalyzeInput analyzeInput)
        {
            AnalyzeOutput output = new AnalyzeOutput
            {
                Layout = this.Engine.CreateLayout(),
            };

            // Only the file path is used here; analyzeInput's options and image parameters are not
            // read.
            FRE.ImageDocument imageDocument = prepareImage(analyzeInput.FilePath);

            FRE.BarcodeAnalysisParams barcodeAnalysisParams = m_Engine.CreateBarcodeAnalysisParams();

            // The instance's own OCROptions are saved, not analyzeInput.Options, and only their
            // barcode settings are copied into the analysis parameters on the next line.
            OCROptions.Save(ref m_PageProcessingParams);

            barcodeAnalysisParams.BarcodeParameters.CopyFrom(this.m_PageProcessingParams.BarcodeParams);

            Engine.ExtractBarcodes(imageDocument, barcodeAnalysisParams, output.Layout, output.DocumentInfo);

            return output;
        }

        public FRE.FormTemplatesSet OpenTemplateSet(string templateFileName)
        {
            // Each of these guards returns null without an exception, so callers cannot tell a
            // missing engine from a missing file.
            if (!IsEngineLoaded) return null;

            if (templateFileName == null) return null;

            if (!File.Exists(templateFileName)) return null;

            // A repeated request for the same file name returns the cached set and skips the lock
            // and the reload.
            if (m_OpenedTemplateSetFileName == templateFileName)
            {
                return m_OpenedTemplateSet;
            }

            lock (this)
            {
                // release old FormTemplateSet, if any
                m_OpenedTemplateSet = null;
                m_OpenedTemplateSetFileName = null;

                // Collecting here lets the dropped reference to the old set be released before
                // CleanDocumentAnalyzer runs.
                GC.Collect();

                Engine.CleanDocumentAnalyzer();

                // let engine to unload old FormTemplateSet, if any
                System.Threading.Thread.Sleep(250);

                FRE.FormTemplatesSet templateSet = Engine.OpenFormTemplatesSet(templateFileName);

                m_OpenedTemplateSetFileName = templateFileName;
                m_OpenedTemplateSet = templateSet;

                return templateSet;
            }
        }

        /// <summary>
        /// Only the cached references are dropped; unlike OpenTemplateSet, no collection or engine
        /// cleanup is run.
        /// </summary>
        public void CloseTemplateSets()
        {
            m_OpenedTemplateSet = null;
            m_OpenedTemplateSetFileName = null;
        }

        public AnalyzeOutput MatchFineReaderTemplate(string imgFileName, string templateFileName, FRE.FormTemplatesMatchingParams _params, FRE.FormTemplatesSet templatesSet)
        {
            AnalyzeOutput output = new AnalyzeOutput
            {
                Layout = this.Engine.CreateLayout(),
            };

            FRE.ImageDocument imageDocument = this.prepareImage(imgFileName);

            // The image is matched against the set the caller passes in; recognition runs only on
            // TMR_OK, with null page parameters, so the settings saved by other calls are not
            // applied.
            FRE.TemplateMatchResultEnum templateMatchResult = this.Engine.MatchFormTemplate(imageDocument, templatesSet, _params, output.Layout);

            if (templateMatchResult == FRE.TemplateMatchResultEnum.TMR_OK)
            {
                this.Engine.RecognizePage(imageDocument, null, output.Layout, null);

                return output;
            }

            // Any other match result discards the created layout and returns Empty.
            return AnalyzeOutput.Empty;
        }

        /// <summary>
        /// Prepares image document.
        /// </summary>
        /// <param name="fileName">Image file name.</param>
        /// <returns>Prepared image document.</returns>
        public FRE.ImageDocument prepareImage(string fileName)
        {
            FRE.documentInfo documentInfo = null;

            FRE.ImageDocument imageDocument = Engine.PrepareAndOpenImage(
                fileName,
                null, //ImagePreparation mode (can be null)
                null, //callback for image with passwords (can be null)
                ref documentInfo
                );

            return imageDocument;
        }

        /// <summary>
        /// The array must hold at least three entries, which go to PrepareAndOpenDib in order.
        /// </summary>
        public FRE.ImageDocument prepareImage(int[] imageParameters)
        {
            FRE.ImageDocument imageDocument = Engine.PrepareAndOpenDib(imageParameters[0], imageParameters[1], imageParameters[2], null);
            return imageDocument;
        }

        #endregion

        /// <summary>
        /// Public static list of 19 names; nothing in this class reads it.
        /// </summary>
        public static readonly string[] SupportedLanguages = new string[]
        {
            "English",
            "Turkish",
            "Digits",
            "Bulgarian",
            "Croatian",
            "Dutch",
            "Finnish",
            "French",
            "German",
            "Greek",
            "Hungarian",
            "Italian",
            "Lithuanian",
            "Latvian",
            "Polish",
            "Romanian",
            "Slovak",
            "Spanish",
            "Ukranian"
        };

        /// <summary>
        /// Does not throw when loading fails: the engine stays null, so callers of Engine can still
        /// receive null.
        /// </summary>
        private void CheckEngine()
        {
            if (m_Engine == null)
            {
                Initialize();
                return;
            }
        }
    }
}
