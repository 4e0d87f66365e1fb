/*
 * Groups a template's form blocks with the template image name, a default language of English and
 * the last scale factor applied to the block coordinates.
 */
using System.Runtime.CompilerServices;

namespace Elnenor.Library.OCR
{
	public class FormBlocks
	{
      
      public string TemplateImageFileName { get; set; }

		public string DefaultLanguage { get; set; }

      public double ScaleFactor { get; set; }
		
      public System.Collections.ObjectModel.ObservableCollection<FormBlock> Blocks { get; set; }
      
		public FormBlocks()
		{
            this.Blocks = new System.Collections.ObjectModel.ObservableCollection<FormBlock>();
            this.DefaultLanguage = "English";
		}
		
      /// <summary>
      /// Scales every block's edges in place and records the factor. Calls compound: scaling by 2
      /// twice leaves coordinates at 4× while ScaleFactor reads 2.
      /// </summary>
      public void ScaleRectangles(double scaleFactor)
		{
         this.ScaleFactor = scaleFactor;

			foreach(var baseBlock in this.Blocks)
			{
				baseBlock.Left		*= scaleFactor;	
				baseBlock.Top		*= scaleFactor;
				baseBlock.Right	*= scaleFactor;
				baseBlock.Bottom	*= scaleFactor;
			}
		}
	}
}
