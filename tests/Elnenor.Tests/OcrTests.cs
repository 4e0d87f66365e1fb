/*
 * Exercises the OCR code that runs without a licensed engine: a job queued on the shared
 * FineReaderThread, the XML persistence and geometry of form blocks, and OCR templates stored in a
 * PostgreSQL project. Each test instance gets its own temporary folder, created in the constructor
 * and removed with its contents in Dispose. The constructor also resets the global ServiceLocator,
 * so an IApplicationInformer is registered before library code reports anything. The engine test
 * swaps in its own informer mock and waits on the reports it collects, because the job runs on
 * another thread.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Elnenor.Library;
using Elnenor.Library.Enums;
using Elnenor.Library.OCR;
using Elnenor.MAM.Services;
using Moq;
using Xunit;

namespace Elnenor.Tests
{
    public class OcrTests : IDisposable
    {
        /// <summary>
        /// A GUID in "N" form gives every test instance a folder of its own, so tests running side
        /// by side never share page or XML files.
        /// </summary>
        readonly string m_Folder = Path.Combine(Path.GetTempPath(), "elnenor-ocr-" + Guid.NewGuid().ToString("N"));

        public OcrTests()
        {
            Directory.CreateDirectory(m_Folder);
            // ServiceLocator is process-wide, so it is cleared and given a fresh informer mock
            // before each test; a test that needs to see the reports registers its own mock after
            // this.
            ServiceLocator.ClearAll();
            ServiceLocator.RegisterService<IApplicationInformer>(new Mock<IApplicationInformer>().Object);
        }

        public void Dispose()
        {
            Directory.Delete(m_Folder, true);
        }

        /// <summary>
        /// Writes a blank 200 by 100 PNG into the test folder and returns its path; every call
        /// writes to the same name and overwrites it.
        /// </summary>
        string Page()
        {
            string path = Path.Combine(m_Folder, "page.png");
            using (Bitmap page = new Bitmap(200, 100))
                page.Save(path, ImageFormat.Png);
            return path;
        }

        /// <summary>
        /// No licence is held, so the engine refuses to load: a job that needs it fails on the OCR
        /// thread (reported, never completed), and the informer is told that the engine didn't start.
        /// </summary>
        [Fact]
        public void AnOcrJobFailsWhileTheEngineRefusesToLoad()
        {
            // Reports arrive from the OCR thread, so they go into a blocking collection that the
            // test can wait on with a timeout.
            BlockingCollection<MtsExceptionArg> told = new BlockingCollection<MtsExceptionArg>();
            Mock<IApplicationInformer> informer = new Mock<IApplicationInformer>();
            // Every report from library code lands in told, so the test can wait for the one that
            // marks the job's failure.
            informer.Setup(i => i.ExceptionMessage(It.IsAny<object>(), It.IsAny<MtsExceptionArg>()))
                .Callback<object, MtsExceptionArg>((sender, arg) => told.Add(arg));
            ServiceLocator.ClearAll();
            ServiceLocator.RegisterService<IApplicationInformer>(informer.Object);
            bool completed = false;
            // JobCompleted only flips a local flag, which must still be false at the end when the
            // engine can't load.
            AnalyzeJob job = new AnalyzeJob
            {
                Input = new AnalyzeInput { FilePath = Page() },
                JobAction = (reader, j) => j.Output = reader.RecognizeImageAsPlainText(j.Input),
                JobCompleted = (s, e) => completed = true,
            };
            // AddJob only queues the job; the action and the callbacks run later on the
            // FineReaderThread singleton.
            FineReaderThread.Instance.AddJob(job);

            List<MtsExceptionArg> reports = new List<MtsExceptionArg>();
            MtsExceptionArg report;
            // Collects reports until the one from DoJob arrives; TryTake yields null when ten
            // seconds pass with nothing new, which also ends the loop and then fails the NotNull
            // check.
            while (told.TryTake(out report, 10000) && !report.Message.StartsWith("FineReaderThread.DoJob:"))
                reports.Add(report);
            Assert.NotNull(report);
            // The engine's refusal is one of the reports taken before the DoJob one, not the DoJob
            // report itself.
            Assert.Contains(reports, r => r.Exception is FineReaderException && r.Message.StartsWith(FineReaderException.EngineNotStarted));
            Assert.False(completed);
            // The job never left Waiting and JobCompleted was never called, so a failed job is
            // reported but not completed.
            Assert.Equal(AnalyzeJobState.Waiting, job.State);
            Assert.False(FineReaderThread.Instance.FineReader.IsEngineLoaded);
        }

        /// <summary>
        /// A form's blocks are saved to and loaded from their XML file (what only the screen shows
        /// stays out), scaled in place, and one block holds another when it encloses it, edges
        /// included.
        /// </summary>
        [Fact]
        public void FormBlocksSaveLoadScaleAndContain()
        {
            FormBlocks form = new FormBlocks { TemplateImageFileName = "form.png" };
            FormBlock title = new FormBlock { Name = "Title", Text_Language = "Turkish", IsSelected = true };
            // The boundary runs from 10 to 40 vertically, which the loaded Height of 30 checks
            // below.
            title.SetBoundary(10, 10, 110, 40);
            FormBlock urgent = new FormBlock { Name = "Urgent", BlockType = FormBlockType.Checkmark };
            urgent.SetBoundary(10, 20, 30, 40);
            form.Blocks.Add(title);
            form.Blocks.Add(urgent);
            string file = Path.Combine(m_Folder, "form.xml");
            FormBlocksXmlPersister.Save(file, form);

            FormBlocks loaded = FormBlocksXmlPersister.Load(file);
            // No language was set on the form, so English comes from its default when the file is
            // loaded.
            Assert.Equal("English", loaded.DefaultLanguage);
            Assert.Equal(new[] { "Title", "Urgent" }, new[] { loaded.Blocks[0].Name, loaded.Blocks[1].Name });
            Assert.Equal(FormBlockType.Checkmark, loaded.Blocks[1].BlockType);
            Assert.Equal("Turkish", loaded.Blocks[0].Text_Language);
            // IsSelected was true when saved; reading back false shows that this screen-only state
            // is not written to the file.
            Assert.False(loaded.Blocks[0].IsSelected);
            Assert.Equal(30, loaded.Blocks[0].Height);

            // Urgent lies inside Title and shares its left and bottom edges, and a block also
            // contains itself, so shared edges count as inside.
            Assert.True(loaded.Blocks[0].Contains(loaded.Blocks[1]));
            Assert.True(loaded.Blocks[1].Contains(loaded.Blocks[1]));
            Assert.False(loaded.Blocks[1].Contains(loaded.Blocks[0]));
            loaded.ScaleRectangles(1.5);
            // ScaleRectangles changes the stored values, 10 to 15 and 110 to 165, so a factor of 1
            // afterwards returns them as they are; a further 1.5 drops fractions, turning 22.5
            // into 22 and 247.5 into 247.
            Assert.Equal(new[] { 15, 15, 165, 60 }, loaded.Blocks[0].GetScaledDimensions(1));
            Assert.Equal(new[] { 22, 22, 247, 90 }, loaded.Blocks[0].GetScaledDimensions(1.5));

            File.WriteAllText(file, "<FormBlocks>");
            // A truncated file makes Load throw InvalidOperationException instead of returning a
            // partial form.
            Assert.Throws<InvalidOperationException>(() => FormBlocksXmlPersister.Load(file));
        }

        /// <summary>
        /// The project's OCR templates keep which block fills which field; saving a stored
        /// template again replaces it under a new ID, and a save that fails reaches the caller.
        /// </summary>
        [Fact]
        public void OcrTemplatesAreStoredWithTheirFieldMatches()
        {
            using (PgProject p = new PgProject())
            {
                CasField headline = new CasField { GUID = Guid.NewGuid().ToString(), ParentFieldID = p.Project.RootField.ID, Type = CasFieldType.Text };
                headline.Names[0] = "Headline";
                Assert.True(p.Db.FieldAdd(headline));
                OCRTemplate template = new OCRTemplate { TemplateName = "Press form", TemplateFilePath = "/forms/press.fts" };
                template.Matches.Add(new OCRFieldBlockMatch("Title", headline));
                p.Db.OCRTemplatesAdd(template);
                // OCRTemplatesAdd sets TemplateID on the object it was given.
                int first = template.TemplateID;

                OCRTemplate read = Assert.Single(p.Db.OCRTemplatesGet());
                Assert.Equal(first, read.TemplateID);
                Assert.Equal("/forms/press.fts", read.TemplateFilePath);
                // The match keeps its block name and points to the same field ID.
                OCRFieldBlockMatch title = Assert.Single(read.Matches);
                Assert.Equal("Title", title.BlockName);
                Assert.Equal(headline.ID, title.Field.ID);

                read.Matches.Clear();
                // Adding a template read back from the store replaces the stored one under a new
                // ID instead of adding a second.
                p.Db.OCRTemplatesAdd(read);
                read = Assert.Single(p.Db.OCRTemplatesGet());
                Assert.NotEqual(first, read.TemplateID);
                Assert.Empty(read.Matches);

                // a match whose field was deleted since can't be stored again: the caller is told
                read.Matches.Add(new OCRFieldBlockMatch("Title", headline));
                p.Db.OCRTemplatesAdd(read);
                // Deleting the field after the save leaves the stored match pointing at nothing,
                // which reads back as a null Field.
                Assert.True(p.Db.FieldDelete(headline));
                read = Assert.Single(p.Db.OCRTemplatesGet());
                Assert.Null(Assert.Single(read.Matches).Field);
                // ThrowsAny accepts any exception type; what matters is that the failed save
                // reaches the caller instead of being swallowed.
                Assert.ThrowsAny<Exception>(() => p.Db.OCRTemplatesAdd(read));
            }
        }
    }
}
