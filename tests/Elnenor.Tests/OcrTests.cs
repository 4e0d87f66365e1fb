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
        readonly string m_Folder = Path.Combine(Path.GetTempPath(), "elnenor-ocr-" + Guid.NewGuid().ToString("N"));

        public OcrTests()
        {
            Directory.CreateDirectory(m_Folder);
            ServiceLocator.ClearAll();
            ServiceLocator.RegisterService<IApplicationInformer>(new Mock<IApplicationInformer>().Object);
        }

        public void Dispose()
        {
            Directory.Delete(m_Folder, true);
        }

        string Page()
        {
            string path = Path.Combine(m_Folder, "page.png");
            using (Bitmap page = new Bitmap(200, 100))
                page.Save(path, ImageFormat.Png);
            return path;
        }

        /// <summary>
        /// Jobs run on the OCR thread with its engine (the stand-in reads nothing from the page):
        /// a page is analyzed and the job reported completed; a job that delays itself runs again
        /// after the others; a page is matched against a form template set, which the stand-in
        /// never matches.
        /// </summary>
        [Fact]
        public void OcrJobsRunOnTheReaderThreadThroughTheEngine()
        {
            string page = Page();
            string templates = Path.Combine(m_Folder, "forms.fts");
            File.WriteAllText(templates, "");
            BlockingCollection<string> done = new BlockingCollection<string>();
            int delayedRuns = 0;

            AnalyzeJob recognize = new AnalyzeJob
            {
                Input = new AnalyzeInput { FilePath = page },
                JobAction = (reader, job) => job.Output = reader.RecognizePage(job.Input),
                JobCompleted = (s, e) => done.Add("recognize"),
            };
            AnalyzeJob delayed = new AnalyzeJob
            {
                JobAction = (reader, job) => { if (delayedRuns++ == 0) job.State = AnalyzeJobState.Delayed; },
                JobCompleted = (s, e) => done.Add("delayed"),
            };
            AnalyzeJob match = new AnalyzeJob
            {
                JobAction = (reader, job) => job.Output = reader.MatchFineReaderTemplate(page, templates, null, reader.OpenTemplateSet(templates)),
                JobCompleted = (s, e) => done.Add("match"),
            };
            FineReaderThread.Instance.AddJob(delayed);
            FineReaderThread.Instance.AddJob(recognize);
            FineReaderThread.Instance.AddJob(match);

            string name;
            List<string> order = new List<string>();
            while (order.Count < 3 && done.TryTake(out name, 10000))
                order.Add(name);
            Assert.Equal(new[] { "recognize", "match", "delayed" }, order);
            Assert.Equal(2, delayedRuns);
            Assert.True(FineReaderThread.Instance.FineReader.IsEngineLoaded);
            Assert.Equal(0, recognize.Output.Layout.Blocks.Count);
            Assert.Equal("", recognize.Output.Text.Text);
            Assert.True(match.Output.IsEmpty);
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
            title.SetBoundary(10, 10, 110, 40);
            FormBlock urgent = new FormBlock { Name = "Urgent", BlockType = FormBlockType.Checkmark };
            urgent.SetBoundary(10, 20, 30, 40);
            form.Blocks.Add(title);
            form.Blocks.Add(urgent);
            string file = Path.Combine(m_Folder, "form.xml");
            FormBlocksXmlPersister.Save(file, form);

            FormBlocks loaded = FormBlocksXmlPersister.Load(file);
            Assert.Equal("English", loaded.DefaultLanguage);
            Assert.Equal(new[] { "Title", "Urgent" }, new[] { loaded.Blocks[0].Name, loaded.Blocks[1].Name });
            Assert.Equal(FormBlockType.Checkmark, loaded.Blocks[1].BlockType);
            Assert.Equal("Turkish", loaded.Blocks[0].Text_Language);
            Assert.False(loaded.Blocks[0].IsSelected);
            Assert.Equal(30, loaded.Blocks[0].Height);

            Assert.True(loaded.Blocks[0].Contains(loaded.Blocks[1]));
            Assert.True(loaded.Blocks[1].Contains(loaded.Blocks[1]));
            Assert.False(loaded.Blocks[1].Contains(loaded.Blocks[0]));
            loaded.ScaleRectangles(1.5);
            Assert.Equal(new[] { 15, 15, 165, 60 }, loaded.Blocks[0].GetScaledDimensions(1));
            Assert.Equal(new[] { 22, 22, 247, 90 }, loaded.Blocks[0].GetScaledDimensions(1.5));

            File.WriteAllText(file, "<FormBlocks>");
            Assert.Throws<InvalidOperationException>(() => FormBlocksXmlPersister.Load(file));
        }

        /// <summary>
        /// The project's OCR templates keep which block fills which field; saving a stored
        /// template again replaces it under a new ID.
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
                int first = template.TemplateID;

                OCRTemplate read = Assert.Single(p.Db.OCRTemplatesGet());
                Assert.Equal(first, read.TemplateID);
                Assert.Equal("/forms/press.fts", read.TemplateFilePath);
                OCRFieldBlockMatch title = Assert.Single(read.Matches);
                Assert.Equal("Title", title.BlockName);
                Assert.Equal(headline.ID, title.Field.ID);

                read.Matches.Clear();
                p.Db.OCRTemplatesAdd(read);
                read = Assert.Single(p.Db.OCRTemplatesGet());
                Assert.NotEqual(first, read.TemplateID);
                Assert.Empty(read.Matches);
            }
        }
    }
}
