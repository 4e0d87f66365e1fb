/*
 * Writes a FormBlocks set to an XML file and reads it back, using one lazily built XmlSerializer
 * for both directions. A serialization failure is reported through the application informer with
 * the file name and then rethrown unchanged. The stream is closed in every case once it has been
 * opened. The class offers only static members, and its constructor is protected.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Xml.Serialization;
using Elnenor.MAM.Services;

namespace Elnenor.Library.OCR
{
    public class FormBlocksXmlPersister
    {
        protected FormBlocksXmlPersister()
        {
        }

        public static void Save( string fileName, FormBlocks blocks )
        {
            // FileMode.Create makes a new file or empties an existing one before anything is
            // written.
            var stream = new FileStream( fileName, FileMode.Create );
                                             
            try
            {
                var ser = getXmlSerializer();
                ser.Serialize(stream, blocks );
            }
            catch ( Exception exc )
            {
                ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage( string.Format("FormBlocksXmlSave: Couldnot save to file '{0}'", fileName), new MtsExceptionArg( exc ));
                throw;
            }
            finally
            {
                stream.Close();
                stream.Dispose();
            }
        }

        public static FormBlocks Load( string fileName )
        {
            FormBlocks blocks;

            // FileMode.Open requires an existing file; this constructor runs before the try, so
            // its exceptions propagate without the informer message.
            var stream = new FileStream( fileName, FileMode.Open );

            try
            {
                var ser = getXmlSerializer();

                blocks = (FormBlocks)ser.Deserialize( stream );
            }
            catch ( Exception exc )
            {
                ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage( string.Format("FormBlocksXmlLoad: Couldnot load from file '{0}'", fileName) , new MtsExceptionArg( exc ));
                throw;
            }
            finally
            {
                stream.Close();
                stream.Dispose();
            }

            return blocks;
        }

        private static XmlSerializer xmlSerializer;

        private static XmlSerializer getXmlSerializer()
        {
            // Built on first use and then reused by every later call, with FormBlock and its
            // ObservableCollection passed as extra known types.
            return xmlSerializer ?? ( xmlSerializer = new XmlSerializer( typeof( FormBlocks ), new []{ typeof( FormBlock ), typeof( ObservableCollection<FormBlock>) } ) );
        }
    }
}
